/*
 * ImportSummonGodData stores the god and its fragment count, then fills every label and panel
 * through SetupGodData and plays the summon sound. The skip button is bound in Awake. Each tap
 * either runs onSkipToNext once or, when none is set, goes back through PagesManager.
 */
using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// The god detail page as the summon results open it: the god just drawn (its art, name, level
/// and ATK/HP/RHP, and the fragments it turned into when the player had it already). A tap
/// continues through onSkipToNext, whose owner pops the page, or else closes it.
/// </summary>
public class GodDetailPage_v2 : PageControllerBase
{
    public delegate void SkipToNextGodDetail();

    public SkipToNextGodDetail onSkipToNext;

    public UI2DSprite godSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel atkLabel;
    public UILabel hpLabel;
    public UILabel rhpLabel;
    public UILabel fragmentLabel;
    public UIButton skipBtn;
    public GodDetailBottomUI bottomUI;
    public GodDetailMiddleUI middleUI;

    GodSerializedData godData;
    /// <summary>
    /// Fragment count from the draw; zero or less hides the fragment label.
    /// </summary>
    int fragments;

    public GodSerializedData GodData
    {
        get { return godData; }
    }

    public override void pageSignature()
    {
        signature = PageSignature.GodDetailPage;
    }

    public override void Awake()
    {
        base.Awake();
        if (skipBtn != null)
        {
            EventDelegate.Add(skipBtn.onClick, OnSkipClicked);
        }
    }

    public void ImportSummonGodData(GodSerializedData data, int _fragments = 0)
    {
        godData = data;
        fragments = _fragments;
        SetupGodData();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_summon);
    }

    void SetupGodData()
    {
        // With no god the labels keep whatever they showed before.
        if (godData == null)
        {
            return;
        }
        nameLabel.text = godData.Name;
        if (godSprite != null)
        {
            godSprite.sprite2D = AssetsManager.CreateGodIconSpriteWithPetId(godData.pet_id);
        }
        // The cast cuts the fraction: a currentLv of 12.7 with maxLv 50 shows "Lv.12/50".
        levelLabel.text = "Lv." + (int)godData.currentLv + "/" + godData.maxLv;
        atkLabel.text = ((int)godData.Attack).ToString();
        hpLabel.text = ((int)godData.FullHP).ToString();
        rhpLabel.text = ((int)godData.RecoveryHP).ToString();
        if (fragmentLabel != null)
        {
            fragmentLabel.gameObject.SetActive(fragments > 0);
            fragmentLabel.text = "x" + fragments;
        }
        if (bottomUI != null)
        {
            bottomUI.godId = godData.pet_id;
            // The bottom panel starts hidden while the middle panel is made visible.
            bottomUI.HideUI();
        }
        if (middleUI != null)
        {
            middleUI.ShowUI();
        }
    }

    public void OnSkipClicked()
    {
        if (onSkipToNext != null)
        {
            // The delegate is cleared before it runs, so a second tap cannot repeat the same step.
            // The handler may set a new onSkipToNext for the next god in the sequence.
            SkipToNextGodDetail next = onSkipToNext;
            onSkipToNext = null;
            next();
        }
        else
        {
            // Without a follow-up step, the tap goes back as the back button would.
            PagesManager.TapBackButton();
        }
    }
}
