using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One package of the mall, from its server node (the keys of MallPeriodPackageSetting): price and
/// cost type, rewards, purchase limit, banners, payment codes and opening timeslots. Purchase
/// records are the running game's packageNormal.
/// </summary>
public class MallPackageSetting
{
    /// <summary>The values are the integers of "package_type".</summary>
    public enum PackageType
    {
        Normal = 0,
        Weekly = 1,
        Monthly = 2,
        FristPurchase = 3,
        PetEvent = 4,
        Subspace = 5
    }

    public int id;
    public string name = "";
    public float price;
    public int oriCost;
    public int extraValue;
    public int progressionLevel;
    public double adjustPrice;
    public int currencyType;
    public string bannerPath = "";
    public string bgPath = "";
    public List<RewardData> rewards = new List<RewardData>();
    public RewardType costType;
    public int vipExp;
    public JSONNode node;
    public PackageType packageType;
    public string productId = "";
    public string adjustToken = "";
    public string iconUrl = "";
    public string eventId = "";
    /// <summary>Zero: no limit.</summary>
    public int purchaseLimit;
    public List<PlayerData.Timeslot> timeslot = new List<PlayerData.Timeslot>();
    public List<PlayerData.Timeslot> displayTimeslot = new List<PlayerData.Timeslot>();

    public MallPackageSetting(JSONNode node)
    {
        this.node = node;
        id = node["id"].AsInt;
        name = Localization.Get(node["name"].Value);
        price = node["price"].AsFloat;
        oriCost = node["ori_cost"].AsInt;
        extraValue = node["extra_value"].AsInt;
        bannerPath = node["banner_path"].Value;
        bgPath = node["bg_path"].Value;
        if (node["item_code"] != null) productId = node["item_code"].Value;
        if (node["track_code"] != null) adjustToken = node["track_code"].Value;
        if (node["usd"] != null) adjustPrice = node["usd"].AsDouble;
        if (node["currency_price"] != null) adjustPrice = node["currency_price"].AsDouble;
        if (node["currency_type"] != null) currencyType = node["currency_type"].AsInt;
        foreach (JSONNode item in node["reward_list"].AsArray)
        {
            rewards.Add(new RewardData(item));
        }
        progressionLevel = node["progression_requirement"].AsInt;
        costType = (RewardType)node["asset_type"].AsInt;
        packageType = (PackageType)node["package_type"].AsInt;
        purchaseLimit = node["purchase_limit"].AsInt;
        if (node["timeslot_detail"] != null && node["timeslot_detail"].Count > 0)
        {
            timeslot.Add(new PlayerData.Timeslot(id.ToString(), node["timeslot_detail"]));
        }
        if (node["display_timeslot_detail"] != null && node["display_timeslot_detail"].Count > 0)
        {
            displayTimeslot.Add(new PlayerData.Timeslot(id.ToString(), node["display_timeslot_detail"]));
        }
        if (node["url"] != null) iconUrl = node["url"].Value;
        vipExp = node["vip_exp"].AsInt;
        if (node["pet_event_id"] != null && node["pet_event_id"].Value != "null") eventId = node["pet_event_id"].Value;
    }

    /// <summary>The player's purchase record of this package; null when never bought.</summary>
    public PurchasedPackage FindPurchaseRecord()
    {
        Dictionary<string, PurchasedPackage> records = MainGameController.RunningGame.packageNormal;
        PurchasedPackage record;
        return records != null && records.TryGetValue(id.ToString(), out record) ? record : null;
    }

    List<PlayerData.Timeslot> Slots(bool display)
    {
        return display && displayTimeslot.Count > 0 ? displayTimeslot : timeslot;
    }

    /// <summary>Whether the package closes at some time (its running or next window ends).</summary>
    public bool HasEnd(bool display = false)
    {
        foreach (PlayerData.Timeslot slot in Slots(display))
        {
            PlayerData.Timeslot.Period period = slot.GetNext();
            if (period != null && period.to != DateTime.MaxValue) return true;
        }
        return false;
    }

    /// <summary>The running window, else the one that opens soonest; null when none (display: of the display timeslots).</summary>
    public PlayerData.Timeslot.Period GetNext(bool display)
    {
        PlayerData.Timeslot.Period best = null;
        foreach (PlayerData.Timeslot slot in Slots(display))
        {
            PlayerData.Timeslot.Period period = slot.GetNext();
            if (period == null) continue;
            if (period.inTime(0)) return period;
            if (best == null || period.from < best.from) best = period;
        }
        return best;
    }

    /// <summary>Time left in the running window; MaxValue when the package has no timeslot.</summary>
    public TimeSpan GetRemainTime(bool display)
    {
        List<PlayerData.Timeslot> slots = Slots(display);
        if (slots.Count == 0) return TimeSpan.MaxValue;
        TimeSpan remain = TimeSpan.Zero;
        foreach (PlayerData.Timeslot slot in slots)
        {
            TimeSpan t = slot.GetRemainTime();
            if (t > remain) remain = t;
        }
        return remain;
    }
}
