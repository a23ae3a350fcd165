// Stand-in for the game server's death-match teams: the player's three teams start as season_info's and are replaced
// by each team save (pvp_death_match/update_death_match_team, "teams"), kept in memory while the server runs; the
// season's answer carries them, and a match started over the chat socket (death_match_battle_start) fights them
// against the chosen opponent's teams (pvp_death_match/opponent_detail/<opponentID>.json), with the seeds and round
// limit of the answer's file (socket/death_match_battle_start/death_match_battle_result.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public static class DeathMatchRoutes
{
    static JsonNode saved;

    /// <summary>Keeps a team save's teams; gives the season's answer with them. Null: the route's file answers.</summary>
    public static string Answer(string route, List<string> fields, string dataDir)
    {
        if (route == "pvp_death_match/update_death_match_team")
        {
            string teams = fields.Where(f => f.StartsWith("teams=")).Select(f => Uri.UnescapeDataString(f.Substring(6))).FirstOrDefault();
            if (teams != null)
                lock (typeof(DeathMatchRoutes)) saved = JsonNode.Parse(teams);
            return null;
        }
        if (route != "pvp_death_match/season_info" || saved == null) return null;
        JsonNode season = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "pvp_death_match", "season_info.json")));
        lock (typeof(DeathMatchRoutes)) season["user"]["teams"] = saved.DeepClone();
        return season.ToJsonString();
    }

    /// <summary>The match's start (the answer's file) with the player's teams and the opponent's of the request's opponentID.</summary>
    public static string BattleResult(string content, string request, string dataDir)
    {
        JsonNode answer = JsonNode.Parse(content), response = answer["response"];
        string opponent = JsonNode.Parse(request ?? "{}")?["opponentID"]?.ToString() ?? "";
        string detail = Path.Combine(dataDir, "pvp_death_match", "opponent_detail", opponent + ".json");
        if (opponent.Length > 0 && opponent.IndexOfAny(new[] { '/', '\\', '.' }) < 0 && File.Exists(detail))
            response["opponent"] = JsonNode.Parse(File.ReadAllText(detail))["opponent"].DeepClone();
        lock (typeof(DeathMatchRoutes))
            response["user"]["teams"] = (saved ?? JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "pvp_death_match", "season_info.json")))["user"]["teams"]).DeepClone();
        return answer.ToJsonString();
    }
}
