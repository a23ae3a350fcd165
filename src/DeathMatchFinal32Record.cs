/*
 * Builds a recorded death match from a server JSON node. The constructor reads the replay id, both
 * players, the win flag and the battle time, then passes the same node to ImportDetail. A
 * replay-detail reply can later be passed to ImportDetail again to refresh both players and
 * rebuild the per-battle results.
 */
using System.Collections.Generic;
using GameEngine_Battle;
using SimpleJSON;

/// <summary>
/// A recorded death match (a finals match or one of the player's own): both players and the
/// result of each team battle.
/// </summary>
public class DeathMatchFinal32Record
{
    public string replayId = string.Empty;
    public DeathMatchPlayer player;
    public DeathMatchPlayer opponent;
    public bool isWin;
    public long battleTime;
    public List<DeathMatchBattle> battles = new List<DeathMatchBattle>();

    public DeathMatchFinal32Record(JSONNode node)
    {
        replayId = node["replay_id"].Value;
        player = new DeathMatchPlayer(node["user"]);
        opponent = new DeathMatchPlayer(node["opponent"]);
        isWin = node["is_win"].AsBool;
        battleTime = node["battle_time"].AsLong;
        ImportDetail(node);
    }

    public void ImportDetail(JSONNode node)
    {
        if (node["user"] != null) player.Import(node["user"]);
        if (node["opponent"] != null) opponent.Import(node["opponent"]);
        if (node["result"] == null) return;
        battles = new List<DeathMatchBattle>();
        int i = 0;
        foreach (JSONNode r in node["result"].Childs)
        {
            // Result i is paired with the player's team i, and any result beyond the player's team
            // count gets a null team.
            battles.Add(new DeathMatchBattle(i, r, i < player.teams.Count ? player.teams[i] : null));
            i++;
        }
    }
}
