using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's start, from the engine's hook to the main scene, against the server stand-in.</summary>
    [Collection("engine")]
    public class StartTests : EngineTest
    {
        /// <summary>
        /// All three must hold: the main page exists, has finished appearing, and the nav bar
        /// exists. Without them, tests that read nav bar texts or click its buttons could run
        /// against a half-built scene.
        /// </summary>
        static bool Started()
        {
            return MainPageController.instance != null && MainPageController.instance.alreadyAppear && NavBar.Instance != null;
        }

        /// <summary>
        /// Boots the game's assembly and drives the engine loop until `Started` holds, within a
        /// limit of 60. It then runs 0.5 longer so that work begun as the page appears gets time to
        /// proceed before the caller's assertions.
        /// </summary>
        internal static void Start(GameServerProcess server)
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
                // The expected amounts are formatted with "N0", as the bar's text evidently is, so
                // the check holds under any current culture; under an en-US culture 15800 becomes
                // "15,800".
                Assert.Equal(15800.ToString("N0"), top.coins.text);
                Assert.Equal(320.ToString("N0"), top.gems.text);
                // The AP text holds NGUI colour markup: "[-]" closes a colour span between the
                // current value 25 and the maximum 40.
                Assert.Equal("25[-]/40", top.ap.text);
                Assert.Equal("VIP1", top.vip.text);
                // Later tests click this same path to open the shop, so its presence is checked
                // here.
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
        public void ANewPlayersStartLeadsThroughTheGuidesMapIntoTheGuidedBattleWithItsTeam()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The login reply file is edited before the boot, so the start reads a player
                // whose guide is not finished.
                string user = Path.Combine(server.DataDir, "auth", "login", "user.json");
                // The replace needs the exact text, including the space after the colon. If that
                // text is missing, the file stays unchanged and the wait below times out.
                File.WriteAllText(user, File.ReadAllText(user).Replace("\"user_guide_finished\": true", "\"user_guide_finished\": false"));
                EngineLoop.Boot(typeof(MainGameController).Assembly);
                Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<ChapterMap_UserGuide>() != null, 60));
                CoreGameSystem core = null;
                // The assignment inside the lambda keeps the last object found, so `core` can be
                // read after the wait. The battle counts as ready only once its mode is the guide
                // battle and the player's team is loaded.
                Assert.True(EngineLoop.RunUntil(() => (core = Object.FindObjectOfType<CoreGameSystem>()) != null && core.Mode is BattleMode_Guide990 && core._playerPets.Count > 0, 30));
                // The battle's own route carries its query: the team is the one of battle 990's file.
                Assert.Equal("1051", core._playerPets[0].PetData.pet_id);
                // On this path the main scene controller is never created.
                Assert.Null(MainSceneController.Instance);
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
                // Passing `true` includes inactive labels, so the message naming the route is
                // found anywhere in the alert.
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
                // A server that takes the connection and never answers.
                System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                silent.Start();
                // `EngineLoop.Hosts` maps the game's API host name to a URL, which sends this
                // request to the silent listener.
                EngineLoop.Hosts["game-api.example"] = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port;
                // The last argument, 0.5, is the request's time limit. The listener never answers,
                // so the limit runs out and the error must be TIMEOUT.
                APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest("slow", NetworkHandler.HTTP_METHOD_GET), n => { }, (www, e) => error = e, null, 0.5f);
                Assert.True(EngineLoop.RunUntil(() => error != null, 10));
                Assert.Equal(APIErrorCode.TIMEOUT, error.code);
                silent.Stop();
                EngineLoop.Hosts["game-api.example"] = "http://127.0.0.1:" + server.Port;
                server.Dispose();
                // Cleared so the wait below sees only the second request's error.
                error = null;
                // A limit of 10 leaves room for the connection failure to arrive first, so it is
                // not reported as a timeout.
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
                // `SendMessage("OnClick")` invokes the button's click handler as a tap would.
                GameObject.Find("UI Root/NavBar/navBottomBar/iconShop").SendMessage("OnClick");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is ShopController, 10));
                GameObject.Find("UI Root/NavBar/navBottomBar/iconMain").SendMessage("OnClick");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is MainPageController, 10));
                NavBar.Instance.chatButtonClicked();
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is ChatGroupPage, 10));
                // Back from the chat page, opened from the main page, returns to the main page.
                PagesManager.TapBackButton();
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is MainPageController, 10));
            }
        }

        [Fact]
        public void TheMenuMusicPlaysAfterTheLoadingScreenAndPausesAndResumes()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                SoundManger sound = SoundManger.Instance;
                // The music starts only after the loading screen, so this waits for it instead of
                // checking at once.
                Assert.True(EngineLoop.RunUntil(() => sound.playingBgm == SoundManger.MainSceneBackgroundMusicName, 10));
                Assert.True(sound._bgmAudioSource.isPlaying);
                // The player volume equals the BGM value stored in the current settings.
                Assert.Equal(Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat, sound._bgmAudioSource.volume);
                SoundManger.PauseBackgroundMusic();
                Assert.True(sound.isBGMPause);
                Assert.False(sound._bgmAudioSource.isPlaying);
                SoundManger.ResumeBackgroundMusic();
                Assert.True(sound._bgmAudioSource.isPlaying);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                Config.CurrentSetting[ConfigKey.kLocalSettingBGM] = new SimpleJSON.JSONData(0.25f);
                Config.saveCurrentSetting();
                // The file is read straight from disk, so the saved value is checked apart from
                // the copy held in memory.
                Assert.Equal(0.25f, SimpleJSON.JSONNode.LoadFromFile(Config.PersistentConfigPath)[ConfigKey.kLocalSettingBGM].AsFloat);
            }
        }

        [Fact]
        public void DailyResetFollowsTheServersClockAndTimezone()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                // The server's clock is this machine's; the login just made was the last, so the
                // next reset is the coming 05:00 at the server's +8 and none is due.
                Assert.True(System.Math.Abs((GameTime.Instance.ServerTimeUTC - System.DateTime.UtcNow).TotalSeconds) < 120);
                System.DateTime next = GameTime.Instance.DailyResetTimeOf(MainGameController.RunningGame.playerInfo.LastLoginTime);
                // 05:00 at the server's +8 is 21:00 UTC (05 − 8 = −3, i.e. 21:00 of the previous
                // day), so the returned time is in UTC.
                Assert.Equal(21, next.Hour);
                Assert.InRange((next - GameTime.Instance.ServerTimeUTC).TotalHours, 0, 24);
                Assert.False(GameTime.Instance.needDailyReset());
            }
        }

        [Fact]
        public void ASavedLoginIsUsedWithoutRegisteringAgain()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                EngineLoop.Reset();
                Start(server);
                lock (server.Requests)
                {
                    // Over both starts, register runs exactly once, and both logins carry the
                    // saved user id.
                    Assert.Single(server.Requests, r => r.StartsWith("POST auth/register/user"));
                    Assert.Equal(2, server.Requests.FindAll(r => r.StartsWith("POST auth/login/user") && r.Contains("user_id=s10000000042")).Count);
                }
            }
        }

        [Fact]
        public void DataOutOfSyncHandsTheServersDataToTheModifiedCallback()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                Start(server);
                server.Write("glyph/level_up.json", "{\"error\":{\"code\":" + APIErrorCode._DATA_OUT_OF_SYNC + ",\"message\":\"changed\",\"data\":{\"glyph_set_lv\":3}}}");
                SimpleJSON.JSONNode modified = null;
                bool failed = false, succeeded = false;
                APIRequest request = new APIRequest("glyph/level_up", NetworkHandler.HTTP_METHOD_POST);
                // With this flag set, the expected outcome is that neither the success nor the
                // failure callback fires and only the modified callback receives the data.
                request.dontShowDataOutOfSync = true;
                APIRequester.Instance.SendAPIRequestWithResponse(request, n => succeeded = true, (www, e) => failed = true, n => modified = n);
                Assert.True(EngineLoop.RunUntil(() => modified != null || failed || succeeded, 10));
                Assert.False(failed || succeeded);
                // The modified callback receives the error's `data` node itself, here with
                // `glyph_set_lv` 3.
                Assert.Equal(3, modified["glyph_set_lv"].AsInt);
            }
        }
    }
}
