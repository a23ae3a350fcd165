/// <summary>
/// The first-play prologue (chapter "900"): its guided battles 990-993 in order, and how many of
/// them the player has cleared so far (counting from the first, up to the first not cleared).
/// </summary>
public class UserGuideManager
{
    public static readonly string[] GuideBattleIds = { "990", "991", "992", "993" };

    private static UserGuideManager _current;

    public static UserGuideManager CurrentGuideManager
    {
        get
        {
            if (_current == null)
                _current = new UserGuideManager();
            return _current;
        }
    }

    public int FinishedBattleCount
    {
        get
        {
            PlayerData info = MainGameController.RunningGame.playerInfo;
            if (info == null || info.MetaNode == null)
                return 0;
            int count = 0;
            foreach (string id in GuideBattleIds)
            {
                if (!info.IsCompleteBattle(id))
                    break;
                count++;
            }
            return count;
        }
    }

    /// <summary>The next prologue battle to play, or null when all are cleared.</summary>
    public string NextBattleId
    {
        get
        {
            int n = FinishedBattleCount;
            return n < GuideBattleIds.Length ? GuideBattleIds[n] : null;
        }
    }
}
