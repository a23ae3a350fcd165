/*
 * Shows a list of rewards as icons in a pooled scroll list, with an optional currency display.
 * Both public SetRewards overloads turn their input into a list of objects and pass it to the
 * private overload. That overload either fills the list at once or reveals one more reward every
 * half second, hiding the close button until the reveal ends. As each icon is bound,
 * AttachmentIconUpdate may play a level-up effect on it. That effect is limited to distinct asset
 * ids and to SHOW_EFFECT_LIMIT, unless forceShowEffect is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;

public class GachaBoxPopup : PopupPageContainer {

	[SerializeField]
	protected UIScrollModule m_ScrollModule;
	[SerializeField]
	protected UILabel m_LabClose;
	
	public UIButton closeBtn;//抽牌後顯示關閉按鈕

	public AssetIconModule currencyIcon; // 該轉蛋所屬貨幣 icon
	public UILabel currencyLabel;	     // 該轉蛋所屬貨幣數量

	int SHOW_EFFECT_LIMIT = 15;
	/// <summary>
	/// Effects played so far, compared against SHOW_EFFECT_LIMIT.
	/// </summary>
	private int currentEffectCount;

	/// <summary>
	/// Asset ids that have already had an effect, so a repeated id does not play it again.
	/// </summary>
	List<string> ItemList = new List<string>();
	bool forceShowEffect = false;
	
	void AttachmentIconUpdate(GameObject go, object data)
	{
		RewardData m = (RewardData)data;
		var gachaIcon = go.GetComponent<RewardIconController>();
		gachaIcon.SetupRewardData(m);

		if(m.RewardType == RewardType.PetFragment){
            gachaIcon.petIcon.rarity.gameObject.SetActive(true);
        }

		//若當前特效大於可顯示數量則過濾特效 20181206
		if (forceShowEffect || ( !ItemList.Contains(m.AssetId) && currentEffectCount < SHOW_EFFECT_LIMIT ) )
		{
			currentEffectCount += 1;//計算已播放特效數量
			ItemList.Add(m.AssetId);//更新非法重複特效項目

			//特效
			Lvup lv = Instantiate(Resources.Load<Lvup>("Prefabs/Other/LvUp")) as Lvup;
			Utility.ResetRenderOrder(lv.gameObject, 300);
			lv.Init(go.transform, 0.3f);
			lv.Play();
		}
	}

	protected void Start()
    {
        base.Start();
    }

	public void InitPage(){
		this.TitleLabel.text = Localization.Get("claimAllPopupTitle");
		m_LabClose.text = Localization.Get("close");
		// Each pooled icon is bound through AttachmentIconUpdate.
		StartCoroutine(m_ScrollModule.initPool(10, AttachmentIconUpdate,5,3));
	}

	public override void OnClose() {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        if(currencyIcon != null)
            currencyIcon.gameObject.SetActive(false);
        base.OnClose();
    }
	/// <summary>
	/// Sets the rewards. Uses PlayFab RewardData.
	/// </summary>
	/// <param name="rewards">Rewards.</param>
	public RewardType SetRewards(JSONNode responseNode, string key = "rewards",bool showWithDelay = false){
		List<object> rewards = new List<object>();
		if(responseNode[key] != null){
			foreach(var rewardsFromPlayFab in Utility.ConvertJsonToRewardData(responseNode[key])){
				foreach(KeyValuePair<string,RewardData> kv in rewardsFromPlayFab.Value){
					rewards.Add(kv.Value);
				}
			}
		}
		
		SetRewards(rewards,showWithDelay);

		for (int i = 0; i < rewards.Count; i++)
		{
			if (((RewardData) rewards[i]).RewardType == RewardType.Item ||
			    ((RewardData) rewards[i]).RewardType == RewardType.Glyph)
			{
				return ((RewardData) rewards[i]).RewardType;
			}
		}

		return RewardType.NONE;
	}
	/// <summary>
	/// Sets the rewards. Uses Game RewardData.
	/// </summary>
	/// <param name="rewards">Rewards.</param>
	public void SetRewards(List<RewardData> rewards,bool showWithDelay = false){
		// Casting to object lets both public overloads share one display routine.
		SetRewards( rewards.Cast<object>().ToList(), showWithDelay );
	}
	void SetRewards(List<object> rewards, bool showWithDelay = false)
	{
		if (showWithDelay)
		{
			//顯示前先取消關閉按鈕
			closeBtn.gameObject.SetActive(false);

			int count = 0;
			var rewardCount = rewards.Count;
			// The timer first fires after 0.5s and then every 0.5s. TakeWhile ends the sequence
			// once count reaches rewardCount, which brings the close button back. With 3 rewards,
			// they appear at 0.5, 1.0 and 1.5s, and the stream completes on the tick at 2.0s.
			Observable.Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.5)).TakeWhile((x) => { return count < rewardCount; })
				.DoOnCompleted(() =>
				{
					//顯示完成後出現按鈕
					closeBtn.gameObject.SetActive(true);
				})
				.Subscribe((x) =>
				{
					count++;
					
					// Each tick re-sets the whole growing prefix rather than appending.
					m_ScrollModule.SetDataList(rewards.Take(count).ToList(), false, 0);
					if (rewards.Count < 5)
					{
						// With fewer than 5 rewards, the grid shifts left 55 units per reward
						// after the first. For example, 3 rewards give x = -110.
						m_ScrollModule._listGrid.transform.localPosition = new Vector3((rewards.Count-1) * -1 * 55f, 0, 0);
					}
				}).AddTo(this);
			return;
		}

		m_ScrollModule.SetDataList(rewards,false,0);
		if (rewards.Count < 5)
		{
			m_ScrollModule._listGrid.transform.localPosition = new Vector3((rewards.Count-1) * -1 * 55f, 0, 0);
		}
	}

	public void SetCurrency(RewardType rewardType, int amount, string assetId){
		// The null checks let the popup be used without a currency display.
		if(currencyIcon != null){
			currencyIcon.gameObject.SetActive(true);
			currencyIcon.SetAsset(rewardType,assetId);
		}

		if(currencyLabel != null){
			currencyLabel.gameObject.SetActive(true);
			currencyLabel.text = amount.ToString();
		}
	}
}
