using System.Collections;
using UnityEngine;

/// <summary>
/// One reward cell of the daily sign-in grid: the reward icon, its day (or the final reward's
/// description), and its state: owned (claimed), toGet (claimable now) or locked. The values
/// match the digits of the sign-in record (1 owned) and the -1/-2 that DailySignInPopup casts.
/// </summary>
public class DailyRewardController : MonoBehaviour
{
    public enum CellMode
    {
        locked = -2,
        toGet = -1,
        owned = 1
    }

    public RewardIconController rewardIcon;
    public UILabel dayLabel;
    public UILabel descriptionLabel;
    public GameObject ownedMark;
    public GameObject toGetMark;
    public GameObject lockedMask;

    public RewardData rewardData;
    public int day;
    public bool isFinalReward;

    CellMode mode = CellMode.locked;

    public CellMode Mode
    {
        get { return mode; }
    }

    /// <summary>
    /// Fills the cell and shows its state after delay seconds (so toGet cells light up one after
    /// another); until then it shows as locked.
    /// </summary>
    public void importRewardData(RewardData rewardData, int day, string finalRewardDescription, bool isFinalReward, CellMode mode, float delay)
    {
        this.rewardData = rewardData;
        this.day = day;
        this.isFinalReward = isFinalReward;
        rewardIcon.SetupRewardData(rewardData);
        dayLabel.text = isFinalReward ? "" : day.ToString();
        descriptionLabel.gameObject.SetActive(isFinalReward);
        descriptionLabel.text = isFinalReward ? finalRewardDescription : "";
        if (delay > 0f)
        {
            ShowMode(CellMode.locked);
            StartCoroutine(playGetReward(mode, false, delay));
        }
        else
        {
            ShowMode(mode);
        }
    }

    /// <summary>
    /// Switches to newMode after delay seconds; with animation the cell pops (scale 1.2 back to 1).
    /// </summary>
    public IEnumerator playGetReward(CellMode newMode, bool withAnimation, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        ShowMode(newMode);
        if (withAnimation)
        {
            Vector3 baseScale = transform.localScale;
            yield return StartCoroutine(Utility.Timer(0.2f, t =>
            {
                transform.localScale = baseScale * Mathf.Lerp(1.2f, 1f, t);
            }, true));
            transform.localScale = baseScale;
        }
    }

    void ShowMode(CellMode newMode)
    {
        mode = newMode;
        ownedMark.SetActive(newMode == CellMode.owned);
        toGetMark.SetActive(newMode == CellMode.toGet);
        lockedMask.SetActive(newMode == CellMode.locked);
    }
}
