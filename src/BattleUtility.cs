using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UniRx;

/// <summary>
/// Battle verification for the chat server: decode a PvP battle request and re-simulate death
/// match or PvP battles of other players.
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
    /// Re-simulating a battle needs the battle engine running a dry-play battle scene; without
    /// one the observable fails, and no result is reported.
    /// </summary>
    public static IObservable<PVPBattleEnd> GenPVPResult(PVPStart matchInfo)
    {
        return Observable.Throw<PVPBattleEnd>(new NotSupportedException("battle re-simulation needs a battle scene"));
    }

    /// <summary>As GenPVPResult, for team battle teamIndex (0-2) of a death match.</summary>
    public static IObservable<PVPMatchResult> GenResult(DeathMatchGameInfo info, int teamIndex)
    {
        return Observable.Throw<PVPMatchResult>(new NotSupportedException("battle re-simulation needs a battle scene"));
    }
}
