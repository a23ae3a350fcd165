/*
 * Builds the set-bonus list for a pet's PVP or PVE glyph setting by stacking one GlyphSetBonusCell
 * per skill tier in a scroll view, and titles the popup with the first tier's skill name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using GameEngine_Pet;

public class GlyphSetBonusPopup: PopupPageContainer
{
	public UIScrollView skillScrollView;
	public Transform table;
	public GameObject cellPrefab;
	public List<GlyphSetBonusCell> cellList = new List<GlyphSetBonusCell>();

	/// <summary>
	/// Tier i uses GlyphSetRequiredGrade[i] and GlyphSetRequiredStar[i], a fixed level requirement
	/// of 10 and set level i + 1, so those arrays need at least as many entries as the skill list.
	/// The title stays the noEffect text when there are no skills or the first skill has no name.
	/// </summary>
	public void Setup(PetSerializedData_v2 pet, bool isPVP)
	{
        PetConfigData petConfig = GameEngine_Pet.PetConfigDataHelper.toPetConfig(pet.pet_id);
        GlyphShape[] eligibleShapes = GlyphHelper.GetPetEquipableGlyphs(GameEngine_Pet.PetConfigDataHelper.toPetConfig(pet.pet_id), isPVP);
        PetGlyphSetting setting = InfoManagerOf<PetGlyphSetting>.instance.Get(petConfig.pet_id);
        int activeLevel = GlyphHelper.GetActiveGlyphSetLevel(pet, isPVP, false);
        List<UserGlyph> currentGlyph = GlyphHelper.GetEquipedGlyph(pet, isPVP, false);

        string title = Localization.Get("noEffect");
        SimpleJSON.JSONNode petSkillNode = null;

        float offset = 0;
        if (isPVP)
        {
            for (int i = 0; i < setting.pvp_skills.Length; i++)
            {
                var cell = Instantiate(cellPrefab, table).GetComponent<GlyphSetBonusCell>();
                cell.transform.localScale = Vector3.one;
                cell.transform.localPosition = new Vector3(0, offset, 0);
                cell.Setup(eligibleShapes, GlyphHelper.GlyphSetRequiredGrade[i], GlyphHelper.GlyphSetRequiredStar[i], 10, setting.pvp_skills[i], (i + 1), activeLevel, currentGlyph);
                cellList.Add(cell);

                // Cells are laid out by hand: each next cell sits 218 units plus this cell's
                // description height lower, so a 60-high description moves the next cell from 0 to
                // -278.
                offset -= (218 + cell.descriptionLabel.height);
            }
            if (setting.pvp_skills.Length > 0)
            {
                petSkillNode = PetSerializedData_v2.SkillFromFile(setting.pvp_skills[0], 0);
            }
        }
        else
        {
            for (int i = 0; i < setting.pve_skills.Length; i++)
            {
                var cell = Instantiate(cellPrefab, table).GetComponent<GlyphSetBonusCell>();
                cell.transform.localScale = Vector3.one;
                cell.transform.localPosition = new Vector3(0, offset, 0);
                cell.Setup(eligibleShapes, GlyphHelper.GlyphSetRequiredGrade[i], GlyphHelper.GlyphSetRequiredStar[i], 10, setting.pve_skills[i], (i + 1), activeLevel, currentGlyph);
                cellList.Add(cell);

                offset -= (218 + cell.descriptionLabel.height);
            }
            if (setting.pve_skills.Length > 0)
            {
                petSkillNode = PetSerializedData_v2.SkillFromFile(setting.pve_skills[0], 0);
            }
        }

        if (petSkillNode != null)
        {
            var skillInfo = new GameEngine_Pet.Skill.SkillInfo_v2(petSkillNode);
            if (!string.IsNullOrEmpty(skillInfo.Name))
            {
                title = skillInfo.Name;
            }
        }

        TitleLabel.text = title;
        // Scrolls back to the start each time the popup is set up.
        skillScrollView.verticalScrollBar.value = 0f;
    }

	/// <summary>
	/// Shows the set-bonus rules in a scrolling message box with left-aligned text.
	/// </summary>
	public void ShowSystemInstruction()
	{
		Utility.ShowScrollAlertMessageBox(Localization.Get("glyphSetBonus"), Localization.Get("glyphSetBonusInstruction"), "", null, NGUIText.Alignment.Left, false);
	}
}
