/*
 * Fills the skin-collection bonus popup. A label shows the count of max-level skins over the
 * total. Each bonus description is written into the grid child with the same index, together with
 * its condition count, and the row is marked active when its index is below the active bonus
 * level. The rows must already exist in the grid, because this code fills them and never creates
 * them. Control then passes to the base popup coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinAlbumBonusInfoPopup : PopupPageContainer
{
    private SkinServicesAbstract skinServices = SkinServicesSingleton.Instance;
    [SerializeField]
    private GameObject grid;
    [SerializeField]
    private UILabel maxLvSkinCountLabel;

    protected override IEnumerator openPopup()
    {
        var bonusesDescriptions = skinServices.GetSkinBonusesDescriptions();
        var bonusCondition = skinServices.GetBonuseCondition();
        var activeLevel = skinServices.GetSkinBonusActiveLevel();
        var totalSkinCount = skinServices.GetTotalSkinCount();
        var maxLvSkinCount = skinServices.GetMaxLvSkinCount();

        maxLvSkinCountLabel.text = Localization.Get("skin_collection_amount") + ":" + maxLvSkinCount+"/"+ totalSkinCount;

        // GetChild throws when the grid has fewer children than there are descriptions; the catch
        // then skips that row and the loop moves on.
        for (int i = 0; i < bonusesDescriptions.Count; i++)
        {
            try
            {
                var t = grid.transform.GetChild(i);
                // If the condition list is shorter than the description list, ElementAtOrDefault
                // gives 0 for the missing count.
                var d = bonusCondition.ElementAtOrDefault(i);

                if (t != null)
                {
                    var bonusD = bonusesDescriptions.ElementAtOrDefault(i);
                    // With an active level of 2, rows 0 and 1 show as active and every later row
                    // shows as inactive.
                    var isActive = i < activeLevel;

                    var powerLabel = t.GetComponent<SkinAlbumBonusInfoPowerLabelAbstract>();
                    if(powerLabel != null)
                    {
                        powerLabel.SetDescription(Localization.Get(bonusD));
                        powerLabel.SetIsActiveUI(isActive);
                        powerLabel.SetActiveCount(d);

                    }

                    t.gameObject.SetActive(true);
                }
            }
            catch (Exception e)
            {
            }

        }
        return base.openPopup();
    }

    /// <summary>
    /// Writes the text into the node's first child label and fills its first child sprite fully or
    /// not at all; a missing component throws, and the catch swallows it.
    /// </summary>
    private void ModifyBonusInfoNode(Transform _t, string _msg, bool _active)
    {
        var txtLabel = _t.GetComponentInChildren<UILabel>();
        var starSprite = _t.GetComponentInChildren<UISprite>();
        try
        {
            txtLabel.text = _msg;
            if (_active)
                starSprite.fillAmount = 1;
            else
                starSprite.fillAmount = 0;
        }
        catch (Exception e)
        {

        }
    }
}
