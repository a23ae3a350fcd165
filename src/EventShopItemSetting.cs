/*
 * Holds one event shop entry parsed from server JSON: its ids, purchase limit, cost, sort order,
 * the reward it gives and its time slot.
 */
using SimpleJSON;
using UnityEngine;


/// <summary>
/// 이벤트 상점 아이템 설정 정보
/// </summary>
public class EventShopItemSetting
{
    public int settingId;
    public string eventId;
    public int limit;
    public int cost;
    public int sort;
    public RewardData item;
    public PlayerData.Timeslot.PeriodType timeSlotType;
    public PlayerData.Timeslot timeSlot;


    /// <summary>
    /// A null node leaves every field at its default, 0 or null, including item and timeSlot.
    /// </summary>
    public EventShopItemSetting(JSONNode nodeData)
    {
        if (nodeData != null)
        {
            settingId = nodeData["setting_id"].AsInt;
            eventId = nodeData["event_id"].Value;
            limit = nodeData["limit"].AsInt;
            cost = nodeData["cost"].AsInt;
            sort = nodeData["sort"].AsInt;
            // The reward is built from asset_type, asset_id and value. The shop cell reads a limit
            // of 0 or less as unlimited.
            item = new RewardData((RewardType)nodeData["asset_type"].AsInt, nodeData["asset_id"].Value,
                nodeData["value"].AsInt);
            timeSlot = new PlayerData.Timeslot(nodeData["timeslot_detial"]);
            timeSlotType = (PlayerData.Timeslot.PeriodType)nodeData["timeslot_type"].AsInt;
        }
    }
}
