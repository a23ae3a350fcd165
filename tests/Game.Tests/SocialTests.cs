/*
 * Drives the running game through its guild, friend, chat and co-op screens against a local
 * GameServerProcess, the way a player would: text commands go through Touch, and EngineLoop is
 * pumped until labels, logged requests or objects show up. Each test opens a server, often
 * rewrites its data files before StartTests.Start, then steps through pages and checks both what
 * the UI shows and which requests the server logged. Has finds labels by building each one's
 * hierarchy path with PathOf, and Requested scans the server's request log under its lock. The
 * chat and co-op tests add a second socket client from Peer, which emits events as another
 * player's game would. Every test is in the "engine" collection, so xUnit runs them one after
 * another and never in parallel.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Guild, friends, chat and co-op, driven from the start as the Player does.</summary>
    [Collection("engine")]
    public class SocialTests : EngineTest
    {
        /// <summary>
        /// Forwards one command line to StandInTests.Touch; the forms used here are "tap path",
        /// "type path text" and "call path method", with a path quoted when it contains spaces.
        /// Callers ignore the returned string.
        /// </summary>
        static string Touch(string line)
        {
            return StandInTests.Touch(line);
        }

        /// <summary>
        /// Recurses up the parent chain to the root and joins names with slashes, so a label three
        /// levels under "UI Root" yields "UI Root/Pages/GuildPage/label". The recursion depth
        /// equals the depth of the hierarchy.
        /// </summary>
        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>An active label under path shows text (found without Find, which makes a placeholder's missing children).</summary>
        static bool Has(string path, string text)
        {
            // FindObjectsOfType only returns active objects, so a hidden label never counts. The
            // path check is a plain prefix test: a given path matches labels at or below it, and
            // also any sibling whose name starts with the same text.
            return Object.FindObjectsOfType<UILabel>().Any(l => l.text.Contains(text) && PathOf(l.transform).StartsWith(path));
        }

        /// <summary>A request to route was printed with each of the form fields given.</summary>
        static bool Requested(GameServerProcess server, string route, params string[] fields)
        {
            // The log is locked while it is scanned. An entry matches when it begins with the
            // route plus a space (for example "POST guild/oblation ...") and contains every field
            // string, so with no fields any request on that route matches.
            lock (server.Requests) return server.Requests.Exists(r => r.StartsWith(route + " ") && fields.All(f => r.Contains(f)));
        }

        /// <summary>
        /// One long walk through the guild: search and join, then create, altar offering, building
        /// level-up, boss raid pages, and finally chat with its message limit and polling. Each
        /// step relies on the page state that the step before left behind.
        /// </summary>
        [Fact]
        public void AGuildIsCreatedAndItsAltarBuildingsRaidAndChatRun()
        {
            // The using block disposes the server when the test ends, including when an assertion
            // throws.
            using (GameServerProcess server = new GameServerProcess())
            {
                // The forge needs 5 guild tickets at level 1; the player holds 7.
                CompanionTests.Edit(server, "system/property.json", "\"total_tickets\": 5, \"description\": \"ATK\"", "\"total_tickets\": 500, \"description\": \"ATK\"");
                // Edit replaces the first text with the second in the server's data file, so this
                // puts an entry of seven of item 7006005 at the head of the login items array.
                CompanionTests.Edit(server, "auth/login/user.json", "\"items\": [", "\"items\": [{\"item_id\": \"7006005\", \"qty\": 7}, ");
                // The canned donate answer puts building 2 at level 1 with 5 tickets. Those
                // tickets cover its need, which is what lets the level-up request below follow the
                // donation on its own.
                server.Write("guild/donate_building_ticket.json", "{\"guild_meta\": {\"meta_value\": {\"2\": {\"building_id\": \"2\", \"lv\": 1, \"exp\": 10, \"ticket\": 5}}}}");
                // Every data edit above has to come before Start, so that the login and the first
                // requests already read the changed files.
                StartTests.Start(server);
                const string guild = "UI Root/Pages/GuildPage";
                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                // The last argument to RunUntil is the time limit, and the assertion fails when
                // the condition is still false at that limit.
                Assert.True(EngineLoop.RunUntil(() => Has(guild + "/joinGuildPage/_guildListGrid", "Star Forge"), 10));
                Touch("type \"" + guild + "/joinGuildPage/_keywordInput\" Moon");
                Touch("call \"" + guild + "/joinGuildPage\" SearchGuildList");
                // The keyword typed above is checked only through the request it produces, where
                // it is sent as guild_name.
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "GET guild/find_guild", "guild_name=Moon"), 10));
                // The half second lets the result cells get built before the first cloned cell's
                // join handler is called.
                EngineLoop.RunFor(0.5f);
                Touch("call \"" + guild + "/joinGuildPage/_guildListGrid/_guildCellPerfab(Clone)\" OnJoinGuildBtnClicked");
                // "guild_id=g" matches any guild id that starts with g.
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST guild/guild_request", "guild_id=g"), 10));
                Touch("type \"" + guild + "/createNameInput\" Moon Garden");
                // Creating a guild raises a confirmation alert; it is confirmed half a second
                // later, after the alert has appeared.
                Touch("call \"" + guild + "\" CreateGuild");
                EngineLoop.RunFor(0.5f);
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => Has(guild + "/memberGrid", "Mira"), 10));
                // Besides the member row, the player's own guild data must now hold the Leader
                // position.
                Assert.Equal(GuildMemberData.GuildPos.Leader, MainGameController.RunningGame.playerInfo.DataGuildMember.Position);

                Touch("call \"" + guild + "\" OnClick_Altar");
                // The altar starts at 40 of 300; one offering through the first donate entry
                // should move it to 50 of 300, an increase of 10.
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildAltar/m_ProgressPage", "40/300"), 10));
                Touch("call \"UI Root/Pages/GuildAltar/m_DonateDetailList0\" OnBtnPurchaseClicked");
                EngineLoop.RunFor(0.5f);
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildAltar/m_ProgressPage", "50/300"), 10));
                // The offering is also checked on the wire, where the first entry goes out as
                // oblation_id=1.
                Assert.True(Requested(server, "POST guild/oblation", "oblation_id=1"));

                // Tapping the nav icon and waiting a second returns to the guild page before the
                // next handler is called on it.
                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                EngineLoop.RunFor(1f);
                Touch("call \"" + guild + "\" OnClick_Building");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBuildingNavPage/_listGrid", "Forge"), 10));
                // Each of these calls waits a second so that the popup it opens exists before the
                // next call looks it up by path.
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/_listGrid/_buildingCellPrefab(Clone)\" DelayOnCellClicked");
                EngineLoop.RunFor(1f);
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/_upgradePopupPrefab(Clone)\" btn_confirmClicked");
                EngineLoop.RunFor(1f);
                // A picked ticket is donated, then the level-up is asked for.
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/levelUpPopupPrefab(Clone)/popupBoard/materialPrefab(Clone)\" AddItem");
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/levelUpPopupPrefab(Clone)\" ButtonOnClick");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST guild/donate_building_ticket", "amount=1"), 10));
                // The donation covers the need: the level-up is asked for without a second tap.
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST guild/level_up_building", "building_id=2"), 10));
                EngineLoop.RunFor(0.5f);
                Touch("call \"UI Root/Pages/GuildBuildingNavPage/levelUpPopupPrefab(Clone)\" ButtonOnClick");
                // Success is read from ServerSettingManager's building table under key "2", the
                // same building_id that the request sent.
                Assert.True(EngineLoop.RunUntil(() => ServerSettingManager.Instance.dict_GuildBuildingsInfo["2"].Level == 2, 10));

                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                EngineLoop.RunFor(1f);
                Touch("call \"" + guild + "\" OnClick_BossRaid");
                // The boss stage counts as loaded once its singleton exists, its mission data is
                // set, and its floor grid has two children.
                Assert.True(EngineLoop.RunUntil(() => GuildBossStagePage.instance != null && GuildBossStagePage.instance.userMission != null
                    && GuildBossStagePage.instance.floorGrid.transform.childCount == 2, 10));
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_Ranking");
                // The player's own score of 900 shows on the ranking page.
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBossStagePage/rankingPage/playerScoreLabel", "900"), 10));
                // The last raid's guild rows show, though their floor group is hidden.
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_LastRanking");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBossStagePage/lastRankingPage/grid", "Moon Garden"), 10));
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_MySkill");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBossStagePage", "War Cry"), 10));
                Touch("call \"UI Root/Pages/GuildBossStagePage\" OnClick_Lobby");
                // The lobby formats the boss's remaining and total HP with thousands separators.
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildBossNavPage/HPPercentageLabel", "60,000/100,000"), 10));
                // In the raid's hours (8 to 24 at the server) its battle starts with the team.
                GameTime.Instance.SetServerTime(1797552000);
                Touch("call \"UI Root/Pages/GuildBossNavPage\" OnStartBattle");
                // Starting the raid's battle opens the team arrangement page rather than a battle,
                // and that page is checked through EventTests.Current.
                Assert.True(EngineLoop.RunUntil(() => EventTests.Current is TeamArrangementPage, 10));

                Touch("tap UI Root/NavBar/navBottomBar/iconGuild");
                EngineLoop.RunFor(1f);
                Touch("call \"" + guild + "\" OnClick_ChatRoom");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildChatRoomPage/table", "Raid at eight!"), 10));
                // Waiting for creatingList to clear makes the limit check below run against a
                // finished list.
                Assert.True(EngineLoop.RunUntil(() => !Object.FindObjectOfType<GuildChatRoomPage>().creatingList, 5));
                // The chat's messager holds no battle core of its own.
                Assert.Empty(Object.FindObjectsOfType<Coop_LinkMatch>());
                // Past the room's limit its oldest messages go.
                int max = Config.chatRoomMaxMessage;
                // With room for a single message, the new one has to push out the message already
                // shown.
                Config.chatRoomMaxMessage = 1;
                Touch("type \"UI Root/Pages/GuildChatRoomPage/messager/inputField\" On my way");
                Touch("call \"UI Root/Pages/GuildChatRoomPage/messager\" onSubmit");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildChatRoomPage/table", "On my way"), 10));
                // The trim has already happened when the new message appeared, so restoring the
                // limit before the check does not bring the old message back.
                Config.chatRoomMaxMessage = max;
                Assert.False(Has("UI Root/Pages/GuildChatRoomPage/table", "Raid at eight!"));
                // The room asks for new messages every fifteen seconds (here a tenth of that), and goes on after a failed ask.
                server.Write("guild/get_guild_message.json", "{\"error\": {\"code\": 500, \"message\": \"busy\"}}");
                // Clearing the log under its lock means the wait below can only be satisfied by a
                // poll made after this point.
                lock (server.Requests) server.Requests.Clear();
                Time.timeScale = 10f;
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "GET guild/get_guild_message"), 10));
                // The poll after the failed one returns a new message, which has to appear in the
                // table.
                server.Write("guild/get_guild_message.json", "{\"message\": [{\"log_id\": 4, \"action_id\": 9, \"user_id_sender\": \"s10000000077\", \"sender_name\": \"Mira\", \"message\": \"Back soon\", \"log_date\": 1797551600}]}");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/GuildChatRoomPage/table", "Back soon"), 10));
            }
        }
    

        /// <summary>
        /// Runs the friend page's actions in order: give AP to one friend and to all, collect, buy
        /// slots, remove a friend, accept a request, and find and add a player.
        /// </summary>
        [Fact]
        public void FriendsAreListedGivenAPRemovedAcceptedFoundAndAdded()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                const string page = "UI Root/Pages/FriendPage", list = page + "/_fdListPanelObj";
                Touch("tap UI Root/NavBar/navBottomBar/iconFriend");
                // Both rows are checked, so the list has loaded at least two friends before any
                // handler runs.
                Assert.True(EngineLoop.RunUntil(() => Has(list + "/_listGrid/Element0/nameLabel", "Mira") && Has(list + "/_listGrid/Element1/levelLabel", "Lv.9"), 10));
                Touch("call \"" + list + "/_listGrid/Element0\" OnGiveAPClicked");
                // Giving AP to one friend sends that friend's user id as fd_user_id.
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/send_ap", "fd_user_id=s10000000077"), 10));
                Touch("tap \"" + list + "/giveAPAllBtn\"");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/send_ap_to_all_friends"), 10));
                Touch("call \"" + list + "\" CollectAllAP");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "GET user/collect_all_ap"), 10));
                // Without 50 gems no slots are bought; with them the limit is the server's.
                MainGameController.RunningGame.playerInfo.GemsAmount = 49;
                // The first purchase is tried with 49 gems and the second with 320. Only the
                // second may send a request, and Assert.Single below proves the first sent none.
                Touch("call \"" + list + "\" OnConfirmFrdLimitPurchase");
                MainGameController.RunningGame.playerInfo.GemsAmount = 320;
                Touch("call \"" + list + "\" OnConfirmFrdLimitPurchase");
                // The new limit is whatever the server returns, and the label ends with "/65".
                Assert.True(EngineLoop.RunUntil(() => Has(list + "/_fdLimitLabel", "/65"), 10));
                lock (server.Requests) Assert.Single(server.Requests, r => r.StartsWith("POST user/add_fd_limit"));

                // A successful collect flips the list's login-time order (FdListPanel.ChangeSort): Rin is found by name.
                string rin = null;
                // The friend to remove is looked for in both rows by name. The assignment inside
                // the lambda keeps the matching row's path for use after the wait.
                Assert.True(EngineLoop.RunUntil(() => (rin = new[] { "Element0", "Element1" }.Select(e => list + "/_listGrid/" + e).FirstOrDefault(e => Has(e + "/nameLabel", "Rin"))) != null, 10));
                Touch("call \"" + rin + "\" OnClick");
                EngineLoop.RunFor(0.5f);
                // In this detail panel the second action removes the friend, and the request
                // carries that friend's user id.
                Touch("call \"" + page + "/FDDetailPanel(Clone)/actions1\" OnButtonClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST me/remove-fd", "user_id=s10000000079"), 10));

                Touch("call \"" + page + "\" OnFdRequestBtnClicked");
                Assert.True(EngineLoop.RunUntil(() => Has(page + "/_fdRequestPanelObj/_listGrid/Element0/nameLabel", "Kato"), 10));
                Touch("call \"" + page + "/_fdRequestPanelObj/_listGrid/Element0\" OnClick");
                EngineLoop.RunFor(0.5f);
                // In a detail panel opened from the request list, the first action accepts the
                // request.
                Touch("call \"" + page + "/FDDetailPanel(Clone)/actions0\" OnButtonClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/accept-fd-request", "user_id=s10000000078"), 10));

                Touch("call \"" + page + "\" OnSearchFdBtnClicked");
                Touch("type \"" + page + "/_searchFdPanelObj/keywordInput\" Sora");
                Touch("call \"" + page + "/_searchFdPanelObj\" SearchFriend");
                Assert.True(EngineLoop.RunUntil(() => Has(page + "/_searchFdPanelObj/grid", "Sora"), 10));
                Touch("call \"" + page + "/_searchFdPanelObj/grid/cellPrefab(Clone)\" OnClick");
                EngineLoop.RunFor(0.5f);
                // In a detail panel opened from search results, the first action sends a friend
                // request.
                Touch("call \"" + page + "/FDDetailPanel(Clone)/actions0\" OnButtonClicked");
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST user/send-fd-request", "user_id=s10000000081"), 10));
            }
        }
    

        /// <summary>A second chat client, as another player's game (or the chat server) would send.</summary>
        static SocketIO.SocketIOComponent Peer()
        {
            // Each call makes a new GameObject holding its own socket component, with the url set
            // right after it is added. The method returns only once that socket reports it is
            // connected, and fails the test after 10.
            SocketIO.SocketIOComponent peer = new GameObject("peer").AddComponent<SocketIO.SocketIOComponent>();
            peer.url = "wss://game-api.example";
            Assert.True(EngineLoop.RunUntil(() => peer.IsConnected, 10));
            return peer;
        }

        [Fact]
        public void PrivateAndWorldChatGoOverTheSocketAndPrivateChatIsKeptInFiles()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The chat pages are opened only once the chat socket has registered.
                Assert.True(EngineLoop.RunUntil(() => ChatSocket.Instance.isRegistered, 10));
                NavBar.Instance.chatButtonClicked();
                EngineLoop.RunFor(1f);
                const string room = "UI Root/Pages/PrivateChatRoomPage(Clone)";
                Touch("call \"UI Root/Pages/chatGroupPrefab(Clone)\" OnClick_PrivateChat");
                // A row shows the friend's name and leader pet.
                Assert.True(EngineLoop.RunUntil(() => Has(room + "/friendScrollView/_listGrid/Element0/nameLabel", "Mira"), 10));
                // The row's leader pet icon shows that pet's level, read straight from the
                // ChatFriendCell component.
                Assert.Equal("Lv.20", GameObject.Find(room + "/friendScrollView/_listGrid/Element0").GetComponent<ChatFriendCell>().leaderIcon.lb_level.text);
                Touch("call \"" + room + "/friendScrollView/_listGrid/Element0\" OnClick");
                // The message kept by the server while the player was away came with the register answer.
                Assert.True(EngineLoop.RunUntil(() => Has(room + "/table", "Welcome to the guild!"), 10));
                // Neither a battle core nor a guild chat page stands in the messager of a chat that isn't the guild's.
                Assert.DoesNotContain(Object.FindObjectsOfType<MonoBehaviour>(), b => b is Coop_LinkMatch || b is GuildChatRoomPage);
                // A banned word replaces the whole message.
                System.IO.Directory.CreateDirectory(Config.PersistentAssetsDirectory);
                System.IO.File.WriteAllText(Config.PersistentAssetsDirectory + "/ban.txt", "[\"badword\"]");
                Touch("type \"" + room + "/messager/inputField\" you badword");
                Touch("call \"" + room + "/messager\" onSubmit");
                Assert.True(EngineLoop.RunUntil(() => Has(room + "/table", "chat_banword_default"), 10));
                // The socket message sent out holds the replacement key in place of the banned
                // word, so the word never leaves the client.
                lock (server.Requests) Assert.Contains(server.Requests, r => r.Contains("chat_message {") && r.Contains("chat_banword_default") && !r.Contains("badword\""));
                // Mira's game, registered with the server, writes to the player.
                SocketIO.SocketIOComponent peer = Peer();
                // The peer registers under the friend's user id and then sends a chat_message,
                // which has to show in the open private room.
                peer.Emit("register", SimpleJSON.JSON.Parse("{\"userId\": \"s10000000077\", \"name\": \"Mira\"}"));
                peer.Emit("chat_message", SimpleJSON.JSON.Parse("{\"sender\": \"s10000000077\", \"receiver\": \"s10000000042\", \"message\": \"Are you there?\"}"));
                Assert.True(EngineLoop.RunUntil(() => Has(room + "/table", "Are you there?"), 10));
                // The friend's record file, found by user id, holds both the message that came
                // with registration and the live one.
                string kept = System.IO.File.ReadAllText(ChatSocket.ChatChannel.Friend.RecordFilePath("s10000000077"));
                Assert.Contains("Welcome to the guild!", kept);
                Assert.Contains("Are you there?", kept);

                // World chat is for level 20 and up.
                PagesManager.TapBackButton();
                EngineLoop.RunFor(1f);
                Touch("call \"UI Root/Pages/chatGroupPrefab(Clone)\" OnClick_WorldChat");
                const string world = "UI Root/Pages/chatRoomPrefab(Clone)";
                EngineLoop.RunFor(1f);
                Assert.DoesNotContain(Object.FindObjectsOfType<MonoBehaviour>(), b => b is Coop_LinkMatch || b is GuildChatRoomPage);
                Touch("type \"" + world + "/messager/inputField\" hello world");
                // The first send happens while the player is below level 20. The level is raised
                // only afterwards, so only the second message may go out.
                Touch("call \"" + world + "/messager\" onSubmit");
                MainGameController.RunningGame.playerInfo.Level = 20;
                EngineLoop.RunFor(3.5f);
                Touch("type \"" + world + "/messager/inputField\" hello again");
                Touch("call \"" + world + "/messager\" onSubmit");
                Assert.True(EngineLoop.RunUntil(() => Has(world + "/table", "hello again"), 10));
                // A global_chat event from the peer, carrying a name, message and leader pet id,
                // shows in the world table.
                peer.Emit("global_chat", SimpleJSON.JSON.Parse("{\"name\": \"Mira\", \"message\": \"Hi all\", \"leaderPet\": \"1002\"}"));
                Assert.True(EngineLoop.RunUntil(() => Has(world + "/table", "Hi all"), 10));
                lock (server.Requests)
                {
                    // The request log proves the message sent below level 20 never reached the
                    // socket and the one sent after did.
                    Assert.DoesNotContain(server.Requests, r => r.Contains("global_chat {") && r.Contains("hello world"));
                    Assert.Contains(server.Requests, r => r.Contains("global_chat {") && r.Contains("hello again"));
                }
            }
        }
    

        [Fact]
        public void AnEditedChatPhraseIsCutToItsLimitAndKept()
        {
            // This test needs no server: it loads the template cell prefab, binds it to preset
            // template 2 and checks its default text.
            ChatTemplateEditCell cell = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Chat/TemplateCell")).GetComponent<ChatTemplateEditCell>();
            cell.setTemplateID(2);
            Assert.Equal("ChatTemplate_PresetMsg_2", cell.inputField.value);
            // The input is 2 spaces plus 40 letters, 42 characters in all. The stored result is
            // exactly 36 letters, so the leading spaces are dropped and the text is then cut to
            // 36; cutting before trimming would have left only 34 letters.
            cell.inputField.value = "  " + new string('a', 40);
            cell.onInputChanged(cell.inputField);
            // The edit is read back through ChatSystemConfig in PresetMsg mode, which shows the
            // cut text was stored and not just displayed.
            Assert.Equal(new string('a', 36), ChatSystemConfig.loadTemplateString(2, ChatTemplateDisplayController.TemplateMode.PresetMsg));
        }
    

        [Fact]
        public void AnInviteAndTheLobbyJoinRoomsAndTheOwnersStartStartsTheMembersBattle()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                SocketIO.SocketIOComponent peer = Peer();
                // The invite carries a lobby id and a battle, and the battle's name has to show in
                // the notice center.
                peer.Emit("room_invite", SimpleJSON.JSON.Parse("{\"lobbyId\": \"r1\", \"battle\": {\"battle_id\": \"5001\", \"name\": \"Storm Drake\"}}"));
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/NoticeCenter", "Storm Drake"), 10));
                // With the co-op server out of reach the socket cannot register: a tap gives up after ten
                // seconds with the fail alert and the blocker down, and a later tap joins once it is back.
                string domain = APIPath.COOP_SERVER_DOMAIN;
                // The co-op domain is pointed somewhere that cannot be reached, and registration
                // is retried against it until the socket reports that it is not registered.
                APIPath.COOP_SERVER_DOMAIN = "127.0.0.1:9";
                GlobalSocket.Instance.Register();
                Assert.True(EngineLoop.RunUntil(() => !GlobalSocket.Instance.isRegistered, 5));
                Object.FindObjectOfType<NoticeCoop>().OnClick_Join();
                // The failed join is recognised by the last alert's message, which is compared
                // with the localized coop_join_fail text within 30.
                Assert.True(EngineLoop.RunUntil(() => Utility.lastAlert != null && Utility.lastAlert.message == Localization.Get("coop_join_fail"), 30));
                // After a failed join the nav blocker must be hidden again, or the UI would stay
                // locked.
                Assert.False(NavBar.Instance.blocker.activeSelf);
                // Once the saved domain is restored, the same notice's join succeeds and opens the
                // room for the invited battle.
                APIPath.COOP_SERVER_DOMAIN = domain;
                Object.FindObjectOfType<NoticeCoop>().OnClick_Join();
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/coopRoomPrefab(Clone)/battleNameLabel", "Storm Drake"), 15));
                Assert.True(CoopLobbySocket.IsInRoom);

                Touch("call MainSceneController OpenCoopLobby");
                const string lobby = "UI Root/Pages/CoopLobbyPage";
                // The lobby lists a "Friends only" room, and its play button opens the password
                // popup.
                Assert.True(EngineLoop.RunUntil(() => Has(lobby + "/roomGrid", "Friends only"), 10));
                Touch("call \"" + lobby + "/roomGrid/roomCellPrefab(Clone)\" OnPlayButtonClicked");
                // A wrong password is refused without asking the server.
                Touch("type \"" + lobby + "/passwordPopup/passLabel\" 1111");
                Touch("call \"" + lobby + "/passwordPopup\" OnChange_Password");
                Touch("call \"" + lobby + "\" OnClick_EnterPassword");
                EngineLoop.RunFor(1f);
                // After the wrong password, no enter_room request for room r2 may appear in the
                // log.
                lock (server.Requests) Assert.DoesNotContain(server.Requests, r => r.Contains("enter_room") && r.Contains("r2"));
                Touch("type \"" + lobby + "/passwordPopup/passLabel\" 4321");
                Touch("call \"" + lobby + "/passwordPopup\" OnChange_Password");
                Touch("call \"" + lobby + "\" OnClick_EnterPassword");
                Assert.True(EngineLoop.RunUntil(() => Has("UI Root/Pages/coopRoomPrefab(Clone)/battleNameLabel", "Frost Titan"), 10));
                // The correct password is sent inside the enter_room JSON as "pass":"4321".
                lock (server.Requests) Assert.Contains(server.Requests, r => r.Contains("enter_room") && r.Contains("\"pass\":\"4321\""));

                // The owner (here a second client in the room) starts the battle for its members.
                peer.Emit("enter_room", SimpleJSON.JSON.Parse("{\"room\": \"r2\"}"));
                EngineLoop.RunFor(0.5f);
                peer.Emit("room_start", SimpleJSON.JSON.Parse("{\"room\": \"r2\"}"));
                Assert.True(EngineLoop.RunUntil(() => GameEngine_Battle.BattleManager.GetCurrentBattle() != null
                    && GameEngine_Battle.BattleManager.GetCurrentBattle().BattleId == "5002", 10));
            }
        }

        /// <summary>
        /// Opens a co-op room from an event stage as its owner, lets the peer find and join it,
        /// then starts the battle and wins it on auto.
        /// </summary>
        [Fact]
        public void APlayerOpensACoopRoomAnotherJoinsItAndTheOwnerStartsTheRoomsBattle()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // The login file is read from the server's data folder and written back with an
                // entry keyed "70" next to the existing "9002" entry. Replace changes nothing if
                // that text is missing.
                string user = System.IO.Path.Combine(server.DataDir, "auth/login/user.json");
                server.Write("auth/login/user.json", System.IO.File.ReadAllText(user).Replace("\"9002\": [\"m1\"]", "\"9002\": [\"m1\"], \"70\": [\"m1\"]"));
                StartTests.Start(server);
                // The clock tower's loft holds a co-op battle; its panel opens a room the player owns.
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance.eventMarquee.marquees.Count == 3, 10));
                MainPageController.instance.eventMarquee.marquees[2].OnClick_Marquee();
                ClockTowerChapter tower = EventTests.Page<ClockTowerChapter>();
                Assert.True(EngineLoop.RunUntil(() => tower.grid.GetComponentsInChildren<EventStageCell>().Length == 2, 10));
                // Single picks the one stage cell named "Gear Loft" and fails if none or several
                // match.
                tower.grid.GetComponentsInChildren<EventStageCell>().Single(c => c.StageNameLabel.text == "Gear Loft").OnSelected();
                StageSelectionLayer layer = EventTests.Page<StageSelectionLayer>();
                BattleSelectionCell golem = null;
                // The loft has no event shop: the plain stage page shows its battle.
                Assert.True(EngineLoop.RunUntil(() => (golem = layer.GetComponentsInChildren<BattleSelectionCell>().FirstOrDefault(c => c.BattleObj != null)) != null, 10));
                // The three labels together read as name, AP cost and wave count: "Gear Golem",
                // "5" and "2".
                Assert.Equal("Gear Golem 5 2", golem.NameLabel.text + " " + golem.ApCostLabel.text + " " + golem.WavesLabel.text);
                // The battle is selected first, then a room is created for it, which makes the
                // player that room's owner.
                layer.battleMode.Toggle(golem.gameObject, golem.BattleObj.JsonData);
                layer.battleMode.OnClick_CreateRoom();
                CoopRoomWaitingNavPage room = EventTests.Page<CoopRoomWaitingNavPage>();
                Assert.True(room._isRoomOwner);

                // Mira's game finds the room in the lobby's list and enters it; the waiting room lists both.
                SocketIO.SocketIOComponent peer = Peer();
                bool started = false;
                // The handler is attached before any event is emitted, so the peer cannot miss the
                // start.
                peer.On("room_start", e => started = true);
                peer.Emit("register", SimpleJSON.JSON.Parse("{\"userId\": \"s10000000077\", \"name\": \"Mira\"}"));
                string rooms = null;
                // lobby_rooms answers through the callback, and the raw answer is kept as text
                // until it lists a room whose owner is the player.
                peer.Emit("lobby_rooms", SimpleJSON.JSON.Parse("{}"), a => rooms = a.ToString());
                Assert.True(EngineLoop.RunUntil(() => rooms != null && rooms.Contains("\"owner\":\"Tester\""), 10));
                // The room is entered by its id, which is the owner's user id, with an empty
                // password and the peer not acting as owner.
                peer.Emit("enter_room", SimpleJSON.JSON.Parse("{\"room\": \"s10000000042\", \"pass\": \"\", \"owner\": false}"));
                // The waiting room joins member names with newlines and shows the count out of 4.
                Assert.True(EngineLoop.RunUntil(() => room.membersLabel.text == "Tester\nMira" && room.memberLabel.text == "2/4", 10));

                // The owner's start starts the members' battle too; the room's boss comes with its waves.
                room.OnClick_Start();
                // BattleTests.Playing receives the FindObjectOfType method itself and returns the
                // running battle core.
                GameSystem_LinkMatch core = BattleTests.Playing(Object.FindObjectOfType<GameSystem_LinkMatch>);
                Assert.True(started);
                // The battle's waves, in order, lead with the room's first enemy and then its
                // boss.
                Assert.Equal(new[] { "Gear Sprite", "Gear Golem" }, core._waves.Select(w => w.Enemies[0].Name));
                core.OnClick_AutoBattle();
                // Auto battle plays until the end request reports a win, within 60.
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST battle/99702/end", "win=1"), 60));
            }
        }
    }
}
