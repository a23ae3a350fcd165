/*
 * A carnival shop entry parsed from one JSON node. It stores its purchase limit and reports how
 * many can still be bought by reading the shared purchase record.
 */
using SimpleJSON;

public class CarnivalShopItem {

	public int id;
	public string eventId;

	public int limit;
	public int cost;

	public int sort;
	public int starred;

	public RewardData item;

	public int currentAmmount {
		get {
			// A limit of zero or below counts as unlimited and reports 999. Otherwise the count
			// already bought in the record is subtracted. For example, a limit of 5 with 2 bought
			// gives 3.
			if (limit > 0){
				int alreadyTotal = 0;
				if (CarnivalManager.instance.shopRecordNode[eventId.ToString()][id.ToString()]["count"] != null){
					alreadyTotal = CarnivalManager.instance.shopRecordNode[eventId.ToString()][id.ToString()]["count"].AsInt;
				}
				return limit - alreadyTotal;
			}
			else {
				return 999;
			}
		}
	}

	public CarnivalShopItem(JSONNode nodeData) {
		if (nodeData != null) {
			id = nodeData["gift_id"].AsInt;
			eventId = nodeData["event_id"].Value;

			limit = nodeData["limit"].AsInt; //-1 unlimited amount
			cost = nodeData["cost"].AsInt;
			
			sort = nodeData["sort"].AsInt;
			item = new RewardData((RewardType)nodeData["asset_type"].AsInt, nodeData["asset_id"].Value, nodeData["value"].AsInt);
			starred = nodeData["starred"].AsInt;
		}
	}
}
