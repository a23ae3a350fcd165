/*
 * Builds one time-limited shop bundle's settings from a server JSON node and answers purchase
 * questions about it using the running game's purchase records. The constructor copies prices,
 * rewards, reset periods, limits and timeslot windows, and keeps defaults for keys that are
 * absent. FindPurchaseRecord looks up the record under the bundle id as a string. CouldBuy and
 * Bought both build on that lookup. UnlockByPackage reads the server settings dictionary so that
 * one bundle can require another bundle to have been bought first.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class MallPeriodPackageSetting
{
    public int id;

    public string name;

    public float price;

    public int levelRequirement;

    public int unlockedBy;

    public int oriCost;

    public int extraValue;

    public int progressionLevel;

    public double adjustPrice;

    public int currencyType;

    public string bannerPath;

    public string bgPath;

    public List<RewardData> rewards;

    public RewardType costType;

    public string assetId;

    public int assetValue;

    public int vipExp;

    public bool isFree;

    public JSONNode node;

    public PackageType packageType;

    public bool needTrigger;

    public string productId = "";

    public string adjustToken = "";

    public string iconUrl = "";

    public string eventId = "";

    /// <summary>
    /// These reset defaults stay in place when the matching period key is absent or holds the text
    /// "null"; purchaseLimit keeps 1 only when purchase_limit is absent.
    /// </summary>
    public int dailyResetTime = 18000;

    public int weeklyResetDay = 1;

    public int monthlyResetDay = 1;

    public int purchaseLimit = 1;

    public List<PlayerData.Timeslot> timeslot = new List<PlayerData.Timeslot>();

    public List<PlayerData.Timeslot> displayTimeslot = new List<PlayerData.Timeslot>();

    public MallPeriodPackageSetting(JSONNode node)
    {
        this.node = node;
        id = node["id"].AsInt;
        name = Localization.Get(node["name"].Value);
        price = node["price"].AsFloat;
        levelRequirement = node["level_requirement"].AsInt;
        unlockedBy = node["unlocked_by"].AsInt;
        oriCost = node["ori_cost"].AsInt;
        extraValue = node["extra_value"].AsInt;
        bannerPath = node["banner_path"].Value;
        bgPath = node["bg_path"].Value;

        if (node["item_code"] != null)
        {
            productId = node["item_code"].Value;
        }

        if (node["track_code"] != null)
        {
            adjustToken = node["track_code"].Value;
        }

        // When both usd and currency_price are present, currency_price wins because it is read
        // second.
        if (node["usd"] != null)
        {
            adjustPrice = node["usd"].AsDouble;
        }

        if (node["currency_price"] != null)
        {
            adjustPrice = node["currency_price"].AsDouble;
        }

        if (node["currency_type"] != null)
        {
            currencyType = node["currency_type"].AsInt;
        }

        rewards = new List<RewardData>();

        // Each reward_list entry becomes one RewardData, kept in server order.
        foreach (JSONNode item in node["reward_list"].AsArray)
        {
            rewards.Add(new RewardData(item));
        }

        progressionLevel = node["progression_requirement"].AsInt;

        costType = (RewardType)node["asset_type"].AsInt;

        assetId = node["asset_id"].Value;

        assetValue = node["value"].AsInt;

        if (node["package_type"] != null)
        {
            packageType = (PackageType)node["package_type"].AsInt;
        }

        // A period value of the text "null" is treated like a missing key, so the default above
        // survives.
        if (node["period_time"] != null && node["period_time"].Value != "null")
        {
            dailyResetTime = node["period_time"].AsInt;
        }

        if (node["period_day"] != null && node["period_day"].Value != "null")
        {
            monthlyResetDay = node["period_day"].AsInt;
        }

        if (node["period_week"] != null && node["period_week"].Value != "null")
        {
            weeklyResetDay = node["period_week"].AsInt;
        }

        if (node["purchase_limit"] != null)
        {
            purchaseLimit = node["purchase_limit"].AsInt;
        }

        // A missing timeslot_type becomes "0". The value "4" sets needTrigger, which makes
        // CouldBuy require an unexpired purchase record.
        JSONData jSONData = null;
        if (node["timeslot_type"] != null)
        {
            jSONData = new JSONData(node["timeslot_type"].Value);
        }
        else
        {
            jSONData = new JSONData("0");
        }

        needTrigger = jSONData.Value.Equals("4");
        if (node["timeslot_detail"] != null)
        {
            JSONArray jSONArray = node["timeslot_detail"].AsArray;
            if (jSONArray != null && jSONArray.Count > 0)
            {
                // The same JSONData instance is written into the type field of every timeslot
                // entry, changing the stored node before it is passed to Timeslot.
                foreach (JSONNode item2 in jSONArray)
                {
                    item2["type"] = jSONData;
                }

                // All entries go into a single Timeslot keyed by the bundle id, so timeslot holds
                // at most one element; an empty array adds none.
                timeslot.Add(new PlayerData.Timeslot(id.ToString(), node["timeslot_detail"]));
            }
        }

        if (node["display_timeslot_detail"] != null)
        {
            JSONArray jSONArray2 = node["display_timeslot_detail"].AsArray;
            if (jSONArray2 != null && jSONArray2.Count > 0)
            {
                displayTimeslot.Add(new PlayerData.Timeslot(id.ToString(), node["display_timeslot_detail"]));
            }
        }

        if (node["url"] != null)
        {
            iconUrl = node["url"].Value;
        }

        if (node["vip_exp"] != null)
        {
            vipExp = node["vip_exp"].AsInt;
        }

        if (node["pet_event_id"] != null && node["pet_event_id"].Value != "null")
        {
            eventId = node["pet_event_id"].Value;
        }

        if (node["is_free"] != null)
        {
            // isFree is true only when is_free equals 1; any other number leaves it false.
            isFree = node["is_free"].AsInt == 1;
        }
    }

    /// <summary>
    /// Returns null when the running game has no packagePeriod dictionary or no entry for this id.
    /// </summary>
    public PurchasedPackage FindPurchaseRecord()
    {
        Dictionary<string, PurchasedPackage> dictionary = MainGameController.RunningGame.packagePeriod;
        if (dictionary != null && dictionary.ContainsKey(id.ToString()))
        {
            return dictionary[id.ToString()];
        }

        return null;
    }

    /// <summary>
    /// Bundles that need no trigger always return true here. A triggered bundle needs a record
    /// whose expiryTime is strictly later than the server countdown time: with expiry 1000, the
    /// time 999 gives true and 1000 gives false.
    /// </summary>
    public bool CouldBuy()
    {
        bool result = true;
        PurchasedPackage purchasedPackage = FindPurchaseRecord();
        if (needTrigger)
        {
            if (purchasedPackage == null || purchasedPackage.expiryTime <= GameTime.Instance.ServerUnixForCountDown)
            {
                result = false;
            }
            else
            {
                result = GameTime.Instance.ServerUnixForCountDown < purchasedPackage.expiryTime;
            }
        }

        return result;
    }

    public bool Bought()
    {
        PurchasedPackage purchasedPackage = FindPurchaseRecord();
        return purchasedPackage != null && purchasedPackage.purchaseCount > 0;
    }

    /// <summary>
    /// True when there is no prerequisite (0), when the prerequisite id is missing from the server
    /// settings, or when that bundle has a purchaseCount above zero.
    /// </summary>
    public bool UnlockByPackage()
    {
        return unlockedBy == 0 || !ServerSettingManager.Instance.dict_MallPeriodPackageSetting.ContainsKey(unlockedBy) || ServerSettingManager.Instance.dict_MallPeriodPackageSetting[unlockedBy].Bought();
    }

    /// <summary>
    /// The values match the integers read from package_type.
    /// </summary>
    public enum PackageType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2
    }
}
