/*
 * Holds one guild building's fixed settings, read from a config node, along with its current
 * level, exp and tickets, which UpdateMeta fills from a separate meta node. The level also sets
 * Addition, the building's bonus, and Description formats that bonus for any level for the cell
 * views. ToJson writes only the id and Addition.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using CielaSpike;

public class GuildBuildingItem
{
    public static readonly string GUILD_BUILDING_LOBBY_ID = "1";

    private string _mainDescription = "";

    public string ID = "";
    public string Name = "";
    public int Level;
    public int MaxLevel;
    public long EXP;
    public long MaxEXP;
    public List<ItemData> MaterialList = new List<ItemData>();

    public int ticket = 0;
    public int maxTicket = 0;

    public float _additionPerLv;

    private long _totalEXP;

    /// <summary>
    /// Zero until UpdateMeta sees a positive level, then (Level - 1) × _additionPerLv: level 4 at
    /// 0.5 per level gives 1.5.
    /// </summary>
    public SecretFloat Addition = 0f;

    public GuildBuildingItem(JSONNode dataNode)
    {
        ID = dataNode["id"].Value;
        Name = dataNode["name"].Value;
        MaxEXP = dataNode["total_exp"].AsLong;
        MaxLevel = dataNode["building_lv_limit"].AsInt;
        maxTicket = dataNode["total_tickets"].AsInt;
        _mainDescription = dataNode["description"].Value;
        _additionPerLv = dataNode["addition_per_lv"].AsFloat;
        //json2class
        foreach (JSONNode material in dataNode["item_meta"].AsArray)
        {
            // Each material id is looked up in the item table and cloned, so this building gets
            // its own ItemData objects.
            MaterialList.Add(ServerSettingManager.Instance.dict_AllItemBaseInfo[material.Value].Clone());
        }
    }

    public GuildBuildingItem(GuildBuildingItem other)
    {
        ID = other.ID;
        Name = other.Name;
        MaxEXP = other.MaxEXP;
        MaxLevel = other.MaxLevel;
        maxTicket = other.maxTicket;
        _mainDescription = other._mainDescription;
        _additionPerLv = other._additionPerLv;
        // AddRange copies references, so the copy shares ItemData objects with the other item;
        // Level, EXP, ticket and Addition are not copied and start at their defaults.
        MaterialList.AddRange(other.MaterialList);
    }

    public void UpdateMeta(JSONNode metaNode)
    {
        Level = metaNode["lv"].AsInt;
        EXP = metaNode["exp"].AsLong;
        // A level of 0 keeps the previous Addition.
        if (Level > 0)
        {
            Addition = ((float)(Level - 1)) * _additionPerLv;
        }

        // ticket keeps its old value when the meta node has no ticket key.
        if (metaNode["ticket"] != null)
        {
            ticket = metaNode["ticket"].AsInt;
        }
    }

    public string Description(int level = -1)
    {
        // A negative level means the stored Level.
        if(level < 0)
        {
            level = Level;
        }

        string colorBBcode = "[FFFCDCFF]";

        if (level > Level)
        {
            colorBBcode = "[AEFF00FF]";
        }

        if (ID == "1")
        {
            // The lobby's bonus stops growing after 10 levels: level 15 at 2 per level shows "+
            // 20".
            return string.Format("[FFCC00FF]{0}[-]{1} + {2}[-]", _mainDescription,
                        colorBBcode, _additionPerLv * (Mathf.Min(10, level - 1)));
        }
        else
        {
            // Other buildings show a percentage with two decimals: 1.5 per level at level 3 gives
            // "+ 3.00%".
            return string.Format("[FFCC00FF]{0}[-]{1} + {2:#0.00}%[-]", _mainDescription,
                colorBBcode, _additionPerLv * (level - 1));
        }
    }

    public JSONNode ToJson()
    {
        JSONNode ret = JSONNode.Parse("{}");
        ret["id"] = new JSONData(ID);
        ret["v"] = new JSONData(Addition.Value);
        return ret;
    }
}
