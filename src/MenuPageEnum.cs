/// <summary>
/// The root pages the bottom bar switches between; MainSceneController.currentPage holds the shown one.
/// </summary>
public enum MenuPageEnum
{
    Main,
    Team,
    Summon,
    Shop,
    Guild,
    Friend,
}
