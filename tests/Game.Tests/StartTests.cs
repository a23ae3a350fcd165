using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's start, from the engine's hook to the main scene, against the server stand-in.</summary>
    [Collection("engine")]
    public class StartTests : EngineTest
    {
        static bool Started()
        {
            return MainPageController.instance != null && MainPageController.instance.alreadyAppear && NavBar.Instance != null;
        }

        static void Start(GameServerProcess server)
        {
            EngineLoop.Boot(typeof(MainGameController).Assembly);
            Assert.True(EngineLoop.RunUntil(Started, 60), "the main page never appeared");
            EngineLoop.RunFor(0.5f);
        }

        [Fact]
        public void StartReachesTheMainSceneWithThePlayersData()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                NavTopBar top = NavBar.Instance.navTopBar;
                Assert.Equal("Tester", top.playerName.text);
                Assert.Equal("Lv.12", top.rank.text);
                Assert.Equal(15800.ToString("N0"), top.coins.text);
                Assert.Equal(320.ToString("N0"), top.gems.text);
                Assert.Equal("25[-]/40", top.ap.text);
                Assert.Equal("VIP1", top.vip.text);
                Assert.NotNull(GameObject.Find("UI Root/NavBar/navBottomBar/iconShop"));
                // The login was saved, without its token, for the next start.
                Assert.Contains("s10000000042", File.ReadAllText(Config.PersistentUserDataPath));
                Assert.DoesNotContain("token-", File.ReadAllText(Config.PersistentUserDataPath));
                // The server's settings replaced the defaults they name, and only those.
                Assert.Equal(300, ServerSettingManager.Instance.APRegenTime);
                Assert.Equal(900, ServerSettingManager.Instance.BPRegenTime);
            }
        }

        [Fact]
        public void AnErrorAnswerReachesTheCallerAndTheGamesAlert()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                bool failed = false, succeeded = false;
                APIRequest.APICall("guild/no_such_route", NetworkHandler.HTTP_METHOD_GET, null, node => succeeded = true, () => failed = true);
                Assert.True(EngineLoop.RunUntil(() => failed || succeeded, 15));
                Assert.True(failed);
                EngineLoop.RunFor(0.3f);
                Assert.Contains(Utility.lastAlert.GetComponentsInChildren<UILabel>(true), l => l.text.Contains("no data for guild/no_such_route"));
            }
        }

        [Fact]
        public void ANetworkFailureAndATimeoutAreErrorsToo()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                APIError error = null;
                APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest("slow", NetworkHandler.HTTP_METHOD_GET), n => { }, (www, e) => error = e, null, 0.001f);
                Assert.True(EngineLoop.RunUntil(() => error != null, 10));
                Assert.Equal(APIErrorCode.TIMEOUT, error.code);
                server.Dispose();
                error = null;
                APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest(APIPath.SystemProperty, NetworkHandler.HTTP_METHOD_GET), n => { }, (www, e) => error = e, null, 10f);
                Assert.True(EngineLoop.RunUntil(() => error != null, 15));
                Assert.Equal(APIErrorCode.NETWORK, error.code);
            }
        }

        [Fact]
        public void NavBarButtonsOpenPagesAndBackReturnsToTheMainPage()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                PagesManager pages = MainGameController.RunningGame.pageManager;
                GameObject.Find("UI Root/NavBar/navBottomBar/iconShop").SendMessage("OnClick");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is ShopController, 10));
                GameObject.Find("UI Root/NavBar/navBottomBar/iconMain").SendMessage("OnClick");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is MainPageController, 10));
                NavBar.Instance.chatButtonClicked();
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is ChatGroupPage, 10));
                PagesManager.TapBackButton();
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is MainPageController, 10));
            }
        }
    }
}
