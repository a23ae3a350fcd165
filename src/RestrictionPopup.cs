/*
 * Restriction popup that shows the first battle's pet restrictions as icons, then one row per
 * battle with its number and first restriction parameter. It ends with a summary label built from
 * the first three restrictions.
 */
using System.Collections.Generic;
using UnityEngine;
using GameEngine_Battle;

public class RestrictionPopup : PopupPageContainer
{
    [SerializeField]
    private PetRestrictionIcon restrictionIcon;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UILabel label;

    [SerializeField]
    private GameObject listObj;

    public void SetDetail(List<BattleObject> _list)
    {
      // _list must be non-empty. The icon row and the summary label both use the first battle's
      // restrictions.
      List<  PetRestriction> restrictions =_list[0].getPetRestrictions();
        foreach (var data in restrictions)
        {
            var temp = Instantiate(restrictionIcon, grid.transform);
            temp.transform.localScale = Vector3.one;
            temp.setRestriction(data);
            // Type icon and arrow get fixed depths 255 and 256, so the arrow draws over the icon.
            temp.typeIcon.depth = 255;
            temp.arrow.depth = 256;
        }
        grid.enabled = true;

        for (int j = 0; j < _list.Count; j++)
        {
            // One row per battle, cloned from the listObj template under the same parent. Each
            // shows the battle's first restriction parameter, if it has one.
            GameObject battle = Instantiate(listObj) as GameObject;
            battle.transform.SetParent(listObj.transform.parent);

            battle.transform.localPosition = Vector3.zero;
            battle.transform.localScale = Vector3.one;
            battle.SetActive(true);

            UILabel battleNumberLabel = battle.transform.Find("Sprite/ModeLabel").GetComponent<UILabel>();

            UILabel mapLabel = battle.transform.Find("label").GetComponent<UILabel>();

            battleNumberLabel.text = Localization.Get(_list[j].BattleNumber);
            List<PetRestriction> battleRestrictions = _list[j].getPetRestrictions();
            mapLabel.text = battleRestrictions.Count > 0 ? string.Format(Localization.Get("explore_quest_settings_description_24"), battleRestrictions[0].param) : string.Empty;
        }
        // The row container's grid is enabled only after all rows are added.
        listObj.transform.parent.GetComponent<UIGrid>().enabled = true;

        // Uses the first three restrictions of the first battle, so that list needs at least three
        // entries.
        label.text = string.Format(Localization.Get("explore_quest_settings_description_19"), restrictions[0].ToString(), restrictions[1].ToString(), restrictions[2].ToString());
    }
}
