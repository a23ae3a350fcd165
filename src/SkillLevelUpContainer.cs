/*
 * Fills one skill row of a result screen: title, name, previous and new level, description and
 * icon. SetData handles the shared part. SetPetData adds the old and new cooldown values, while
 * SetGodData computes the level from star data and shows rune costs, coloured by comparison with
 * the previous level. Both switch between the pet and god sub-panels and move and enlarge the
 * description area for passive skills. ShowSkillAllLevel runs whatever callback the owner placed
 * in showAkillAllLevel.
 */
using UnityEngine;
using GameEngine_Pet;
using Skill = GameEngine_Pet.Skill;
using System;

public class SkillLevelUpContainer : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel nameLabel;
    public UILabel beforeLevelLabel;
    public UILabel currentLevelLabel;
    public UIWidget descArea;
    public UILabel descriptionLabel;

    //pet
    public GameObject petCd;
    public UILabel cdLast;
    public UILabel cdNext;

    //god
    public GameObject godCd;
    public UILabel needR;
    public UILabel needB;
    public UILabel needG;
    public UILabel needY;

    public UITexture skillIcon;

    /// <summary>
    /// Set by the owning popup; ShowSkillAllLevel invokes it when it is not null.
    /// </summary>
    public Action showAkillAllLevel;

    public void SetData(int currentLv, Skill.SkillInfo_v2 skill, string title)
    {
        this.titleLabel.text = title;
        this.nameLabel.text = skill.Name;
        // The previous level is always shown as currentLv - 1, for example 3 for a new level of 4.
        this.beforeLevelLabel.text = (currentLv - 1).ToString();
        this.currentLevelLabel.text = currentLv.ToString();
        descriptionLabel.text = skill.Description;
        skillIcon.mainTexture = AssetsManager.CreateSkillIconTextureWithIconId(skill.IconId);
    }

    public void SetPetData(int currentLv, Skill.SkillInfo_v2 oldSkill, Skill.SkillInfo_v2 skill, string title)
    {
        SetData(currentLv, skill, title);
        if (petCd != null) petCd.SetActive(true);
        if (godCd != null) godCd.SetActive(false);
        this.cdLast.text = oldSkill.cdMax.ToString();
        this.cdNext.text = skill.cdMax.ToString();
        // Passive pet skills get a description box at (37, -43) sized 430x100; other skill types
        // keep the prefab layout.
        if (skill.PetSkillType == Skill.SkillType.Passive)
        {
            descArea.transform.localPosition = new Vector3(37, -43, 0);
            descArea.width = 430;
            descArea.height = 100;
        }
    }

    public void SetGodData(GodSerializedData godData, Skill.SkillInfo_v2 oldSkill, Skill.SkillInfo_v2 skill, string title)
    {
        int currentLv = godData.starData.Id + 1;
        SetData(currentLv, skill, title);
        if (petCd != null) petCd.SetActive(false);
        if (godCd != null) godCd.SetActive(skill.PetSkillType == Skill.SkillType.Active);// active才顯示升星條件

        // activeInHierarchy also requires every parent to be active, so costs are filled only when
        // the panel is actually shown.
        if (godCd != null && godCd.activeInHierarchy)
        {
            GameEngine_Pet.GodBaseInfo godBase = null;
            if (ServerSettingManager.Instance.dict_AllGodBaseInfo.ContainsKey(godData.pet_id))
            {
                godBase = ServerSettingManager.Instance.dict_AllGodBaseInfo[godData.pet_id];
            }

            Color32 green = new Color32(30, 255, 0, 255);
            Color32 white = new Color32(255, 252, 220, 255);

            // Costs come from skillConsum keyed by currentLv - 1 and are compared with the entry
            // at currentLv - 2, or with zeros when that entry is missing. Example: star Id 2 gives
            // currentLv 3, so entry 2 is shown against entry 1.
            if (godBase != null && godBase.skillConsum.ContainsKey(currentLv - 1))
            {
                GodBaseInfo.SkillConsum oldConsum = godBase.skillConsum.ContainsKey(currentLv - 2) ? godBase.skillConsum[currentLv - 2] : null;
                int oldR = oldConsum != null ? (int)oldConsum.runeR : 0;
                int oldB = oldConsum != null ? (int)oldConsum.runeB : 0;
                int oldG = oldConsum != null ? (int)oldConsum.runeG : 0;
                int oldY = oldConsum != null ? (int)oldConsum.runeY : 0;

                var consum = godBase.skillConsum[currentLv - 1];
                needR.text = consum.runeR.ToString();
                needB.text = consum.runeB.ToString();
                needG.text = consum.runeG.ToString();
                needY.text = consum.runeY.ToString();

                // Red when the old amount was lower than the new one, green when it was higher,
                // and the light default colour when they are equal; old R 20 and new R 40 shows 40
                // in red.
                Func<int, int, Color> judgeColor = (x, y) =>
                {
                    switch (x.CompareTo(y))
                    {
                        case -1: return Color.red;
                        case 1: return green;
                        default: return white;
                    }
                };

                needR.color = judgeColor(oldR, (int)consum.runeR);
                needB.color = judgeColor(oldB, (int)consum.runeB);
                needG.color = judgeColor(oldG, (int)consum.runeG);
                needY.color = judgeColor(oldY, (int)consum.runeY);
            }
            else if (godBase != null && godBase.PropertyList.Count > 0)
            {
                int godTypeId = godBase.PropertyList[0].ID;
                needR.text = godTypeId == (int)Far.Card.Attribute.Fire ? "100" : "0";
                needB.text = godTypeId == (int)Far.Card.Attribute.Water ? "100" : "0";
                needG.text = godTypeId == (int)Far.Card.Attribute.Thunder ? "100" : "0";
                needY.text = godTypeId == (int)Far.Card.Attribute.Virtue ? "100" : "0";

                needR.color = white;
                needB.color = white;
                needG.color = white;
                needY.color = white;
            }
        }

        // God passive skills use a taller box at (37, -32), sized 430x122.
        if (skill.PetSkillType == Skill.SkillType.Passive)
        {
            descArea.transform.localPosition = new Vector3(37, -32, 0);
            descArea.width = 430;
            descArea.height = 122;
        }
    }

    public void ShowSkillAllLevel()
    {
        if (showAkillAllLevel != null) showAkillAllLevel();
    }
}
