/*
 * Fills the explore reward popup for a finished quest. It clears the quest's stored boss flag,
 * shows the title and an outcome sprite, then builds one icon for each merged reward with a
 * positive total. SetData also installs the close delegate, which forwards to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExploreRewardPopup : PopupPageContainer
{
    public void SetData(ExploreQuestData questData, Action onCloseCallBack)
    {
        this._onCloseCallBack = onCloseCallBack;
        // Removes the per-quest "Explore_Boss_" key from PlayerPrefs and saves at once, so the
        // removal is written right away rather than at a later save.
        if (PlayerPrefs.HasKey("Explore_Boss_" + questData.quest_id))
        {
            PlayerPrefs.DeleteKey("Explore_Boss_" + questData.quest_id);
            PlayerPrefs.Save();
        }
        this._questData = questData;
        // Falls back to an empty title when setting_id has no entry in the server settings.
        this.questNameLabel.text = (this._questData.questSetting != null) ? this._questData.questSetting.title : string.Empty;
        // A big success gets its own sprite only when bigSuccessBattleStatus is 1. For example,
        // success and bigSuccess with status 0 show the normal success sprite instead.
        this.successSprite.gameObject.SetActive(this._questData.success && (!this._questData.bigSuccess || (this._questData.bigSuccess && this._questData.bigSuccessBattleStatus != 1)));
        this.successBigSprite.gameObject.SetActive(this._questData.bigSuccess && this._questData.bigSuccessBattleStatus == 1);
        this.FailSprite.gameObject.SetActive(!this._questData.success);
        // Rewards of one type and AssetId are merged. Each total is added into the first RewardData
        // itself, so items in rewardList are changed too.
        Dictionary<string, RewardData> dictionary = new Dictionary<string, RewardData>();
        foreach (RewardData r in this._questData.rewardList)
        {
            // The key is RewardType's string form followed by AssetId.
            string key = r.RewardType + r.AssetId;
            if (dictionary.ContainsKey(key))
            {
                dictionary[key].Value += r.Value;
            }
            else
            {
                dictionary.Add(key, r);
            }
        }
        List<RewardData> list = dictionary.Values.ToList<RewardData>();
        for (int j = 0; j < list.Count; j++)
        {
            // Merged rewards with a total of zero or less get no icon. Names keep the merged
            // index, so the numbering can skip values.
            if (list[j].Value > 0)
            {
                RewardIconController rewardIconController = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Common/RewardIconPrefab")) as GameObject).GetComponent<RewardIconController>();
                rewardIconController.SetupRewardData(list[j]);
                rewardIconController.transform.parent = this.rewardGrid.transform;
                rewardIconController.transform.localScale = Vector3.one;
                rewardIconController.name = "RewardIcon_" + j;
            }
        }
        // Repositions the grid only after all icons are parented to it, then sets the vertical
        // scroll bar to 0.
        this.rewardGrid.Reposition();
        this.rewardScrollView.verticalScrollBar.value = 0f;
        base.onCloseDelegate = delegate
        {
            if (onCloseCallBack != null)
            {
                onCloseCallBack();
            }
        };
    }

    public UILabel questNameLabel;

    public UISprite successSprite;

    public UISprite successBigSprite;

    public UISprite FailSprite;

    public UIScrollView rewardScrollView;

    public UIGrid rewardGrid;

    private ExploreQuestData _questData;

    private Action _onCloseCallBack;
}
