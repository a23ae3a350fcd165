/// <summary>
/// Identity of a kind of page, set by each page's pageSignature(). PagesManager compares
/// signatures by reference, e.g. to pick the menu music.
/// </summary>
public class PageSignature
{
    /// <summary>
    /// Readable label of the signature, fixed at construction; ToString returns it, while identity
    /// checks use the object reference, so two signatures are told apart by instance and not by
    /// this text.
    /// </summary>
    public readonly string Name;

    /// <summary>
    /// The constructor is private, so the static fields below are the only signatures that can
    /// exist; that is what makes comparing by reference a safe way to tell page kinds apart, since
    /// no second object for the same kind can be made elsewhere.
    /// </summary>
    private PageSignature(string name)
    {
        // Kept exactly as given; nothing trims or checks it, so the text shown by ToString is the
        // literal passed in each field initializer.
        Name = name;
    }

    /// <summary>
    /// Returns Name, so logging or string concatenation of a signature prints its label, for
    /// example "MainPage" for PageSignature.MainPage, rather than the type name.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// One instance per page kind, created once when the type initializes. In every field the name
    /// string equals the field name, so ToString output matches the field used in code. A new page
    /// kind needs a new field here, which its page assigns in pageSignature().
    /// </summary>
    public static readonly PageSignature MainPage = new PageSignature("MainPage");
    public static readonly PageSignature ShopPage = new PageSignature("ShopPage");
    public static readonly PageSignature SwitchRootPage = new PageSignature("SwitchRootPage");
    public static readonly PageSignature BossDetailPage = new PageSignature("BossDetailPage");
    public static readonly PageSignature CarnivalMainPage = new PageSignature("CarnivalMainPage");
    public static readonly PageSignature CarnivalShopPage = new PageSignature("CarnivalShopPage");
    public static readonly PageSignature ChapterMap = new PageSignature("ChapterMap");
    public static readonly PageSignature ChatTamplatePage = new PageSignature("ChatTamplatePage");
    public static readonly PageSignature Companion = new PageSignature("Companion");
    public static readonly PageSignature ConsecutiveEventPage = new PageSignature("ConsecutiveEventPage");
    public static readonly PageSignature DeathMatchMainPage = new PageSignature("DeathMatchMainPage");
    public static readonly PageSignature EpisodeMainPage = new PageSignature("EpisodeMainPage");
    public static readonly PageSignature EventMoraMainPage = new PageSignature("EventMoraMainPage");
    public static readonly PageSignature ExchangePage = new PageSignature("ExchangePage");
    public static readonly PageSignature ExploreMainPage = new PageSignature("ExploreMainPage");
    public static readonly PageSignature ExploreTeamArrangementPage = new PageSignature("ExploreTeamArrangementPage");
    public static readonly PageSignature FriendPage = new PageSignature("FriendPage");
    public static readonly PageSignature FriendSelectionPage = new PageSignature("FriendSelectionPage");
    public static readonly PageSignature GodLevelUpPage = new PageSignature("GodLevelUpPage");
    public static readonly PageSignature GuildAltar = new PageSignature("GuildAltar");
    public static readonly PageSignature GuildBossNavPage = new PageSignature("GuildBossNavPage");
    public static readonly PageSignature GuildChatRoomPage = new PageSignature("GuildChatRoomPage");
    /// <summary>
    /// NormalShopPage and ShopPage are separate objects, so a check against one never matches a
    /// page that set the other, even though both are shops.
    /// </summary>
    public static readonly PageSignature NormalShopPage = new PageSignature("NormalShopPage");
    public static readonly PageSignature MissionMainPage = new PageSignature("MissionMainPage");
    public static readonly PageSignature WelfarePage = new PageSignature("WelfarePage");
    public static readonly PageSignature PVPTower = new PageSignature("PVPTower");
    public static readonly PageSignature PVPTowerMemberEdit = new PageSignature("PVPTowerMemberEdit");
    public static readonly PageSignature PVPTowerShop = new PageSignature("PVPTowerShop");
    public static readonly PageSignature PetMenuControllerPage = new PageSignature("PetMenuControllerPage");
    public static readonly PageSignature StageSelectionLayer = new PageSignature("StageSelectionLayer");
    public static readonly PageSignature SubspaceStoryMapPage = new PageSignature("SubspaceStoryMapPage");
    public static readonly PageSignature SummonMultiResult = new PageSignature("SummonMultiResult");
    public static readonly PageSignature SummonPageController = new PageSignature("SummonPageController");
    public static readonly PageSignature WheelPage = new PageSignature("WheelPage");
    public static readonly PageSignature EventMainPage = new PageSignature("EventMainPage");
    public static readonly PageSignature ClockTowerChapter = new PageSignature("ClockTowerChapter");
    public static readonly PageSignature ClockTowerStagePage = new PageSignature("ClockTowerStagePage");
    public static readonly PageSignature EventAlbumPanel = new PageSignature("EventAlbumPanel");
    public static readonly PageSignature TeamArrangementPage = new PageSignature("TeamArrangementPage");
    public static readonly PageSignature AlbumPage = new PageSignature("AlbumPage");
    public static readonly PageSignature CharacterBackpackPage = new PageSignature("CharacterBackpackPage");
    public static readonly PageSignature GodsPackPage = new PageSignature("GodsPackPage");
    public static readonly PageSignature SpiritRecyclePage = new PageSignature("SpiritRecyclePage");
    public static readonly PageSignature GachaResultPage = new PageSignature("GachaResultPage");
    public static readonly PageSignature PetDetailPage = new PageSignature("PetDetailPage");
    public static readonly PageSignature GodDetailPage = new PageSignature("GodDetailPage");
    /// <summary>
    /// Assigned by PackageListPage.pageSignature(), so PagesManager sees the package list as its
    /// own page kind, apart from ShopPage, even when the list is opened from an event banner.
    /// </summary>
    public static readonly PageSignature PackageListPage = new PageSignature("PackageListPage");
}
