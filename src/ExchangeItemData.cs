/*
 * Holds one exchange offer: its setting id and buy limit read from JSON, the cost and reward
 * lists, and a bought count and status that callers set later. CanBuy compares the bought count
 * with the limit. IsEnoughExchangeItems checks each cost entry against the player's asset count in
 * the running game.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// To store the data fetched from API
/// fetch in game (purchased count).
/// </summary>
public class ExchangeItemData {
	private List<RewardData> m_exchangeDataList;
	private List<RewardData> m_rewardDataList;

	private int m_settingId;
	private int m_buyLimit;
	private ExchangeItemElement.StatusType m_status;

	private int m_boughtCnt;

	public ExchangeItemData ()
	{
	}
	
	/// <summary>
	/// The lists stay null when the node or its cost_list or reward_list is missing; each array
	/// entry becomes one RewardData.
	/// </summary>
	public ExchangeItemData(JSONNode node) 
	{
		if (node != null) {
			m_settingId = node["setting_id"].AsInt;
			m_buyLimit = node["buy_limit"].AsInt;
			
			JSONNode costJSON = node["cost_list"];
			if (costJSON != null) {
				JSONArray arr = costJSON.AsArray;
				if (arr != null) {
					m_exchangeDataList = new List<RewardData>();
					
					foreach (JSONNode elementJSON in arr) {
						m_exchangeDataList.Add(new RewardData(elementJSON));
					}
				}
			}
			
			JSONNode rewardJSON = node["reward_list"];
			if (rewardJSON != null) {
				JSONArray arr = rewardJSON.AsArray;
				
				if (arr != null) {
					m_rewardDataList = new List<RewardData>();
					
					foreach (JSONNode elementJSON in arr) {
						m_rewardDataList.Add(new RewardData(elementJSON));
					}
				}
			}
		}
	}

	private bool CheckExchangeitemAvailable(int item){
		// Holding exactly the required amount passes: 5 held against a cost of 5 returns true.
		return (MainGameController.RunningGame.playerInfo.GetAssetCount(ExchangeDataList[item].RewardType, ExchangeDataList[item].AssetId) >= ExchangeDataList[item].Value);
	}

	public bool IsClaimed(){
		return (m_status == ExchangeItemElement.StatusType.Claimed);
	}

	public bool CanBuy(){
		// Strictly less than: with a limit of 3, a bought count of 2 allows buying and 3 does not.
		return (BoughtCount < BuyLimit);
	}

	public bool IsEnoughExchangeItems(){
		// Stops at the first cost item the player is short of; an empty cost list returns true.
		for(int i = 0; i <  ExchangeDataList.Count; i++){
			if(!CheckExchangeitemAvailable(i)){
				return false;
			}
		}
		return true;
	}

	public int SettingId {
		get {
			return m_settingId;
		}
	}

	public int BuyLimit {
		get {
			return m_buyLimit;
		}
	}

	/// <summary>
	/// The JSON constructor does not set it, so it stays 0 until a caller assigns it.
	/// </summary>
	public int BoughtCount {
		get {
			return m_boughtCnt;
		}
		set{
			m_boughtCnt = value;
		}
	}

	/// <summary>
	/// Also not read from JSON; IsClaimed compares it with Claimed.
	/// </summary>
	public ExchangeItemElement.StatusType Status {
		get {
			return m_status;
		}
		set{
			m_status = value;
		}
	}

	public List<RewardData> ExchangeDataList {
		get {
			return m_exchangeDataList;
		}
	}

	public List<RewardData> RewardDataList {
		get {
			return m_rewardDataList;
		}
	}
}
