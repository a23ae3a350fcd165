/*
 * Confirms a succinct skill re-roll. setupConfirmInfo stores the skill and mode and shows the
 * stone cost, the skill type sprite and a preview of the skill in an embedded
 * PetPotentialSkillContainer. confirmClicked passes the stored skill and mode to onConfirmed and
 * then closes the popup.
 */
using UnityEngine;

public class SuccinctSkillConfirmPopup : PopupPageContainer 
{
    public delegate void ConfirmDelegate(GameEngine_Pet.Skill.SkillInfo_v2 skillData, PetPotentialPopup.ReplayerSkillMode mode);
    public ConfirmDelegate onConfirmed = null;

    [SerializeField] protected UILabel lb_question;
    [SerializeField] protected UILabel lb_stoneTitle;
    [SerializeField] protected UILabel lb_stoneAmount;
    [SerializeField] protected UILabel lb_close;
    [SerializeField] protected UILabel lb_confirm;
    [SerializeField] protected PetPotentialSkillContainer skillInfo;
    [SerializeField] protected UIButton btn_close;
    [SerializeField] protected UIButton btn_confirm;
    [SerializeField] protected UISprite skillTypeSprite;

    protected GameEngine_Pet.Skill.SkillInfo_v2 skillData;
    protected PetPotentialPopup.ReplayerSkillMode mode;

    /// <summary>
    /// Declaring Start and Update here would hide the base versions, so both forward to the base to
    /// keep its behaviour.
    /// </summary>
    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }

    public void setupConfirmInfo(GameEngine_Pet.Skill.SkillInfo_v2 skillData, int stoneAmount,PetPotentialPopup.ReplayerSkillMode mode, string skillTypeSpriteName)
    {
        this.skillData = skillData;
        this.mode = mode;
        lb_stoneAmount.text = stoneAmount.ToString();
        skillTypeSprite.spriteName = skillTypeSpriteName;
        // The preview container's sccinctSkillClicked is never set here, so its re-roll buttons do
        // nothing inside this popup.
        this.skillInfo.importSkill(skillData);
        // The confirm caption is a fixed text per mode; any other mode leaves the caption as it
        // was.
        if (mode == PetPotentialPopup.ReplayerSkillMode.ValueOnly)
        {
            lb_confirm.text = "數值洗煉";
        }
        else if (mode == PetPotentialPopup.ReplayerSkillMode.WholeSkill)
        {
            lb_confirm.text = "完全洗煉";
        }
    }

    public void confirmClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        if (this.onConfirmed != null)
        {
            this.onConfirmed(this.skillData, this.mode);
        }
        // The popup closes whether or not a handler was set.
        OnClose();
    }
}
