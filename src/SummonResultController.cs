using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The summon result object that SummonPageController instantiates over its page after a draw.
/// SetResultDetail plays the summon animation (a tap skips it), then lays out one icon per reward,
/// revealing them one after another. Confirm (enabled once all are shown) gives the back button
/// back, puts the nav bar into the mode the caller asked for, calls the caller's finish callback
/// and destroys this object.
/// </summary>
public class SummonResultController : MonoBehaviour
{
    public GachaAnim gachaAnim;
    public UIGrid resultGrid;
    public GameObject resultIconPrefab;
    public UIButton confirmBtn;
    public UILabel titleLabel;

    public float animTimeout = 3f;
    public float revealDelay = 0.15f;

    int machineId;
    List<RewardData> rewards = new List<RewardData>();
    Action onFinish;
    NavBar.NavBarMode finishMode;
    bool skip;
    bool done;
    bool finished;

    public int MachineId
    {
        get { return machineId; }
    }

    void Awake()
    {
        if (confirmBtn != null)
        {
            EventDelegate.Add(confirmBtn.onClick, OnConfirmClicked);
        }
    }

    public void SetResultDetail(int _machineId, List<RewardData> _rewards, Action _onFinish, NavBar.NavBarMode _finishMode)
    {
        machineId = _machineId;
        rewards = _rewards ?? new List<RewardData>();
        onFinish = _onFinish;
        finishMode = _finishMode;
        skip = false;
        done = false;
        if (confirmBtn != null)
        {
            confirmBtn.gameObject.SetActive(false);
        }
        if (titleLabel != null)
        {
            titleLabel.text = rewards.Count > 1 ? rewards.Count + Localization.Get("multiDraw") : Localization.Get("summon");
        }
        StartCoroutine(Play());
    }

    /// <summary>A tap skips the animation and the one-by-one reveal.</summary>
    public void OnPageClicked()
    {
        skip = true;
        if (gachaAnim != null && !gachaAnim.isGachaAnimEnd)
        {
            gachaAnim.GachaAnimEnd();
        }
    }

    public void OnConfirmClicked()
    {
        if (!done || finished)
        {
            return;
        }
        finished = true;
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.blockBackButton = false;
        }
        NavBar.Instance.SetUIMode(finishMode);
        if (onFinish != null)
        {
            onFinish();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Plays the draw animation until it reports its end, at most timeout seconds, then ends it.
    /// </summary>
    public static IEnumerator PlayGachaAnim(GachaAnim gachaAnim, float timeout)
    {
        if (gachaAnim != null)
        {
            gachaAnim.ShowAnim();
            float waited = 0f;
            while (!gachaAnim.isGachaAnimEnd && waited < timeout)
            {
                waited += Time.deltaTime;
                yield return null;
            }
            if (!gachaAnim.isGachaAnimEnd)
            {
                gachaAnim.GachaAnimEnd();
            }
        }
    }

    IEnumerator Play()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_summon);
        yield return StartCoroutine(PlayGachaAnim(gachaAnim, animTimeout));

        foreach (RewardData reward in rewards)
        {
            GameObject go = Instantiate(resultIconPrefab);
            go.transform.parent = resultGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            go.GetComponent<SummonResultIcon>().SetResultData(reward);
            resultGrid.Reposition();
            if (!skip && revealDelay > 0f)
            {
                yield return new WaitForSeconds(revealDelay);
            }
        }

        done = true;
        if (confirmBtn != null)
        {
            confirmBtn.gameObject.SetActive(true);
        }
    }
}
