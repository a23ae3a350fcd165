using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Bonds (kizuna) between a team's pets. They open for a player at Config.kizunaOpenRank; the
/// active bonds of a team come from the server as lists of entries such as
/// {"friend":"<pet id>","affect":5,"value":[10]} (affect is a KizunaAffect id, value its amounts),
/// and GetActive turns them into Kizuna.Battle entries whose effect the caller applies.
/// </summary>
public static class KizunaManager
{
    public static bool Opened
    {
        get
        {
            if (MainGameController.RunningGame == null || MainGameController.RunningGame.playerInfo == null)
                return false;
            return MainGameController.RunningGame.playerInfo.Level >= Config.kizunaOpenRank;
        }
    }

    /// <summary>
    /// The entries of one list; entries whose affect id has no effect (KizunaAffect.FromID gives
    /// null) are skipped.
    /// </summary>
    public static List<Kizuna.Battle> GetActive(JSONArray array)
    {
        var list = new List<Kizuna.Battle>();
        if (array == null)
            return list;
        foreach (JSONNode node in array)
        {
            if (node == null)
                continue;
            var affect = KizunaAffect.FromID(node["affect"].AsInt);
            if (affect == null)
                continue;
            var battle = new Kizuna.Battle();
            battle.friend = node["friend"].Value;
            battle.affect = affect;
            JSONArray values = node["value"].AsArray;
            if (values != null)
            {
                foreach (JSONNode v in values)
                    battle.value.Add(v.AsFloat);
            }
            list.Add(battle);
        }
        return list;
    }

    /// <summary>The active bonds of one pet, from an object keyed by pet id.</summary>
    public static List<Kizuna.Battle> GetActive(string petId, JSONNode json)
    {
        if (json == null || string.IsNullOrEmpty(petId) || json[petId] == null)
            return new List<Kizuna.Battle>();
        return GetActive(json[petId].AsArray);
    }
}
