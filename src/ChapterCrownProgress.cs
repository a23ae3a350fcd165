using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The crown (mission star) progress of a chapter map: cleared out of total missions as a bar,
/// and the chapter reward box, whose state comes from the server (APIPath.GetChapterRewardStatus)
/// and which is claimed through APIPath.ClaimChapterReward.
/// </summary>
public class ChapterCrownProgress : MonoBehaviour
{
    public UIProgressBar progressBar;
    public UILabel progressLabel;
    public UIButton claimButton;

    public ChapterData chapterData;
    public string chapterId = "";
    public int total;
    public int cleared;
    public JSONNode rewardStatus;

    public void SetRewardBoxData(ChapterData data, string chapterId, int cleared, int total)
    {
        chapterData = data;
        this.chapterId = chapterId;
        this.total = total;
        this.cleared = cleared;
        Refresh();
        LoadStatus();
    }

    /// <summary>The map page came back on screen: fetch the reward state again.</summary>
    public void DidAppear()
    {
        if (!string.IsNullOrEmpty(chapterId))
            LoadStatus();
    }

    private void Refresh()
    {
        if (progressBar != null)
            progressBar.value = total > 0 ? Mathf.Clamp01((float)cleared / total) : 0f;
        if (progressLabel != null)
            progressLabel.text = cleared + "/" + total;
        if (claimButton != null)
            claimButton.isEnabled = total > 0 && cleared >= total && (rewardStatus == null || !rewardStatus["claimed"].AsBool);
    }

    private void LoadStatus()
    {
        var args = new Hashtable();
        args.Add("chapter_id", chapterId);
        APIRequest.APICall(APIPath.GetChapterRewardStatus, NetworkHandler.HTTP_METHOD_GET, args, response =>
        {
            rewardStatus = response;
            Refresh();
        }, null, 10f, true, true);
    }

    public void OnClick_Claim()
    {
        var args = new Hashtable();
        args.Add("chapter_id", chapterId);
        APIRequest.APICall(APIPath.ClaimChapterReward, NetworkHandler.HTTP_METHOD_POST, args, response =>
        {
            rewardStatus = response;
            Refresh();
        });
    }
}
