using SimpleJSON;

namespace GameEngine_Battle
{
    /// <summary>
    /// One team battle of a death match: its number (0-2), the result and the team that fought.
    /// </summary>
    public class DeathMatchBattle
    {
        public int index;
        public BattleResultStatus stauts = BattleResultStatus.Pending;
        public PlayerBattleTeam teamData;

        public DeathMatchBattle()
        {
        }

        public DeathMatchBattle(int index, JSONNode result, PlayerBattleTeam team)
        {
            this.index = index;
            int r = result == null ? 2 : result.AsInt;
            stauts = r == 1 ? BattleResultStatus.Win : (r == 0 ? BattleResultStatus.Lose : BattleResultStatus.Pending);
            teamData = team;
        }
    }
}
