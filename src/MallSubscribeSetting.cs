/*
 * Builds a subscription product's settings from a server JSON node: price and tracking fields, the
 * bonus and daily reward lists, duration and VIP experience. Optional keys leave their defaults,
 * so bonusReward and dailyReward stay null rather than empty when their arrays are absent.
 */
using System.Collections.Generic;
using SimpleJSON;

public class MallSubscribeSetting
{
    public int id;

    public float price;

    public string name;

    public string description;

    public double adjustPrice;

    public int currencyType;

    public string productId = "";

    public string adjustToken = "";

    public string iconPath = "";

    public List<RewardData> bonusReward;

    public List<RewardData> dailyReward;

    public int durationDay;

    public int vipExp;

    public MallSubscribeSetting(JSONNode node)
    {
        id = node["id"].AsInt;
        price = node["price"].AsFloat;
        name = Localization.Get(node["name"].Value);
        // description is stored as given, while name goes through Localization.
        description = node["description"].Value;
        if (node["item_code"] != null)
        {
            productId = node["item_code"].Value;
        }

        if (node["track_code"] != null)
        {
            adjustToken = node["track_code"].Value;
        }

        // currency_price is read after usd, so it overrides usd when both are present.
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

        if (node["bonus_assets"] != null)
        {
            bonusReward = new List<RewardData>();
            foreach (JSONNode item in node["bonus_assets"].AsArray)
            {
                // Entries equal to "0" are skipped, so a placeholder zero adds no reward; an array
                // holding only zeros yields an empty list, not null.
                if (item != "0")
                {
                    RewardData item2 = new RewardData(item);
                    bonusReward.Add(item2);
                }
            }
        }

        if (node["daily_assets"] != null)
        {
            dailyReward = new List<RewardData>();
            foreach (JSONNode item3 in node["daily_assets"].AsArray)
            {
                if (item3 != "0")
                {
                    RewardData item4 = new RewardData(item3);
                    dailyReward.Add(item4);
                }
            }
        }

        if (node["url"] != null)
        {
            iconPath = node["url"].Value;
        }

        // durationDay stays 0 when duration_days is absent.
        if (node["duration_days"] != null)
        {
            durationDay = node["duration_days"].AsInt;
        }

        if (node["vip_exp"] != null)
        {
            vipExp = node["vip_exp"].AsInt;
        }
    }
}
