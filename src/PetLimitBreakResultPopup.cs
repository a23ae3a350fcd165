/*
 * Shows a limit-break result for either a pet or a god: old and new icons side by side, plus two
 * SkillLevelUpContainer rows comparing skills before and after. Each setUpTargetPetInfo overload
 * creates its icons once from prefabs and fills them from the old and new data. It then fills the
 * skill rows and gives both rows the same callback, which opens a skill detail popup for the new
 * data. OnClick_Show and OnClick_Hide only toggle the object around a 0.15-second wait.
 */
using System;
using System.Collections;
using UnityEngine;

public class PetLimitBreakResultPopup : PopupPageContainer
{
    public UIPanel contentPanel;

    public PetIconController_v2 oldTargetPet;

    public PetIconController_v2 targetPet;

    public GodIcon oldTargetGod;

    public GodIcon targetGod;

    public SkillLevelUpContainer activeSkillContainer;

    public SkillLevelUpContainer pvpSkillContainer;

    /// <summary>
    /// Pet version: the old icon sits at (-150, 190) with its star set from the old star id, and
    /// the new icon sits at (150, 190). Only the first active skill and the first PvP skill are
    /// compared, so both skill lists must be non-empty.
    /// </summary>
    public void setUpTargetPetInfo(GameEngine_Pet.PetSerializedData_v2 oldPetdata, GameEngine_Pet.PetSerializedData_v2 petdata)
    {
        this.TitleLabel.text = Localization.Get("limitBreak");
        if (this.oldTargetPet == null)
        {
            this.oldTargetPet = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/PetIconPrefab"))).GetComponent<PetIconController_v2>();
            this.oldTargetPet.transform.parent = this.contentPanel.transform;
            this.oldTargetPet.transform.localPosition = new Vector3(-150, 190, 0);
            this.oldTargetPet.transform.localScale = Vector3.one;
        }
        this.oldTargetPet.setupIcon(oldPetdata, PetIconController_v2.Mode.PetDetailIcon, false, true, false);
        this.oldTargetPet.createStar(oldPetdata.starId);
        this.oldTargetPet.setDepth(400);

        if (this.targetPet == null)
        {
            this.targetPet = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/PetIconPrefab"))).GetComponent<PetIconController_v2>();
            this.targetPet.transform.parent = this.contentPanel.transform;
            this.targetPet.transform.localPosition = new Vector3(150, 190, 0);
            this.targetPet.transform.localScale = Vector3.one;
        }
        this.targetPet.setupIcon(petdata, PetIconController_v2.Mode.PetDetailIcon, false, true, false);
        this.targetPet.setDepth(400);

        // 技能欄位基底
        activeSkillContainer.SetPetData(petdata.starData.ID + 1, oldPetdata.ActiveSkills[0], petdata.ActiveSkills[0], Localization.Get("normalActiveSkill"));
        // The level shown is the new star ID plus one; the container displays the previous level
        // as one below it.
        pvpSkillContainer.SetPetData(petdata.starData.ID + 1, oldPetdata.PvpSkills[0], petdata.PvpSkills[0], Localization.Get("pvpSkill"));

        // Captures petdata, so the detail popup shows the skills after the limit break.
        Action showAllSkill = () =>
        {
            GameObject skillDetailObj = Resources.Load("Prefabs/common/SkillDetailPopup") as GameObject;
            CommonMethod.ShowPopUpPage(skillDetailObj, false).GetComponent<SkillDetailPopupPage>().SetPetData(petdata, "");
        };

        activeSkillContainer.showAkillAllLevel = pvpSkillContainer.showAkillAllLevel = showAllSkill;
    }

    /// <summary>
    /// God version with the same layout, at icon depth 300 instead of 400; the second row compares
    /// the passive skill rather than a PvP skill.
    /// </summary>
    public void setUpTargetPetInfo(GameEngine_Pet.GodBaseInfo oldGodData, GameEngine_Pet.GodBaseInfo godData)
    {
        this.TitleLabel.text = Localization.Get("limitBreak");
        if (this.oldTargetGod == null)
        {
            this.oldTargetGod = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/GodIconPrefab"))).GetComponent<GodIcon>();
            oldTargetGod.transform.parent = this.contentPanel.transform;
            oldTargetGod.transform.localPosition = new Vector3(-150, 190, 0);
            oldTargetGod.transform.localScale = Vector3.one;
        }
        this.oldTargetGod.SetGodIcon(oldGodData, false, 1, false);
        oldTargetGod.SetDepth(300);
        // The old icon's star comes from the old star data's Id plus one; the new icon gets no
        // SetStar call here.
        oldTargetGod.SetStar(oldGodData.SerialGodData.starData.Id + 1);

        if (this.targetGod == null)
        {
            this.targetGod = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/GodIconPrefab"))).GetComponent<GodIcon>();
            targetGod.transform.parent = this.contentPanel.transform;
            targetGod.transform.localPosition = new Vector3(150, 190, 0);
            targetGod.transform.localScale = Vector3.one;
        }
        this.targetGod.SetGodIcon(godData, false, 1, false);
        targetGod.SetDepth(300);

        // SetGodData works out the shown level itself from the new god's star data.
        activeSkillContainer.SetGodData(godData.SerialGodData, oldGodData.SerialGodData.ActiveSkills[0], godData.SerialGodData.ActiveSkills[0], Localization.Get("activeSkill"));
        pvpSkillContainer.SetGodData(godData.SerialGodData, oldGodData.SerialGodData.PassiveSkill, godData.SerialGodData.PassiveSkill, Localization.Get("passiveSkill"));

        Action showAllSkill = () =>
        {
            GameObject skillDetailObj = Resources.Load("Prefabs/common/SkillDetailPopup") as GameObject;
            CommonMethod.ShowPopUpPage(skillDetailObj, false).GetComponent<SkillDetailPopupPage>().SetGodData(godData.SerialGodData);
        };
        activeSkillContainer.showAkillAllLevel = pvpSkillContainer.showAkillAllLevel = showAllSkill;
    }

    public void OnClick_Show()
    {
        this.gameObject.SetActive(true);
        Utility.ResetRenderOrder(this.gameObject, 100, true);
        StartCoroutine(this.PopupOpen());
    }

    /// <summary>
    /// No tween runs here; the wait only delays the end of the coroutine.
    /// </summary>
    public IEnumerator PopupOpen()
    {
        yield return new WaitForSeconds(0.15f);
    }

    public void OnClick_Hide()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        StartCoroutine(this.PopupClose());
    }

    /// <summary>
    /// Deactivates the popup 0.15 seconds after hide is requested.
    /// </summary>
    public IEnumerator PopupClose()
    {
        yield return new WaitForSeconds(0.15f);
        this.gameObject.SetActive(false);
    }
}
