using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result page of a gacha banner draw. GachaBanner creates it on its first draw and hands it
/// every later draw's rewards through ShowRewards while it stays open: the summon animation plays
/// (a tap skips it), then one icon per reward appears, pets the player did not own before the draw
/// (petMap, the player's pet map copied before the request) with a level-up flash. The SSR effect
/// shows while a drawn pet or god is SSR, unless the banner hides it behind a confirm dialog.
/// "Again" draws the same count once more through the banner; "confirm" leaves the page.
/// </summary>
public class GachaResultPage : PageControllerBase
{
    public GachaBanner currentGachaBanner;
    public Dictionary<string, string> petMap;

    public GachaAnim gachaAnim;
    public GameObject ssrEffect;
    public UIGrid resultGrid;
    public GameObject resultIconPrefab;
    public UIButton againBtn;
    public UIButton confirmBtn;
    public UILabel againLabel;

    /// <summary>The longest the page waits for the summon animation's end event.</summary>
    public float animTimeout = 3f;

    List<RewardData> rewards = new List<RewardData>();
    List<SummonResultIcon> icons = new List<SummonResultIcon>();
    bool hasSSR;
    bool ssrShown = true;
    Coroutine showing;
    bool revealing;

    public override void pageSignature()
    {
        signature = PageSignature.GachaResultPage;
    }

    public override void Awake()
    {
        base.Awake();
        startupUIMode = NavBar.NavBarMode._6FullScreen;
        if (againBtn != null)
        {
            EventDelegate.Add(againBtn.onClick, OnAgainClicked);
        }
        if (confirmBtn != null)
        {
            EventDelegate.Add(confirmBtn.onClick, OnConfirmClicked);
        }
    }

    public void ShowRewards(List<RewardData> rewardList)
    {
        rewards = rewardList ?? new List<RewardData>();
        hasSSR = false;
        foreach (RewardData reward in rewards)
        {
            hasSSR |= IsSSR(reward);
        }
        ClearIcons();
        SetButtonsVisible(false);
        if (ssrEffect != null)
        {
            ssrEffect.SetActive(false);
        }
        if (showing != null)
        {
            StopCoroutine(showing);
        }
        revealing = true;
        showing = StartCoroutine(ShowRoutine());
    }

    public void ShowSSREffect(bool show)
    {
        ssrShown = show;
        if (ssrEffect != null)
        {
            ssrEffect.SetActive(show && hasSSR && !revealing);
        }
    }

    /// <summary>A tap on the page during the animation skips it.</summary>
    public void OnPageClicked()
    {
        if (gachaAnim != null && !gachaAnim.isGachaAnimEnd)
        {
            gachaAnim.GachaAnimEnd();
        }
    }

    public void OnAgainClicked()
    {
        if (currentGachaBanner == null || revealing)
        {
            return;
        }
        if (rewards.Count > 1)
        {
            currentGachaBanner.GachaTenClicked();
        }
        else
        {
            currentGachaBanner.GachaOneClicked();
        }
    }

    public void OnConfirmClicked()
    {
        if (revealing)
        {
            return;
        }
        PagesManager.TapBackButton();
    }

    IEnumerator ShowRoutine()
    {
        yield return StartCoroutine(SummonResultController.PlayGachaAnim(gachaAnim, animTimeout));

        foreach (RewardData reward in rewards)
        {
            GameObject go = Instantiate(resultIconPrefab);
            go.transform.parent = resultGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            SummonResultIcon icon = go.GetComponent<SummonResultIcon>();
            icon.SetResultData(reward);
            icons.Add(icon);
            if (IsNewPet(reward))
            {
                Lvup prefab = Resources.Load<Lvup>("Prefabs/Other/LvUp");
                if (prefab != null)
                {
                    Lvup flash = Instantiate(prefab);
                    flash.Init(go.transform, 0.3f);
                    flash.Play();
                }
            }
        }
        resultGrid.Reposition();

        revealing = false;
        showing = null;
        ShowSSREffect(ssrShown);
        if (againLabel != null)
        {
            againLabel.text = rewards.Count > 1 ? Localization.Get("redraw") : Localization.Get("summon");
        }
        SetButtonsVisible(true);
    }

    bool IsNewPet(RewardData reward)
    {
        return reward.RewardType == RewardType.Pet && petMap != null && !petMap.ContainsKey(reward.AssetId);
    }

    static bool IsSSR(RewardData reward)
    {
        GameEngine_Pet.CharacterBaseInfo_v2 info = null;
        if (reward.RewardType == RewardType.Pet)
        {
            info = RewardData.FindPetDataByRewardData(reward);
        }
        else if (reward.RewardType == RewardType.GodPet)
        {
            info = RewardData.FindGodDataByRewardData(reward);
        }
        return info != null && Converter.GetRarityName(info.defaultStar) == "SSR";
    }

    void ClearIcons()
    {
        foreach (SummonResultIcon icon in icons)
        {
            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
        icons.Clear();
    }

    void SetButtonsVisible(bool visible)
    {
        if (againBtn != null)
        {
            againBtn.gameObject.SetActive(visible && currentGachaBanner != null);
        }
        if (confirmBtn != null)
        {
            confirmBtn.gameObject.SetActive(visible);
        }
    }
}
