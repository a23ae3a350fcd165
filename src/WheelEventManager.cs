/*
 * Holds wheel event data read from server JSON: the event itself, its reward slots, settings per
 * wheel type and shop items. Each type supplies a key through GenKey for lookups via
 * InfoManagerOf. The extension methods in WheelEventHelper join these: they pick an event's
 * rewards by slot and its shop items by shop id, find a wheel type's setting, and fetch the
 * player's record for that type from WheelEventManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct WheelEventSetting : IStructWithKey
{
    public string id;
    public PlayerData.Timeslot timeSlot;
    public WheelType wheelType;
    public int totalSlot;
    public string bannerUrl;
    public string shopId;
    public int spinCost;
    public int freeDraw;

    public WheelEventSetting(SimpleJSON.JSONNode node)
    {
        id = node["id"].Value;
        timeSlot = new PlayerData.Timeslot(node["timeslot_detail"]);
        wheelType = (WheelType)node["wheel_type"].AsInt;
        totalSlot = node["total_slots"].AsInt;
        bannerUrl = node["banner_path"].Value;
        shopId = node["shop_id"].Value;
        spinCost = node["spin_cost"].AsInt;
        freeDraw = node["free_draw"].AsInt;
    }

    public string GenKey()
    {
        return id;
    }

    /// <summary>
    /// Builds a placeholder event with the id Mock and an empty timeslot; GetRewardList recognises
    /// that id.
    /// </summary>
    public static WheelEventSetting Mock()
    {
        return new WheelEventSetting
        {
            id = "Mock",
            bannerUrl = "/menu/Explore_BG_EnemyFound.png",
            timeSlot = new PlayerData.Timeslot(SimpleJSON.JSON.Parse("{}"))
        };
    }
}

public static class WheelEventHelper
{
    public static WheelRewardSetting[] GetRewardList(this WheelEventSetting info)
    {
        // The Mock event takes its rewards from the tower shop settings instead of the reward
        // table.
        if (info.id == "Mock")
        {
            return ServerSettingManager.Instance.dict_PVPTowerShopSetting
                .Select(x => new WheelRewardSetting(info.id, x.Value.rewardData))
                .ToArray();
        }
        // Real events return only the rewards whose eventId matches, ordered by slot.
        return InfoManagerOf<WheelRewardSetting>.instance.InfoMap.Values
            .Where(x => x.eventId == info.id)
            .OrderBy(x => x.slot)
            .ToArray();
    }

    public static WheelSetting GetWheelSetting(this WheelType wheelType)
    {
        // Looks the setting up by enum name, which matches WheelSetting.GenKey.
        return InfoManagerOf<WheelSetting>.instance.Get(wheelType.ToString());
    }

    public static List<ShopItemData> GetShopList(this WheelEventSetting info)
    {
        UnityEngine.Debug.Log(InfoManagerOf<WheelShopItemSetting>.instance.InfoMap.Count);


        // Items belong to the event by shop id and are returned ordered by item id.
        return InfoManagerOf<WheelShopItemSetting>.instance.InfoMap.Values
            .Where(x => x.shopID == info.shopId)
            .OrderBy(x => x.shopItem.itemId)
            .Select(x => x.shopItem).ToList();
    }

    public static UserWheelData GetUserRecord(this WheelType wheelType)
    {
        switch (wheelType)
        {
            case WheelType.Normal: return WheelEventManager.Instance.normalRecord;
            case WheelType.Rich: return WheelEventManager.Instance.richRecord;
            // Any wheel type other than Normal and Rich falls back to the normal record.
            default: return WheelEventManager.Instance.normalRecord;
        }
    }
}

public struct WheelRewardSetting : IStructWithKey
{
    public string eventId;
    public string rewardId;
    public int slot;
    public RewardData reward;
    public WheelReawrdType rewardType;

    public WheelRewardSetting(string eventId, SimpleJSON.JSONNode node)
    {
        this.eventId = eventId;
        rewardId = node["id"].Value;
        slot = node["slot"].AsInt;
        reward = new RewardData(node);
        rewardType = (WheelReawrdType)node["reward_type"].AsInt;
    }

    /// <summary>
    /// Used for Mock rewards; each one gets rewardId 0 and slot 0, so they all share the key
    /// EMockR0.
    /// </summary>
    public WheelRewardSetting(string eventId, RewardData reward)
    {
        this.eventId = eventId;
        this.rewardId = "0";
        this.reward = reward;
        this.slot = 0;
        this.rewardType = WheelReawrdType.Normal;
    }

    public string GenKey()
    {
        return GenKey(eventId, rewardId);
    }

    public static string GenKey(string eventId, string rewardId)
    {
        // Event 12 with reward 3 gives E12R3.
        return "E" + eventId + "R" + rewardId;
    }
}

public struct WheelSetting : IStructWithKey
{
    public int coin_refund;
    public int free_draw;
    public int multi_discount;
    public int spin_cost;
    public WheelType wheelType;
    public int tokenCost;

    public WheelSetting(SimpleJSON.JSONNode node)
    {
        // Some fields come from keys with other names: coin_refund reads crystal_refund and
        // tokenCost reads chip_rate.
        coin_refund = node["crystal_refund"].AsInt;
        free_draw = node["free_draw"].AsInt;
        multi_discount = node["multi_discount"].AsInt;
        spin_cost = node["spin_cost"].AsInt;
        wheelType = (WheelType)node["wheel_type"].AsInt;
        tokenCost = node["chip_rate"].AsInt;
    }

    public string GenKey()
    {
        return wheelType.ToString();
    }
}

public struct WheelShopItemSetting : IStructWithKey
{
    public string shopID;
    public ShopItemData shopItem;

    public WheelShopItemSetting(SimpleJSON.JSONNode node)
    {
        shopID = (string)node["shop_id"];
        shopItem = new ShopItemData(node);
    }

    public string GenKey()
    {
        // Shop 1 with item 7 gives s1p7.
        return "s" + shopID + "p" + shopItem.itemId;
    }
}
