/// <summary>
/// The page to bring back after a scene switch (e.g. back from a battle); Void means none.
/// </summary>
public enum RestorePageId
{
    Void = 0,
    None,
    Story,
    Explore,
    GodLevelUp,
    GuildBoss,
    GuildBuilding,
    DeathMatch,
    DeathMatch_Shop,
    PVP_Tower,
    PVP_Tower_Shop,
    PetDetail_Summoned,
    PetDetail_nonSummoned,
    Pet_QualityUp_RedirectPopup,
}
