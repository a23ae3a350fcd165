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
}
