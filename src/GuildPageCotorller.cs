using SimpleJSON;

/// <summary>
/// The guild main page: holds the player's guild and the altar/building data that its sub pages
/// share.
/// </summary>
public class GuildPageCotorller : PageControllerBase
{
    public static GuildPageCotorller instance;

    public GuildData guildData;
    public JSONNode donateNode;

    public override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public override void pageSignature()
    {
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
