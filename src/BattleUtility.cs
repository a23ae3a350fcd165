using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UniRx;

/// <summary>
/// Battle verification for the chat server: decode a PvP battle request and re-simulate death
/// match or PvP battles of other players on the battle core.
/// </summary>
public static class BattleUtility
{
    /// <summary>A PvP battle to re-simulate: the decoded battle data, its seeds and round limit.</summary>
    public class PVPStart
    {
        public JSONNode data;
        public List<int> seed = new List<int>();
        public int roundLimit;
    }

    /// <summary>The end of a PvP battle as the server reports it (or as a re-simulation gives).</summary>
    public class PVPBattleEnd
    {
        public JSONObject response;
        public string pvpEndData;
        public bool isWin;

        public PVPBattleEnd(JSONObject response, string pvpEndData)
        {
            this.response = response;
            this.pvpEndData = pvpEndData;
            if (response != null && response.HasField("isWin"))
            {
                JSONObject w = response["isWin"];
                isWin = w.IsBool ? w.b : w.i != 0;
            }
        }

        public PVPBattleEnd(bool isWin, string pvpEndData)
        {
            this.isWin = isWin;
            this.pvpEndData = pvpEndData;
        }
    }

    /// <summary>
    /// Decodes the base64 JSON battle data; the seed is a comma separated list of numbers.
    /// </summary>
    public static IObservable<PVPStart> ConvertEncryptStringToPVPStartAsync(string base64, string seed, int roundLimit)
    {
        PVPStart start = new PVPStart { roundLimit = roundLimit };
        try
        {
            start.data = JSON.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
            foreach (string s in (seed ?? string.Empty).Split(new[] { ',', '[', ']', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                start.seed.Add(int.Parse(s));
            }
        }
        catch (Exception e)
        {
            return Observable.Throw<PVPStart>(e);
        }
        return Observable.Return(start);
    }

    /// <summary>
    /// Re-plays a PvP record on the battle core (a dry play): the record's "my_team" against its
    /// "opponent_team", seeded by its first seed, within its round limit. The end data is the
    /// outcome as base64 JSON (win, rounds, damage dealt and taken), as the request came.
    /// </summary>
    public static IObservable<PVPBattleEnd> GenPVPResult(PVPStart matchInfo)
    {
        return Observable.Defer(() =>
        {
            PVPMatchResult r = CoreGameSystem.DryPlayPVP(new PlayerBattleTeam(matchInfo.data["my_team"]), new PlayerBattleTeam(matchInfo.data["opponent_team"]),
                matchInfo.seed.Count > 0 ? matchInfo.seed[0].ToString() : string.Empty, matchInfo.roundLimit);
            JSONNode end = new JSONClass();
            end["isWin"] = new JSONData(r.isWin);
            end["round"] = new JSONData(r.RoundPass);
            end["damage"] = new JSONData(r.PlayerDamageDeal);
            end["taken"] = new JSONData(r.EnemyDamageDeal);
            return Observable.Return(new PVPBattleEnd(r.isWin, Convert.ToBase64String(Encoding.UTF8.GetBytes(end.ToString()))));
        });
    }

    /// <summary>As GenPVPResult, for team battle teamIndex (0-2) of a death match: that team of each player, its seed and the round limit.</summary>
    public static IObservable<PVPMatchResult> GenResult(DeathMatchGameInfo info, int teamIndex)
    {
        return Observable.Defer(() => Observable.Return(CoreGameSystem.DryPlayPVP(info.user.teams[teamIndex], info.opponent.teams[teamIndex],
            teamIndex < info.seed.Count ? info.seed[teamIndex].ToString() : string.Empty, info.roundLimit)));
    }
}
