/*
 * Shows claimed rewards in a popup with a pooled scrolling grid. InitPage sets the labels and
 * starts the pool with AttachmentIconUpdate as the callback that fills each icon. Rewards arrive
 * either as a JSON response or as a RewardData list, and both feed the private list overload. That
 * overload fills the grid at once or adds one icon every half second while the close button is
 * hidden. First-seen assets get a level-up effect, counted against a cap that is shared across the
 * popup's lifetime. SetCurrency reveals a currency icon and amount, and OnClose hides the icon
 * again.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using SimpleJSON;
using UniRx;
using UnityEngine;
using GameEngine_Pet;
using Random = UnityEngine.Random;

#endregion

public class GachaBoxPopup : PopupPageContainer
{
    [SerializeField]
    protected UIScrollModule m_ScrollModule;

    [SerializeField]
    protected UILabel m_LabClose;

    /// <summary>
    /// Caps how many highlight effects this popup plays in total.
    /// </summary>
    private readonly int SHOW_EFFECT_LIMIT = 15;

    public UIButton closeBtn;
    public AssetIconModule currencyIcon;
    public UILabel currencyLabel;
    private int currentEffectCount;
    private bool forceShowEffect;

    /// <summary>
    /// Asset ids that have already received a highlight; entries are only ever added, never
    /// removed.
    /// </summary>
    private readonly List<string> ItemList = new List<string>();

    private void AttachmentIconUpdate(GameObject go, object data)
    {
        var rewardData = (RewardData)data;
        var iconCtrl = go.GetComponent<RewardIconController>();
        iconCtrl.SetupRewardData(rewardData);
        if (rewardData.RewardType == RewardType.PetFragment)
        {
            iconCtrl.petIcon.rarity.gameObject.SetActive(true);   
        }
        // Because && binds tighter than ||, forceShowEffect plays the effect even for repeated
        // assets and even past the limit; otherwise each asset id is highlighted once, up to 15 in
        // total.
        if (forceShowEffect || !ItemList.Contains(rewardData.AssetId) && currentEffectCount < SHOW_EFFECT_LIMIT)
        {
            currentEffectCount++;
            ItemList.Add(rewardData.AssetId);
            // A fresh effect instance is created for each highlighted icon and attached to that
            // icon's transform.
            var showItem = Resources.Load<Lvup>("Prefabs/Other/LvUp");
            var newShowItem = Instantiate(showItem);
            Utility.ResetRenderOrder(newShowItem.gameObject, 300, true);
            newShowItem.Init(go.transform, 0.3f);
            newShowItem.Play();
        }
    }


    protected new void Start()
    {
        base.Start();
    }

    public void InitPage()
    {
        TitleLabel.text = Localization.Get("claimAllPopupTitle");
        m_LabClose.text = Localization.Get("close");
        StartCoroutine(m_ScrollModule.initPool(10, AttachmentIconUpdate, 5, 3));
    }

    public override void OnClose()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        if (currencyIcon != null)
        {
            currencyIcon.gameObject.SetActive(false);
        }

        base.OnClose();
    }
    
    /// <summary>
    /// Returns the first Item or Glyph reward type in the list order, or NONE if there is none.
    /// </summary>
    public RewardType SetRewards(JSONNode responseNode, string key = "rewards", bool showWithDelay = false)
    {
        var iconList = new List<object>();
        // If the key is missing, an empty list is still passed on, which sets the grid to no
        // entries.
        if (responseNode[key] != null)
        {
            var rewards = Utility.ConvertJsonToRewardData(responseNode[key]);
            foreach (var pair in rewards)
            {
                foreach (var itemGroup in pair.Value)
                {
                    iconList.Add(itemGroup.Value);
                }
            }
        }

        SetRewards(iconList, showWithDelay);

        for (var i = 0; i < iconList.Count; i++)
        {
            var item = iconList[i];
            if (((RewardData)item).RewardType == RewardType.Item || ((RewardData)item).RewardType == RewardType.Glyph)
            {
                return ((RewardData)item).RewardType;
            }
        }

        return RewardType.NONE;
    }

    public void SetRewards(List<RewardData> rewards, bool showWithDelay = false)
    {
        SetRewards(rewards.Cast<object>().ToList(), showWithDelay);
    }

    private void SetRewards(List<object> rewards, bool showWithDelay = false)
    {
        if (showWithDelay)
        {
            closeBtn.gameObject.SetActive(false);
            var count = 0;
            var rewardCount = rewards.Count;
            // The first tick comes after 0.5s and then one every 0.5s. Once count reaches
            // rewardCount, the next tick fails TakeWhile and completes the stream, so the close
            // button returns half a second after the last icon appears. With zero rewards this
            // happens on the first tick.
            Observable.Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.5))
                .TakeWhile(x => count < rewardCount)
                .DoOnCompleted(() => { closeBtn.gameObject.SetActive(true); })
                .Subscribe(x =>
                {
                    count++;
                    // Each tick resends a longer prefix, so on tick 3 the grid holds the first
                    // three rewards.
                    m_ScrollModule.SetDataList(rewards.Take(count).ToList());
                    if (rewards.Count < 5)
                    {
                        // For fewer than five rewards the grid shifts left 55 per extra icon, so 3
                        // rewards give x = -110.
                        m_ScrollModule._listGrid.transform.localPosition = new Vector3((rewards.Count - 1) * -55, 0, 0);
                    }
                })
                .AddTo(this);
        }
        else
        {
            m_ScrollModule.SetDataList(rewards);
            if (rewards.Count < 5)
            {
                m_ScrollModule._listGrid.transform.localPosition = new Vector3((rewards.Count - 1) * -55, 0, 0);
            }
        }
    }
    
    /// <summary>
    /// The icon and the label are each null-checked separately, so either one can be absent.
    /// </summary>
    public void SetCurrency(RewardType rewardType, int amount, string assetId)
    {
        if (currencyIcon != null)
        {
            currencyIcon.gameObject.SetActive(true);
            currencyIcon.SetAsset(rewardType, assetId);
        }
        if (currencyLabel != null)
        {
            currencyLabel.gameObject.SetActive(true);
            currencyLabel.text = amount.ToString();
        }
    }
}
