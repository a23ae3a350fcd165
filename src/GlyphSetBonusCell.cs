/*
 * Shows one set-bonus tier: an icon for each eligible glyph shape, dimmed unless the tier is
 * active or an equipped glyph meets it, along with the tier's skill description and a marker for
 * the current tier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using GameEngine_Pet;

public class GlyphSetBonusCell : MonoBehaviour
{
    public UILabel levelLabel;
    public UILabel descriptionLabel;
    public UIGrid grid;
    public GameObject activeNotice;

    public GameObject iconPrefab;
    private List<GlyphIcon> iconList = new List<GlyphIcon>();

    /// <summary>
    /// An icon is lit when setLevel &lt;= activeLevel. Otherwise it is lit when an equipped glyph
    /// of that shape has at least the required grade and either more stars, or equal stars with
    /// level &gt;= levelRequirement. Example: with star 3 and level 10 required, a star 3 level 12
    /// glyph lights it, but a star 2 level 20 glyph does not.
    /// </summary>
    public void Setup(GlyphShape[] shaps, GlyphGrade grade, int star, int levelRequirement, int skillId, int setLevel, int activeLevel = 0 , List<UserGlyph> currentGlyph = null)
    {
        for (int i = 0; i < shaps.Length; i++)
        {
            GlyphIcon icon = Instantiate(iconPrefab, grid.transform).GetComponent<GlyphIcon>();
            icon.transform.localScale = new Vector3(0.95f, 0.95f, 0f);
            icon.Setup(shaps[i], grade, star, levelRequirement);
            bool isActive = setLevel <= activeLevel;
            if(!isActive && currentGlyph != null)
            {
                foreach(UserGlyph item in currentGlyph)
                {
                    if(item.info.shape == shaps[i] && item.info.glyphGrade >= grade)
                    {
                        if(item.star > star)
                        {
                            isActive = true;
                        }
                        else if(item.star == star)
                        {
                            isActive |= (item.level >= levelRequirement);
                        }
                    }
                }
            }
            icon.blackMask.SetActive(!isActive);
        }

        levelLabel.text = Localization.Format("GlyphSetBonus", setLevel);
        var petSkill = PetSerializedData_v2.SkillFromFile(skillId, 0);
        if (petSkill != null)
        {
            var skillInfo = new GameEngine_Pet.Skill.SkillInfo_v2(petSkill);
            if(string.IsNullOrEmpty(skillInfo.Description))
            {
                descriptionLabel.text = Localization.Get("noEffect");
            }
            else
            {
                descriptionLabel.text = skillInfo.Description;
            }
        }
        else
        {
            descriptionLabel.text = Localization.Get("noEffect");
        }

        // Only the tier equal to activeLevel gets the marker, not the lower tiers.
        activeNotice.SetActive(setLevel == activeLevel);

        grid.Reposition();
    }
}
