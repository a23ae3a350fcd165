// Stand-in for the game server's lucky-wheel routes: the player's wheel record and wheel-shop purchases, a spin (its
// slots picked at random by the "weight" of each slot in the event's reward_list, system/property.json), chips bought,
// and wheel-shop goods bought with wheel coins. The record of each wheel type and the purchases of each wheel are kept
// in memory while the server runs, starting from the data folder's wheel/record/<type>.json and
// wheel/shop_record/<wheel id>.json; so are the player's gems, gold, coins and items, starting from the login answer
// (auth/login/user.json), which the answers carry as "user" once chips are paid or rewards given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

/// <summary>
/// Every wheel route runs under one lock and rereads the settings from property.json each time,
/// while the records, shop records and player totals load once on first use and are then changed in
/// place, the answers carrying deep copies. A missing form field, wheel event, wheel type or shop
/// goods throws KeyNotFoundException, which Answer turns into a 400 answer. Spins, chip buys and
/// shop buys recompute the price and answer 400 when the form's cost differs or the record or
/// player holds too little. A multi spin of ten with spin_cost 100 and multi_discount 10 costs 100
/// * 10 * 90 / 100 = 900 chips, while a single spin with a free draw left costs 0 and uses up that
/// draw. Each spin picks a slot by subtracting weights from a roll below their sum: weights 3 and 1
/// give the first slot for rolls 0 to 2 and the second for 3, and Give then adds the slot's value
/// by asset_type.
/// </summary>
public static class WheelRoutes
{
    /// <summary>How many spins a multi spin makes.</summary>
    const int MultiSpins = 10;
    static readonly object gate = new object();
    static readonly Dictionary<int, JsonObject> records = new Dictionary<int, JsonObject>();
    static readonly Dictionary<string, JsonObject> shops = new Dictionary<string, JsonObject>();
    static JsonObject user;

    /// <summary>The answer (status, body) of a wheel route; null for any other route.</summary>
    public static (int status, string body)? Answer(string route, List<string> fields, string dataDir)
    {
        if (!route.StartsWith("wheel/")) return null;
        var form = fields.Where(f => f.Contains('=')).Select(f => f.Split('=', 2))
            .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
        lock (gate)
        {
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "system", "property.json")))["settings"];
            try
            {
                switch (route)
                {
                    case "wheel/record":
                        int type = int.Parse(form["type"]);
                        return (200, new JsonObject { ["user_record"] = ReadRecord(dataDir, type, Wheel(settings, type)).DeepClone() }.ToJsonString());
                    case "wheel/shop_record": return (200, new JsonObject { ["user_shop_record"] = ReadShop(dataDir, form["wheel_id"]).DeepClone() }.ToJsonString());
                    case "wheel/spin": return Spin(settings, form, dataDir);
                    case "wheel/purchase": return PurchaseChips(settings, form, dataDir);
                    case "wheel/shop_purchase": return ShopPurchase(settings, form, dataDir);
                    default: return (404, GameServer.ErrorBody(404, "no data for " + route));
                }
            }
            catch (KeyNotFoundException e)
            {
                return (400, GameServer.ErrorBody(400, e.Message));
            }
        }
    }

    static (int, string) Spin(JsonNode settings, Dictionary<string, string> form, string dataDir)
    {
        var wheelEvent = Event(settings, form["id"]);
        int type = (int)wheelEvent["wheel_type"];
        var wheel = Wheel(settings, type);
        var record = ReadRecord(dataDir, type, wheel);
        bool multi = form["multi"] == "1";
        int spins = multi ? MultiSpins : 1;
        int spinCost = (int)wheelEvent["spin_cost"];
        bool free = !multi && (int)record["free_draw"] > 0;
        int cost = multi ? spinCost * spins * (100 - (int)wheel["multi_discount"]) / 100 : free ? 0 : spinCost;
        if (int.Parse(form["cost"]) != cost) return (400, GameServer.ErrorBody(400, "the spin costs " + cost));
        if ((int)record["chip"] < cost) return (400, GameServer.ErrorBody(400, "not enough chips"));
        if (free) record["free_draw"] = (int)record["free_draw"] - 1;
        record["chip"] = (int)record["chip"] - cost;
        record["coin"] = (int)record["coin"] + (int)wheel["crystal_refund"] * spins;

        var slots = wheelEvent["reward_list"].AsArray();
        int total = slots.Sum(s => (int)s["weight"]);
        if (total <= 0) return (400, GameServer.ErrorBody(400, "no slot can be hit"));
        var rewards = new JsonArray();
        for (int i = 0; i < spins; i++)
        {
            int roll = Random.Shared.Next(total);
            var hit = slots.First(s => (roll -= (int)s["weight"]) < 0);
            rewards.Add(new JsonObject { ["slot"] = (int)hit["slot"], ["asset_type"] = (int)hit["asset_type"], ["asset_id"] = (string)hit["asset_id"], ["value"] = (int)hit["value"] });
            Give(dataDir, record, hit);
        }
        return (200, new JsonObject { ["rewards"] = rewards, ["user_record"] = record.DeepClone(), ["user"] = User(dataDir).DeepClone() }.ToJsonString());
    }

    // Chips at the wheel's chip_rate each, paid with gems.
    static (int, string) PurchaseChips(JsonNode settings, Dictionary<string, string> form, string dataDir)
    {
        int type = int.Parse(form["type"]);
        var wheel = Wheel(settings, type);
        int amount = int.Parse(form["amount"]);
        if (amount <= 0 || int.Parse(form["cost"]) != amount * (int)wheel["chip_rate"]) return (400, GameServer.ErrorBody(400, "wrong chip price"));
        int cost = int.Parse(form["cost"]);
        if ((int)User(dataDir)["gems"] < cost) return (400, GameServer.ErrorBody(400, "not enough gems"));
        var record = ReadRecord(dataDir, type, wheel);
        record["chip"] = (int)record["chip"] + amount;
        user["gems"] = (int)user["gems"] - cost;
        return (200, new JsonObject { ["user_record"] = record.DeepClone(), ["user"] = user.DeepClone() }.ToJsonString());
    }

    static (int, string) ShopPurchase(JsonNode settings, Dictionary<string, string> form, string dataDir)
    {
        string wheelId = form["wheel_id"];
        var wheelEvent = Event(settings, wheelId);
        int type = (int)wheelEvent["wheel_type"];
        var item = settings["wheel_shop"].AsArray().FirstOrDefault(s => (string)s["shop_id"] == (string)wheelEvent["shop_id"] && s["item_id"].ToString() == form["setting_id"])
            ?? throw new KeyNotFoundException("no wheel shop goods " + form["setting_id"]);
        int amount = int.Parse(form["amount"]);
        int cost = (int)item["cost"] * amount;
        if (amount <= 0 || int.Parse(form["cost"]) != cost) return (400, GameServer.ErrorBody(400, "wrong price"));
        var record = ReadRecord(dataDir, type, Wheel(settings, type));
        if ((int)record["coin"] < cost) return (400, GameServer.ErrorBody(400, "not enough wheel coins"));
        var shop = ReadShop(dataDir, wheelId);
        string settingId = form["setting_id"];
        int bought = shop[settingId] != null ? (int)shop[settingId]["purchase_count"] : 0;
        int limit = (int)item["limit"];
        if (limit > 0 && bought + amount > limit) return (400, GameServer.ErrorBody(400, "over the limit"));
        shop[settingId] = new JsonObject { ["setting_id"] = settingId, ["purchase_count"] = bought + amount };
        record["coin"] = (int)record["coin"] - cost;
        var goods = item.DeepClone();
        goods["value"] = (int)item["value"] * amount;
        Give(dataDir, record, goods);
        return (200, new JsonObject { ["user_shop_record"] = shop.DeepClone(), ["user_record"] = record.DeepClone(), ["user"] = User(dataDir).DeepClone() }.ToJsonString());
    }

    // A reward (asset_type, asset_id, value) given: gems (1), gold (2), items (6), coins (11) to the player; wheel chips
    // (24) and wheel coins (25) to the wheel record.
    static void Give(string dataDir, JsonObject record, JsonNode reward)
    {
        var player = User(dataDir);
        int value = (int)reward["value"];
        switch ((int)reward["asset_type"])
        {
            case 1: player["gems"] = (int)player["gems"] + value; break;
            case 2: player["gold"] = (int)player["gold"] + value; break;
            case 11: player["coins"] = (int)player["coins"] + value; break;
            case 24: record["chip"] = (int)record["chip"] + value; break;
            case 25: record["coin"] = (int)record["coin"] + value; break;
            case 6:
                var items = player["items"].AsArray();
                var held = items.FirstOrDefault(i => (string)i["item_id"] == (string)reward["asset_id"]);
                if (held != null) held["qty"] = (int)held["qty"] + value;
                else items.Add(new JsonObject { ["item_id"] = (string)reward["asset_id"], ["qty"] = value });
                break;
        }
    }

    static JsonObject User(string dataDir)
    {
        if (user == null)
        {
            var login = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "auth", "login", "user.json")))["user"];
            user = new JsonObject
            {
                ["gems"] = (int?)login["gems"] ?? 0, ["gold"] = (int?)login["gold"] ?? 0, ["coins"] = (int?)login["coins"] ?? 0,
                ["items"] = login["items"]?.DeepClone() ?? new JsonArray()
            };
        }
        return user;
    }

    static JsonNode Event(JsonNode settings, string id) =>
        settings["wheel_event"].AsArray().FirstOrDefault(e => (string)e["id"] == id) ?? throw new KeyNotFoundException("no wheel event " + id);

    static JsonNode Wheel(JsonNode settings, int type) =>
        settings["wheel"].AsArray().FirstOrDefault(w => (int)w["wheel_type"] == type) ?? throw new KeyNotFoundException("no wheel of type " + type);

    // A player with no record yet has no chips or coins and the wheel's free draws.
    static JsonObject ReadRecord(string dataDir, int type, JsonNode wheel)
    {
        if (!records.TryGetValue(type, out var record))
        {
            string file = Path.Combine(dataDir, "wheel", "record", type + ".json");
            record = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))["user_record"].DeepClone().AsObject()
                : new JsonObject { ["type"] = type, ["coin"] = 0, ["chip"] = 0, ["free_draw"] = (int)wheel["free_draw"] };
            records[type] = record;
        }
        return record;
    }

    static JsonObject ReadShop(string dataDir, string wheelId)
    {
        if (!shops.TryGetValue(wheelId, out var shop))
        {
            string file = Path.Combine(dataDir, "wheel", "shop_record", wheelId + ".json");
            shop = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))["user_shop_record"].DeepClone().AsObject() : new JsonObject();
            shops[wheelId] = shop;
        }
        return shop;
    }
}
