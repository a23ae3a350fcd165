/// <summary>
/// A game system still locked for the player (MainGameController.dict_blockSysGuide keys them by
/// type), with the tip that tells how to unlock it.
/// </summary>
public class GameSystemBlocker
{
    public enum BlockedSystemType
    {
        Friend,
        Guild,
        Summon,
        Shop,
        ClockTower,
        RewardSystem,
        TeamGodEdit,
        TeamPetEdit,
    }

    public BlockedSystemType Type;
    public string Tips;

    public GameSystemBlocker(BlockedSystemType type, string tips)
    {
        Type = type;
        Tips = tips;
    }

    /// <summary>
    /// The systems still locked for player, from the tutorial's progress: pet team editing opens
    /// at the TeamUp step, god team editing at GodPetAddTeam, the clock tower once its portal
    /// battle is cleared; friends, guild, shop and rewards stay shut while a guided tutorial step
    /// is under way. Each blocker's tip is the text "systemBlock_" + its type.
    /// </summary>
    public static System.Collections.Generic.Dictionary<BlockedSystemType, GameSystemBlocker> checkSystemIsBlock(PlayerData player)
    {
        var blocked = new System.Collections.Generic.Dictionary<BlockedSystemType, GameSystemBlocker>();
        if (player == null || player.NotReady)
        {
            return blocked;
        }
        TutorialManager tutorial = TutorialManager.CurrentTutorial;
        TutorialStepID step = tutorial.CurrentTutorialStep();
        if (step < TutorialStepID.TeamUp)
        {
            Add(blocked, BlockedSystemType.TeamPetEdit);
        }
        if (step < TutorialStepID.GodPetAddTeam)
        {
            Add(blocked, BlockedSystemType.TeamGodEdit);
        }
        if (!tutorial.IsPortalUnlock())
        {
            Add(blocked, BlockedSystemType.ClockTower);
        }
        if (TutorialManager.DoingTutorial)
        {
            Add(blocked, BlockedSystemType.Friend);
            Add(blocked, BlockedSystemType.Guild);
            Add(blocked, BlockedSystemType.Shop);
            Add(blocked, BlockedSystemType.RewardSystem);
        }
        return blocked;
    }

    static void Add(System.Collections.Generic.Dictionary<BlockedSystemType, GameSystemBlocker> into, BlockedSystemType type)
    {
        into[type] = new GameSystemBlocker(type, Localization.Get("systemBlock_" + type));
    }
}
