using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One stage of a chapter (or of an event / subspace map), parsed from its server node: the ids
/// of its battles, banner, entry limits, unlock key and open time.
/// </summary>
public class StageObject
{
    public string StageId = "";
    public string ChapterId = "";
    public string Name = "";
    public string Description = "";
    public string BannerFilePath = "";
    public int PositionInMap;
    public List<string> battleId = new List<string>();
    public bool Completed;
    /// <summary>Set by the chapter map once the stage before it is cleared.</summary>
    public bool Enabled;
    public string UnlockCompanionID = "";
    public bool NeedUnlock;
    public int UnlockAmount;
    public int CompleteLimit;
    public int DailyEntering;
    public int ResetCountLimit;
    public string KeyID = "";
    public ClockTowerKeyType KeyType;
    public int KeyAmount;
    public int ticketCostQty;
    public PlayerData.Timeslot timeslot;

    public StageObject(JSONNode node)
    {
        StageId = node["stage_id"].Value;
        ChapterId = node["chapter_id"].Value;
        Name = node["name"].Value;
        Description = node["description"].Value;
        BannerFilePath = node["banner_path"].Value;
        PositionInMap = node["position"].AsInt;
        if (node["battle"] != null)
        {
            foreach (JSONNode battle in node["battle"].AsArray)
            {
                string id = battle["battle_id"] != null ? battle["battle_id"].Value : battle.Value;
                if (!string.IsNullOrEmpty(id))
                    battleId.Add(id);
            }
        }
        else if (node["battle_id"] != null)
        {
            foreach (JSONNode id in node["battle_id"].AsArray)
                battleId.Add(id.Value);
        }
        // Integer flags read as true for any non-zero value, as BattleMeta reads them.
        Completed = node["completed"].AsInt != 0 || node["completed"].AsBool;
        Enabled = node["enabled"].AsInt != 0 || node["enabled"].AsBool;
        UnlockCompanionID = node["unlock_companion_id"].Value;
        NeedUnlock = node["need_unlock"].AsInt != 0;
        UnlockAmount = node["unlock_amount"].AsInt;
        CompleteLimit = node["stage_completion_limit"].AsInt;
        DailyEntering = node["daily_entering"].AsInt;
        ResetCountLimit = node["reset_count_limit"].AsInt;
        KeyID = node["key_type"].Value;
        KeyType = Converter.ClockTowerKeyIDToKeyType(KeyID);
        KeyAmount = node["key_amount"].AsInt;
        ticketCostQty = node["ticket_cost_qty"].AsInt;
        if (node["timeslot_detail"] != null)
            timeslot = new PlayerData.Timeslot(StageId, node["timeslot_detail"]);
    }
}
