/*
 * Reads a co-op boss battle from its JSON node, keeping the node, its coop id, the finder's name
 * and the boss's current and full HP, and gives their ratio.
 */
using SimpleJSON;

/// <summary>
/// A co-op boss battle: its id, the boss's HP and who found it.
/// </summary>
public class CooperationBattleInfo : GameEngine_Battle.BattleObject
{
    public string BattleCoopId = string.Empty;
    public long BossCurrentHP;
    public long TotalHP;
    public string SourceUserName = string.Empty;
    public JSONNode Source;

    public CooperationBattleInfo(JSONNode node) : base(node)
    {
        Source = node;
        // A null node keeps the empty-string and zero defaults.
        if (node == null) return;
        BattleCoopId = node["battle_coop_id"].Value;
        if (node["boss"] != null)
        {
            BossCurrentHP = node["boss"]["current_hp"].AsLong;
            TotalHP = node["boss"]["full_hp"].AsLong;
        }
        SourceUserName = node["source_user_name"].Value;
    }

    public float HPRatio
    {
        // A full HP of zero or less gives 0, so 250 of 1000 gives 0.25.
        get { return TotalHP <= 0 ? 0f : (float)BossCurrentHP / TotalHP; }
    }
}
