using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The result of a claimed expedition: battle number and name, exp and coins gained, the other
/// rewards as icons, and the player's rank-up (old level/AP/friend limit against the new ones).
/// </summary>
public class ExpeditonResultPage : MonoBehaviour
{
    public UILabel StageNumberLabel;
    public UILabel StageNameLabel;
    public UILabel expLabel;
    public UILabel coinLabel;
    public UILabel levelLabel;
    public UIGrid rewardGrid;
    public GameObject rewardIconPrefab;

    public List<RewardData> rewards = new List<RewardData>();
    public int oldAP;
    public int oldCurrentAP;
    public int oldFD;
    public int oldLevel;
    public int AddExpValue;
    public int AddCoinValue;
    public JSONNode UserRankUpNode;
    public Action OnConfirmed;

    private void Start()
    {
        if (expLabel != null)
            expLabel.text = "+" + AddExpValue;
        if (coinLabel != null)
            coinLabel.text = "+" + AddCoinValue;
        if (levelLabel != null)
        {
            int level = MainGameController.RunningGame.playerInfo.Level;
            levelLabel.text = level > oldLevel ? oldLevel + " > " + level : level.ToString();
        }
        if (rewardGrid != null && rewardIconPrefab != null)
        {
            foreach (RewardData reward in rewards)
            {
                GameObject icon = NGUITools.AddChild(rewardGrid.gameObject, rewardIconPrefab);
                icon.name = reward.AssetId;
            }
            rewardGrid.Reposition();
        }
    }

    public void OnClick_Confirm()
    {
        if (OnConfirmed != null)
            OnConfirmed();
    }
}
