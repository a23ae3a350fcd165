/*
 * Raid result popup that shows the exp and coin gained and lays out one reward icon per distinct
 * dropped asset. It merges repeated drops first. When a static target reward is set, it marks the
 * matching icon with enoughIcon if the player holds at least the target amount.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;
using Ionic.Zlib;

public class RaidResultPopup : PopupPageContainer
{
    [SerializeField]
    protected UILabel m_LabClose;

    [SerializeField]
    protected UILabel expLabel;
    [SerializeField]
    protected UILabel coinLabel;
    public UIGrid rewardGrid;
    public GameObject enoughIcon;
    public GameObject rewardIconPrefab;
    /// <summary>
    /// Static, so any caller can set the reward being farmed before SetData runs.
    /// </summary>
    public static RewardData targetRewardData;

    void AttachmentIconUpdate(GameObject go, System.Object data)
    {
        // data must be a RewardData, or the cast throws.
        go.GetComponent<RewardIconController>().SetupRewardData((RewardData)data);
    }
    protected void Start()
    {
        base.Start();
    }

    public void InitPage()
    {
        TitleLabel.text = Localization.Get("raidResult");
        m_LabClose.text = Localization.Get("close");

    }

    public override void OnClose()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        base.OnClose();
    }

    public void SetData(JSONNode responseNode)
    {
        expLabel.text = "+" + responseNode["reward_exp"].Value;
        coinLabel.text = "+" + responseNode["reward_coin"].Value;

        if (responseNode["rewards"] != null)
        {
            // Groups drops by asset type and then asset id so that repeats add up: two drops of
            // the same item worth 2 and 3 become one icon showing 5.
            Dictionary<int, Dictionary<string, RewardData>> dropItemDict = new Dictionary<int, Dictionary<string, RewardData>>();
            foreach (JSONNode node in responseNode["rewards"].AsArray)
            {
                int assettype = node["asset_type"].AsInt;
                if (!dropItemDict.ContainsKey(assettype))
                {
                    dropItemDict[assettype] = new Dictionary<string, RewardData>();
                }

                string assetId = (string)node["asset_id"];
                if (!dropItemDict[assettype].ContainsKey(assetId))
                {
                    dropItemDict[assettype][assetId] = new RewardData();
                    dropItemDict[assettype][assetId].RewardType = (RewardType)assettype;
                    dropItemDict[assettype][assetId].AssetId = assetId;
                }

                dropItemDict[assettype][assetId].Value += node["value"].AsInt;
            }

            var i = 0;
            foreach (var dropItems in dropItemDict)
            {
                foreach (var rewardData in dropItems.Value)
                {
                    var obj_rewardIcon = Instantiate(Resources.Load ("Prefabs/Common/RewardIconPrefab") )as GameObject;
                    var rewardIcon = obj_rewardIcon.GetComponent<RewardIconController>();
                    rewardIcon.SetupRewardData(rewardData.Value);
                    rewardIcon.transform.parent =  rewardGrid.transform;
                    rewardIcon.transform.localScale = Vector3.one;
                    rewardIcon.name = "RewardIcon_" + i;
                    rewardIcon.setDepth(50);
                    // Matching is by asset id only. The amount checked is the player's held
                    // quantity when the item is in itemDict, and otherwise this drop's merged
                    // value.
                    if (targetRewardData != null)
                    {
                        if (targetRewardData.AssetId == rewardData.Value.AssetId)
                        {
                            var maxValue = MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(targetRewardData.AssetId) ? MainGameController.RunningGame.playerInfo.itemDict[targetRewardData.AssetId].ItemQTY : rewardData.Value.Value;
                            if (maxValue >= targetRewardData.Value)
                            {
                                // There is a single enoughIcon, so when several icons match, it
                                // ends up on the last one.
                                enoughIcon.transform.parent = rewardIcon.transform;
                                enoughIcon.transform.localPosition = new Vector3(40, 40, 0);
                                enoughIcon.SetActive(true);
                            }
                        }
                    }
                    i++;
                }
            }

            // Repositions the grid after all icons are added, so the layout includes them all.
            rewardGrid.Reposition();
        }
    }
}
