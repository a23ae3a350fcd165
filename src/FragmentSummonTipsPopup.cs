/*
 * Shows a popup that presents a fixed pet as a reward. Setup localizes the confirm, title and two
 * message labels and configures the result icon for that pet when its base info is known. It then
 * plays a sound with a level-up animation on the icon. Closing runs the base close logic before
 * the optional OnPageClose callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragmentSummonTipsPopup : PopupPageContainer
{

    public delegate void OnPageCloseDelegate();

    public OnPageCloseDelegate OnPageClose;
    [SerializeField]
    private SummonResultIcon m_ResultIcon;
    [SerializeField]
    private GameObject m_RewardIconPref;
    [SerializeField]
    private UIGrid m_Grid;
    [SerializeField]
    private GameObject m_BtnBar;
    [SerializeField]
    private GameObject m_TopBar;
    [SerializeField]
    private UILabel m_LabConfirm;
    public UILabel message1;
    public UILabel message2;
    private bool _playAni;
    void playAnimation()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_buildingLevelUp);
        // The animation runs as a coroutine on this component, so it stops if this object is
        // deactivated or destroyed before it finishes.
        StartCoroutine(AnimationManager.PlayLevelUpAnimation(m_ResultIcon.transform, 0.6f, Vector3.zero, 10500));
    }

    public override void OnClose()
    {
        base.OnClose();
        if (this.OnPageClose != null)
        {
            this.OnPageClose();
        }
    }

    protected void OnEnable()
    {
        if (_playAni)
        {
            _playAni = false;
            playAnimation();
        }
    }

    public void Setup()
    {
        m_LabConfirm.text = Localization.Get("confirm");
        this.TitleLabel.text = Localization.Get("GameClearReward");
        message1.text = Localization.Get("FragmentSummonTipMsg1");
        message2.text = Localization.Get("FragmentSummonTipMsg2");

        m_ResultIcon.gameObject.SetActive(true);

        //設定要顯示的icon
        string petId = "1055";
        RewardData data = new RewardData();
        data.RewardType = RewardType.Pet;
        data.AssetId = petId;
        data.Value = 1;

        if (ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(petId))
        {
            m_ResultIcon.m_RewardIcon.SetupRewardData(data);
            m_ResultIcon.m_RewardIcon.petIcon.lb_level.text = "1";
            m_ResultIcon.m_RewardIcon.petIcon.createStar(1);
            m_ResultIcon.m_RewardIcon.disablePopupTips = true;

            List<UISprite> list_star = m_ResultIcon.m_RewardIcon.petIcon.starList;
            // Only the first three star sprites stay enabled, whatever createStar built; with five
            // stars, indices 0 to 2 show and 3 and 4 are hidden.
            for (int i = 0; i < list_star.Count; i++)
            {
                list_star[i].enabled = (i < 3);
            }
        }

        // Plays even when the pet id is missing from the base info, in which case the icon was not
        // configured by this call.
        playAnimation();
    }
    void PlayEffect()
    {

    }
}
