/*
 * Draws one potential-skill slot: its name, icon, scrollable description, lock state and two
 * re-roll buttons with their stone costs. importSkill fills the slot and unlocks it, and IsLock
 * switches between the skill view and the lock view. btnClicked turns a button press into a
 * ReplayerSkillMode passed to sccinctSkillClicked, which the owning popup sets. On Start the slot
 * marks which re-roll the player's stones can pay for, with ValueOnly costing 16 and WholeSkill 8.
 */
using UnityEngine;

public class PetPotentialSkillContainer : MonoBehaviour 
{
    public delegate void SuccinctSkillClickedDelegate(PetPotentialSkillContainer sender, PetPotentialPopup.ReplayerSkillMode mode);
    /// <summary>
    /// While this is null, btnClicked ignores every press.
    /// </summary>
    public SuccinctSkillClickedDelegate sccinctSkillClicked = null;
    [SerializeField] protected UILabel lb_skillName;
    [SerializeField] protected UILabel lb_skillDescription;
    [SerializeField] protected UILabel lb_unlockSkill;
    [SerializeField] protected UILabel lb_replaceValue;
    [SerializeField] protected UILabel lb_replaceWhole;
    [SerializeField] protected UIScrollView dec_scrollView;
    [SerializeField] protected UISprite skillLock;
    [SerializeField] protected UISprite btn_replaceValue;
    [SerializeField] protected UISprite btn_replaceWhole;
    [SerializeField] protected UI2DSprite skillIcon;
    public UISprite skillTypeSprite;

    protected GameEngine_Pet.Skill.SkillInfo_v2 skillInfo;
    public GameEngine_Pet.Skill.SkillInfo_v2 MySkillInfo
    {
        get { return this.skillInfo; }
    }

    void Start()
    {
        checkSuccinctStone();
    }
	
    void Update()
    {
	
    }

    /// <summary>
    /// Each cost is shown plainly when affordable, or wrapped in NGUI colour markup otherwise, and
    /// only the unaffordable case touches the button. For example, with 10 stones the value cost is
    /// marked and its button disabled, while the whole cost shows a plain 8.
    /// </summary>
    protected void checkSuccinctStone()
    {
        var avaliable = MainGameController.RunningGame.playerInfo.SuccinctStoneAmount >= 16;
        if (avaliable)
        {
            if (lb_replaceValue != null)
            {
                lb_replaceValue.text = 16.ToString();
            }
        }
        else
        {
            if (lb_replaceValue != null)
            {
                lb_replaceValue.text = "[FF0000FF]" + 16 + "[-]";
            }
            if (btn_replaceValue != null)
            {
                btn_replaceValue.GetComponent<UIButton>().isEnabled = avaliable;
            }
        }
        avaliable = MainGameController.RunningGame.playerInfo.SuccinctStoneAmount >= 8;
        if (avaliable)
        {
            if (lb_replaceWhole != null)
            {
                lb_replaceWhole.text = 8.ToString();
            }
        }
        else
        {
            if (lb_replaceWhole != null)
            {
                lb_replaceWhole.text = "[FF0000FF]" + 8 + "[-]";
            }
            if (btn_replaceWhole != null)
            {
                btn_replaceWhole.GetComponent<UIButton>().isEnabled = avaliable;
            }
        }
    }

    /// <summary>
    /// btn_replaceWhole maps to WholeSkill and btn_replaceValue to ValueOnly; presses from any
    /// other sprite are ignored.
    /// </summary>
    public void btnClicked(UISprite sender)
    {
        if (this.sccinctSkillClicked != null)
        {
            if (sender == btn_replaceWhole || sender == btn_replaceValue)
            {
                this.sccinctSkillClicked(this, sender == btn_replaceWhole ? PetPotentialPopup.ReplayerSkillMode.WholeSkill : PetPotentialPopup.ReplayerSkillMode.ValueOnly);
            }
        }
    }

    /// <summary>
    /// A null skill changes nothing. The view is redrawn only when the SkillID differs from the one
    /// already shown, and the old icon sprite is destroyed before a new one is created for the new
    /// IconId.
    /// </summary>
    public void importSkill(GameEngine_Pet.Skill.SkillInfo_v2 skillInfo)
    {
        if (skillInfo != null)
        {
            IsLock = false;
            if (this.skillInfo == null || this.skillInfo.SkillID != skillInfo.SkillID)
            {
                this.skillInfo = skillInfo;
                #region set icon
                if (skillIcon.sprite2D != null)
                {
                    UnityEngine.Object.DestroyObject(skillIcon.sprite2D);
                }
                var newSprite2D = AssetsManager.CreateSkillIconSpriteWithIconId(skillInfo.IconId);
                skillIcon.sprite2D = newSprite2D;
                #endregion
                lb_skillName.text = skillInfo.Name;
                lb_skillDescription.text = skillInfo.Description;
                // Scrolls the description back to the top and allows dragging only when the text
                // overflows.
                dec_scrollView.ResetPosition();
                dec_scrollView.disableDragIfFits = true;
            }
        }
    }

    private bool isLock = false;
    
    /// <summary>
    /// Locked shows the lock sprite and the unlock label and hides the icon, the name, the
    /// description and any re-roll buttons; unlocked does the reverse.
    /// </summary>
    public bool IsLock
    {
        set
        {
            isLock = value;
            skillIcon.gameObject.SetActive(!value);
            lb_skillDescription.gameObject.SetActive(!value);
            if (btn_replaceValue != null)
                btn_replaceValue.gameObject.SetActive(!value);
            if (btn_replaceWhole != null)
                btn_replaceWhole.gameObject.SetActive(!value);
            lb_skillName.gameObject.SetActive(!value);
            lb_unlockSkill.gameObject.SetActive(value);
            skillLock.gameObject.SetActive(value);
        }
        get
        {
            return isLock;
        }
    }
}
