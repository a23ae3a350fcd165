/// <summary>The scenes that MainGameMono switches between.</summary>
public enum GameSceneLevel
{
    Game_Login,
    Intro,
    MainGame_UserGuideScene,
    MainGameScene,
    Game_LinkMatch,
    Game_LinkMatch_UserGuide_v2,
    Game_PVP,
    Game_GuildRaid
}
