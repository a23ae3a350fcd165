using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Guild, friends, chat and co-op, driven from the start as the Player does.</summary>
    [Collection("engine")]
    public class SocialTests : EngineTest
    {
        static string Touch(string line)
        {
            return StandInTests.Touch(line);
        }

        static bool Has(string path, string text)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.GetComponentsInChildren<UILabel>().Any(l => l.text.Contains(text));
        }

        /// <summary>A request to route was printed with each of the form fields given.</summary>
        static bool Requested(GameServerProcess server, string route, params string[] fields)
        {
            lock (server.Requests) return server.Requests.Exists(r => r.StartsWith(route + " ") && fields.All(f => r.Contains(f)));
        }

        [Fact]
        public void AGuildIsCreatedAndItsAltarBuildingsRaidAndChatRun()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                const string guild = "UI Root/Pages/GuildPage";
                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                Assert.True(EngineLoop.RunUntil(() => Has(guild + "/joinGuildPage/_guildListGrid", "Star Forge"), 10));
                Touch("type \"" + guild + "/createNameInput\" Moon Garden");
                Touch("call \"" + guild + "\" CreateGuild");
                EngineLoop.RunFor(0.5f);
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => Has(guild + "/memberGrid", "Mira"), 10));
                Assert.Equal(GuildMemberData.GuildPos.Leader, MainGameController.RunningGame.playerInfo.DataGuildMember.Position);

                Touch("call \"" + guild + "\" OnClick_Altar");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildAltar/m_ProgressPage", "40/300"), 10));
                Touch("call \"UI Root/Pages/GuildAltar/m_DonateDetailList0\" OnBtnPurchaseClicked");
                EngineLoop.RunFor(0.5f);
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildAltar/m_ProgressPage", "50/300"), 10));
                Assert.True(Requested(server, "POST guild/oblation", "oblation_id=1"));

                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                EngineLoop.RunFor(1f);
                Touch("call \"" + guild + "\" OnClick_Building");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBuildingNavPage/_listGrid", "Forge"), 10));
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/_listGrid/_buildingCellPrefab(Clone)\" DelayOnCellClicked");
                EngineLoop.RunFor(1f);
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/_upgradePopupPrefab(Clone)\" btn_confirmClicked");
                EngineLoop.RunFor(1f);
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/levelUpPopupPrefab(Clone)\" ButtonOnClick");
                Assert.True(EngineLoop.RunUntil(() => ServerSettingManager.Instance.dict_GuildBuildingsInfo["2"].Level == 2, 10));

                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                EngineLoop.RunFor(1f);
                Touch("call \"" + guild + "\" OnClick_BossRaid");
                Assert.True(EngineLoop.RunUntil(() => GuildBossStagePage.instance != null && GuildBossStagePage.instance.userMission != null
                    && GuildBossStagePage.instance.floorGrid.transform.childCount == 2, 10));
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_Ranking");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBossStagePage/rankingPage/playerScoreLabel", "900"), 10));
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_MySkill");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBossStagePage", "War Cry"), 10));
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_Lobby");
                Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<GuildBossNavPage>() != null
                    && Object.FindObjectOfType<GuildBossNavPage>().HPPercentageLabel.text == "60,000/100,000", 10));

                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                EngineLoop.RunFor(1f);
                Touch("call \"" + guild + "\" OnClick_ChatRoom");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildChatRoomPage/table", "Raid at eight!"), 10));
                Assert.True(EngineLoop.RunUntil(() => !Object.FindObjectOfType<GuildChatRoomPage>().creatingList, 5));
                Touch("type \"UI Root/Pages/GuildChatRoomPage/messager/inputField\" On my way");
                Touch("call \"UI Root/Pages/GuildChatRoomPage/messager\" onSubmit");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildChatRoomPage/table", "On my way"), 10));
            }
        }
    }
}
