/*
 * Builds the player's event shop state from a JSON reply: purchase counts keyed by shop setting
 * id, and currency amounts keyed by the entry key that SetEventPoint matches against stage ids.
 */
using System.Collections.Generic;
using SimpleJSON;

public class UserEventShopData
{
    public Dictionary<int, int> purchaseRecord = new Dictionary<int, int>();

    public Dictionary<string, int> eventPoints = new Dictionary<string, int>();

    public UserEventShopData() { }

    public UserEventShopData(JSONNode nodeData)
    {
        if (nodeData["user_event_shop_record"] != null)
        {
            foreach (KeyValuePair<string, JSONNode> element in nodeData["user_event_shop_record"].JSONDict)
            {
                // Add throws if two records share a setting_id.
                purchaseRecord.Add(element.Value["setting_id"].AsInt, element.Value["purchase_count"].AsInt);
            }
        }
        if (nodeData["user_event_shop_currency"] != null)
        {
            // Without a currency node, eventPoints stays the empty dictionary it was created with.
            eventPoints = new Dictionary<string, int>();
            foreach (KeyValuePair<string, JSONNode> element2 in nodeData["user_event_shop_currency"].JSONDict)
            {
                eventPoints.Add(element2.Key, element2.Value["amount"].AsInt);
            }
        }
    }
}
