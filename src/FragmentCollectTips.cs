/*
 * A popup showing a pet's soul fragments before and after a gain. Setup reads the current count
 * and the amount needed from the rarity and star settings, fills the labels and bar, then starts
 * the animation coroutine. After one second the coroutine animates to the new total. After another
 * second it shows either the close button or the next-step button, depending on whether the
 * requirement is met. NextStep closes the popup and then runs the optional callback.
 */
using System.Collections;
using GameEngine_Pet;
using UnityEngine;

public class FragmentCollectTips : PopupPageContainer {

    public UIButtonModule m_CloseBtnModule;
    public UIButtonModule m_NextStepBtnModule;
    public AnimatedProgressBar m_ProgressBar;
    public NumberLabel m_CurrentFragmentLabel;
    public UILabel m_MaxFragmentLabel;

    public UILabel m_collectLabel;
    public UILabel m_MSgLabel1;
    public UILabel m_MSgLabel2;

    private NextStepDelegate nextStepFunc;

    private int currentSoul;
    private int needSoul;
    private int currentGetAmount;


    public delegate void NextStepDelegate();
    public void Setup(CharacterBaseInfo_v2 petData, int currentGetAmount, NextStepDelegate nextStepFunc = null) {
        this.nextStepFunc = nextStepFunc;
        // Settings are keyed by rarity and then star ID, using -1 when the pet has no
        // SerialPetData.
        PetRaritySetting starSetting =  ServerSettingManager.Instance.dict_AllPetRaritySettings [petData.rarity][petData.SerialPetData != null ? petData.SerialPetData.starData.ID : -1];
        this.currentSoul = petData.starSoul;
        this.needSoul = starSetting.PetSpiritNeeded;
        this.currentGetAmount = currentGetAmount;
        m_CurrentFragmentLabel.Set(currentSoul);
        m_MaxFragmentLabel.text = "/" + needSoul;
        // 1.0f forces float division, for example 30 of 50 gives 0.6.
        m_ProgressBar.setProgress(1.0f * currentSoul / needSoul, 0);
        m_collectLabel.text = Localization.Format("fragmentCollect_collect", currentGetAmount);
        m_MSgLabel2.text = needSoul.ToString();

        if (Config.Language == "en") {
            m_MSgLabel2.transform.localPosition = new Vector3(3423254, -1747, 0);
        }

        StartCoroutine(ProgressBarAnimation());
    }

    private IEnumerator ProgressBarAnimation()
    {
        yield return new WaitForSeconds(1.0f);
        int updateSoul = currentSoul + currentGetAmount;
        m_CurrentFragmentLabel.SetNumberTo(updateSoul);
        // The second argument is the gained fraction: with 30 held, 10 gained and 50 needed, this
        // passes 0.8 and 0.2.
        m_ProgressBar.setProgress(1.0f * updateSoul / needSoul, 1.0f * updateSoul / needSoul - 1.0f * currentSoul / needSoul);


        yield return new WaitForSeconds(1.0f);
        // Exactly one of the two buttons is shown, and reaching or passing the requirement picks
        // next step.
        m_CloseBtnModule.gameObject.SetActive(updateSoul < needSoul);
        m_NextStepBtnModule.gameObject.SetActive(updateSoul >= needSoul);
    }

    public void NextStep() {
        // The popup closes before the callback runs.
        OnClose();
        if (nextStepFunc != null) {
            nextStepFunc();
        }
    }

    private string RareLabel(int star) {
        // Star 999 maps to "EVENT ", and any unlisted star falls back to "N ".
        switch (star) {
            case 1:
                return "R ";
            case 2:
                return "SR ";
            case 3:
                return "SSR ";
            case 4:
                return "UR ";
            case 999:
                return "EVENT ";
            default:
                return "N ";
        }
    }

    private string RareLabel(Rarity rarity) {
        switch (rarity) {
            case Rarity.R:
                return "R ";
            case Rarity.SR:
                return "SR ";
            case Rarity.SSR:
                return "SSR ";
            case Rarity.Event:
                return "Event";
            case Rarity.SSR_Plus:
                return "SSR+ ";
            default:
                return "N ";
        }
    }

}
