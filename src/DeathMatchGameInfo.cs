using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;
using SimpleJSON;

/// <summary>
/// A started death match: both players' three teams, one battle seed per team battle and the
/// round limit, as the chat server sends them. PrepareNextBattle sets up the next of the (up to)
/// three team battles; the match ends when a side has won two.
/// </summary>
public class DeathMatchGameInfo
{
    public JSONNode source;
    public DeathMatchPlayer user;
    public DeathMatchPlayer opponent;
    public List<int> seed = new List<int>();
    public int roundLimit;
    public int currentBattle;
    public int winScore;
    public int winCurrency;
    public int loseCurrency;
    public PlayerData playerProfile;
    public List<DeathMatchBattle> results = new List<DeathMatchBattle>();

    public DeathMatchGameInfo(JSONNode node)
    {
        source = node;
        user = new DeathMatchPlayer(node["user"]);
        opponent = new DeathMatchPlayer(node["opponent"]);
        JSONNode seeds = node["battleSeed"] ?? node["seed"];
        if (seeds != null)
        {
            foreach (JSONNode s in seeds.Childs)
            {
                seed.Add(s.AsInt);
            }
        }
        roundLimit = node["roundLimit"] != null ? node["roundLimit"].AsInt : 0;
    }

    /// <summary>Another team battle is due: both have a team left and neither side has won two yet.</summary>
    public bool HasNextBattle
    {
        get { return currentBattle < user.teams.Count && currentBattle < opponent.teams.Count && Wins < 2 && results.Count - Wins < 2; }
    }

    public int Wins
    {
        get { return results.Count(r => r.stauts == BattleResultStatus.Win); }
    }

    /// <summary>The match is won with two team battles won.</summary>
    public bool IsWin
    {
        get { return Wins >= 2; }
    }

    /// <summary>
    /// Fills the battle with the next team pair: the player's team, the opponent's team as its one
    /// wave, the battle's seed and round limit; then moves on to the next battle.
    /// </summary>
    public void PrepareNextBattle(ref BattleObject battle)
    {
        if (battle == null) battle = new BattleObject();
        int i = currentBattle;
        BattleMeta meta = battle.Meta;
        battle.IsPVPBattle = true;
        meta.MyPVPTeam = i < user.teams.Count ? user.teams[i] : null;
        if (i < opponent.teams.Count)
            meta.Waves = new List<BattleWave> { new BattleWave { Enemies = opponent.teams[i].PetList, GodPets = opponent.teams[i].GodList } };
        meta.pvpSeed = i < seed.Count ? seed[i].ToString() : string.Empty;
        meta.roundLimit = roundLimit;
        meta.userId = user.uid;
        battle.DeathMatch = this;
        currentBattle++;
    }

    /// <summary>Records a team battle's outcome for the result page.</summary>
    public void AddResult(bool win)
    {
        int i = results.Count;
        results.Add(new DeathMatchBattle
        {
            index = i,
            stauts = win ? BattleResultStatus.Win : BattleResultStatus.Lose,
            teamData = i < user.teams.Count ? user.teams[i] : null
        });
    }
}
