/*
 * Shows one level-reward row and sends its claim. SetupQuestCell keeps the data that
 * OnClaimClicked later checks and posts, so a row must be set up before its claim does anything.
 * The claim posts the row's ID as reward_id, and the answer goes to ClaimLevelRewardCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One row of the welfare level-reward list: "reach level N", its rewards and the claim button
/// (enabled once the level is reached; "collected" after the claim). The claim goes to the server
/// and the answer is handed to ClaimLevelRewardCallback.
/// </summary>
public class LevelRewardElement : MonoBehaviour
{
    public UILabel descriptionLabel;
    public UILabel progressLabel;
    public UIGrid rewardGrid;
    public UIButtonModule claimButton;
    public GameObject collectedMark;
    public GameObject rewardIconPrefab;

    /// <summary>
    /// When null, the row hides the half loading indicator itself after the answer; when set, only
    /// the callback runs.
    /// </summary>
    public Action<JSONNode> ClaimLevelRewardCallback;

    private LevelMissionData m_Data;
    private readonly List<GameObject> m_Icons = new List<GameObject>();

    public LevelMissionData Data
    {
        get { return m_Data; }
    }

    void Awake()
    {
        if (claimButton != null)
            EventDelegate.Set(claimButton.Btn.onClick, OnClaimClicked);
    }

    public void SetupQuestCell(LevelMissionData data)
    {
        m_Data = data;
        if (descriptionLabel != null) descriptionLabel.text = data.Description;
        // The count is capped at the total; for example, CurrentCount 35 of TotalCount 30 shows
        // "30/30".
        if (progressLabel != null) progressLabel.text = Mathf.Min(data.CurrentCount, data.TotalCount) + "/" + data.TotalCount;
        if (claimButton != null)
        {
            // A collected row hides the button, and the mark below shows instead. Before
            // completion the button shows but is disabled.
            claimButton.gameObject.SetActive(data.Status != LevelMissionData.MissionStatus.Collected);
            claimButton.Btn.isEnabled = data.Status == LevelMissionData.MissionStatus.Completed;
            claimButton.LabelString = Localization.Get("claim");
        }
        if (collectedMark != null) collectedMark.SetActive(data.Status == LevelMissionData.MissionStatus.Collected);
        ShowRewards(data.RewardList);
    }

    private void ShowRewards(List<RewardData> rewards)
    {
        // Icons from an earlier setup are destroyed first, so setting up a row again does not
        // stack rewards.
        foreach (GameObject go in m_Icons)
            if (go != null) Destroy(go);
        m_Icons.Clear();
        if (rewards == null || rewardGrid == null) return;
        foreach (RewardData reward in rewards)
        {
            // With no prefab assigned, each icon comes from the RewardIcon prefab under Resources.
            GameObject go = rewardIconPrefab != null
                ? (GameObject)Instantiate(rewardIconPrefab, rewardGrid.transform, false)
                : Instantiate(Resources.Load("Prefabs/Other/RewardIcon") as GameObject, rewardGrid.transform, false);
            go.SetActive(true);
            RewardIconController icon = go.GetComponent<RewardIconController>();
            if (icon != null) icon.SetupRewardData(reward);
            m_Icons.Add(go);
        }
        rewardGrid.Reposition();
    }

    public void OnClaimClicked()
    {
        // Only a completed, not yet collected row can claim, which matches the button being
        // enabled only then.
        if (m_Data == null || m_Data.Status != LevelMissionData.MissionStatus.Completed) return;
        Hashtable form = new Hashtable();
        form.Add("reward_id", m_Data.ID);
        Utility.showLoadingIndicator();
        APIRequest.APICall(APIPath.ClaimLevelReward, NetworkHandler.HTTP_METHOD_POST, form,
            response =>
            {
                if (ClaimLevelRewardCallback != null) ClaimLevelRewardCallback(response);
                else Utility.hideHalfLoadingIndicator();
            },
            () => Utility.hideHalfLoadingIndicator());
    }
}
