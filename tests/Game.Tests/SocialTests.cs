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

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>An active label under path shows text (found without Find, which makes a placeholder's missing children).</summary>
        static bool Has(string path, string text)
        {
            return Object.FindObjectsOfType<UILabel>().Any(l => l.text.Contains(text) && PathOf(l.transform).StartsWith(path));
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
    

        [Fact]
        public void FriendsAreListedGivenAPRemovedAcceptedFoundAndAdded()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                const string page = "UI Root/Pages/FriendPage", list = page + "/_fdListPanelObj";
                Touch("tap UI Root/NavBar/navBottomBar/iconFriend");
                Assert.True(EngineLoop.RunUntil(() => Has(list + "/_listGrid/Element0/nameLabel", "Mira") && Has(list + "/_listGrid/Element1/levelLabel", "Lv.9"), 10));
                Touch("call \"" + list + "/_listGrid/Element0\" OnGiveAPClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/send_ap", "fd_user_id=s10000000077"), 10));
                Touch("tap \"" + list + "/giveAPAllBtn\"");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/send_ap_to_all_friends"), 10));
                // Without 50 gems no slots are bought; with them the limit is the server's.
                MainGameController.RunningGame.playerInfo.GemsAmount = 49;
                Touch("call \"" + list + "\" OnConfirmFrdLimitPurchase");
                MainGameController.RunningGame.playerInfo.GemsAmount = 320;
                Touch("call \"" + list + "\" OnConfirmFrdLimitPurchase");
                Assert.True(EngineLoop.RunUntil(() => Has(list + "/_fdLimitLabel", "/65"), 10));
                lock (server.Requests) Assert.Single(server.Requests, r => r.StartsWith("POST user/add_fd_limit"));

                Touch("call \"" + list + "/_listGrid/Element1\" OnClick");
                EngineLoop.RunFor(0.5f);
                Touch("call \"" + page + "/FDDetailPanel(Clone)/actions1\" OnButtonClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST me/remove-fd", "user_id=s10000000079"), 10));

                Touch("call \"" + page + "\" OnFdRequestBtnClicked");
                Assert.True(EngineLoop.RunUntil(() => Has(page + "/_fdRequestPanelObj/_listGrid/Element0/nameLabel", "Kato"), 10));
                Touch("call \"" + page + "/_fdRequestPanelObj/_listGrid/Element0\" OnClick");
                EngineLoop.RunFor(0.5f);
                Touch("call \"" + page + "/FDDetailPanel(Clone)/actions0\" OnButtonClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/accept-fd-request", "user_id=s10000000078"), 10));

                Touch("call \"" + page + "\" OnSearchFdBtnClicked");
                Touch("type \"" + page + "/_searchFdPanelObj/keywordInput\" Sora");
                Touch("call \"" + page + "/_searchFdPanelObj\" SearchFriend");
                Assert.True(EngineLoop.RunUntil(() => Has(page + "/_searchFdPanelObj/grid", "Sora"), 10));
                Touch("call \"" + page + "/_searchFdPanelObj/grid/cellPrefab(Clone)\" OnClick");
                EngineLoop.RunFor(0.5f);
                Touch("call \"" + page + "/FDDetailPanel(Clone)/actions0\" OnButtonClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/send-fd-request", "user_id=s10000000081"), 10));
            }
        }
    }
}
