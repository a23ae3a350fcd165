using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet.Skill;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Battles on the battle core, from the stage detail (or their own entries) to their end.</summary>
    [Collection("engine")]
    public class BattleTests : EngineTest
    {
        /// <summary>From the main page: chapter 1's map, its first stage's detail, the battle button, a helper (or none): the battle's first round.</summary>
        internal static GameSystem_LinkMatch EnterBattle(bool helper = true)
        {
            MainSceneController.LoadGroupMap("1", ChapterDifficulty.Normal, PagesManagerLayerMaskColor.Black);
            ChapterMap map = null;
            Assert.True(EngineLoop.RunUntil(() => (map = Object.FindObjectOfType<ChapterMap>()) != null, 10));
            map.ShowDifficluty(ChapterDifficulty.Normal);
            Assert.True(EngineLoop.RunUntil(() => map._stageIcons.Count > 0, 10));
            map.OnStageIconSelected(map._stageIcons[0].gameObject);
            StageDetailPopup detail = null;
            Assert.True(EngineLoop.RunUntil(() => (detail = Object.FindObjectOfType<StageDetailPopup>()) != null, 10));
            return EnterBattle(detail, helper);
        }

        /// <summary>Enters the battle of the stage detail shown, with a helper or without.</summary>
        internal static GameSystem_LinkMatch EnterBattle(StageDetailPopup detail, bool helper)
        {
            detail.BattleButtonClick();
            FriendSelectionPage friends = null;
            Assert.True(EngineLoop.RunUntil(() => (friends = Object.FindObjectOfType<FriendSelectionPage>()) != null && friends.grid.transform.childCount > 0, 10));
            friends.Select(helper ? GameEngine_Battle.BattleManager.AvailableTeammates()[0] : null);
            return Playing(Object.FindObjectOfType<GameSystem_LinkMatch>);
        }

        /// <summary>The battle core (found by find), once its board may be played.</summary>
        internal static T Playing<T>(System.Func<T> find) where T : CoreGameSystem
        {
            T core = null;
            Assert.True(EngineLoop.RunUntil(() => (core = find()) != null && core._gameState == GameState.GAME_PLAYING && core._canPlay && !core.refillingBlocks, 30));
            return core;
        }

        /// <summary>A chain of blocks the game's own search would link.</summary>
        static List<Block> FindLink(GameSystem_LinkMatch core)
        {
            AutoPlay brain = core.GetComponent<AutoPlay>();
            Assert.True(EngineLoop.RunUntil(() => !brain.isThinking, 10));
            core.StartCoroutine(brain.Think());
            Assert.True(EngineLoop.RunUntil(() => !brain.isThinking, 10));
            return brain.best;
        }

        /// <summary>A link as the player draws it: the pointer pressed on the first block, moved over the others, let go.</summary>
        static void Link(IEnumerable<Block> chain)
        {
            foreach (Block b in chain)
            {
                Input.SetPointer(b.transform.position, true);
                EngineLoop.Step();
            }
            Input.SetPointer(Input.mousePosition, false);
            EngineLoop.Step();
        }

        static bool Requested(GameServerProcess server, string text)
        {
            lock (server.Requests) return server.Requests.Any(r => r.Contains(text));
        }

        [Fact]
        public void LinksDrawnOnTheBoardChargeThePetsWhoAttackAtTheRoundsEndAndTheEnemiesAnswer()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                GameSystem_LinkMatch core = EnterBattle();
                Assert.True(Requested(server, "POST battle/10101/start"));
                Assert.Equal(35, core.groupBlocks.transform.childCount);
                Pet first = core._enemyPets[0];
                int turn = first.AttackCD, before = core.Mode.GetEnemyHP();
                for (int move = 3; move > 0; move--)
                {
                    List<Block> chain = FindLink(core);
                    Assert.Equal(move, core.MoveGetRemain());
                    Link(chain);
                    Assert.True(EngineLoop.RunUntil(() => core.MoveGetRemain() == move - 1, 10));
                    if (move > 1)
                        Playing(() => core);
                }
                // The three links charged the pets, who attacked; the enemies' turn came and a new round began.
                Assert.True(EngineLoop.RunUntil(() => core.MoveGetRemain() == 3 && ((int)core.Mode.roundTotal == 2 || (int)core.Mode.wave == 2), 20));
                Assert.True(core.Mode.comboHighest >= 3);
                Assert.True(first.IsDead() || core.Mode.GetEnemyHP() < before);
                Assert.Equal(core.Mode.GetEnemyHP() + "/" + core.Mode.GetEnemyHPMax(), core.ui.enemyHpBar.label.text);
                Assert.True(first.IsDead() || first.AttackCD == turn - 1);
            }
        }

        [Fact]
        public void ATeamsPetsFightWithTheHPAndAttackTheirCardsShowWithTheCompanionsBonus()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.TeamEditor);
                Assert.True(EngineLoop.RunUntil(() => TeamArrangementPage.instance != null && TeamArrangementPage.instance.TeamController.currentTeamData != null, 10));
                EngineLoop.RunFor(0.5f);
                Dictionary<string, float[]> cards = TeamArrangementPage.instance.TeamController.CurrentTeamInfoContainer.PetIconList
                    .Where(c => c.hasData).ToDictionary(c => c.PetData.SerialId, c => new[] { c.finalMHP, c.finalATK });
                // The blue turtle's card holds Lina's +50 HP.
                Assert.Contains("p2", cards.Keys);
                GameSystem_LinkMatch core = EnterBattle(false);
                Assert.All(core._playerPets, p => Assert.Equal(cards[p.PetData.SerialId], new[] { p.GetMaxHP(false), p.GetAttack(false) }));
            }
        }

        [Fact]
        public void AutoBattleWinsSendsTheResultShowsItsMissionsAndDropsAndReturnsToTheStagesChapterMap()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                GameSystem_LinkMatch core = EnterBattle();
                core.OnClick_AutoBattle();
                Selvotro.BattleEndResult result = null;
                Assert.True(EngineLoop.RunUntil(() => (result = Object.FindObjectOfType<Selvotro.BattleEndResult>()) != null, 90));
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST battle/10101/end") && Requested(server, "win=1"), 5));
                Assert.Equal(new[] { "150", "5" }, result.rewardGrid.GetComponentsInChildren<Selvotro.RewardUI>().Select(r => r.number.text));
                Assert.Equal(3, result.GetComponentsInChildren<MissionResultCell>().Length);
                Assert.True(EngineLoop.RunUntil(() => result.endingButton.activeInHierarchy, 20));
                StageObject stage = (StageObject)MainGameController.RunningGame.RestorePageAction.Info["stage"];
                result.endingButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                // Back on the stage's chapter map, with the stage's detail shown again.
                StageDetailPopup detail = null;
                Assert.True(EngineLoop.RunUntil(() => (detail = Object.FindObjectOfType<StageDetailPopup>()) != null && detail.StageObj == stage, 20));
                Assert.Equal("1", Object.FindObjectOfType<ChapterMap>().ChapterId);
                Assert.Equal(RestorePageId.Void, MainGameController.RunningGame.RestorePageAction.PageId);
                Assert.Null(GameEngine_Battle.BattleManager.GetCurrentBattle());
            }
        }

        /// <summary>Gale Strike as the tests know it: a hit on one enemy, then effects by id: 9 attack up (two rounds, itself), 1050 sleep (the enemies, a round), 1051 sleep immunity and 10 a heal each round (the team, two rounds).</summary>
        const string Skills = @"{""skill_setting"": {""skill_base_info"": {
            ""101"": {""id"": 101, ""skill_name"": ""Gale Strike"", ""level_limit"": 5, ""cd"": 2, ""property"": [{""conditions"": [], ""affects"": [
                {""skill_type_id"": ""1"", ""affect_values"": [2], ""affect_units"": [2], ""affect_factions"": [2], ""affect_characteristics"": [1]},
                {""skill_type_id"": ""10"", ""affect_buffs"": [9], ""affect_values"": [50, 2], ""affect_units"": [1, 1], ""affect_factions"": [1], ""affect_characteristics"": [1]},
                {""skill_type_id"": ""10"", ""affect_buffs"": [1050], ""affect_values"": [0, 1], ""affect_units"": [1, 1], ""affect_factions"": [2], ""affect_characteristics"": [2]},
                {""skill_type_id"": ""10"", ""affect_buffs"": [1051], ""affect_values"": [0, 2], ""affect_units"": [1, 1], ""affect_factions"": [1], ""affect_characteristics"": [2]},
                {""skill_type_id"": ""10"", ""affect_buffs"": [10], ""affect_values"": [10, 2], ""affect_units"": [1, 1], ""affect_factions"": [1], ""affect_characteristics"": [2]}]}]},
            ""102"": {""id"": 102, ""skill_name"": ""Feather Guard"", ""level_limit"": 5, ""cd"": 5, ""property"": [{""conditions"": [], ""affects"": [
                {""skill_type_id"": ""10"", ""affect_buffs"": [12], ""affect_values"": [20, 1], ""affect_units"": [1, 8], ""affect_factions"": [1], ""affect_characteristics"": [2]}]}]}}}}";

        /// <summary>Passes the round (the pass button): the enemies answer and the next round's play begins.</summary>
        static void PassRound(GameSystem_LinkMatch core)
        {
            int round = core.Mode.roundTotal;
            core.OnClick_EndRound();
            Assert.True(EngineLoop.RunUntil(() => core._gameEnd || ((int)core.Mode.roundTotal > round && core._gameState == GameState.GAME_PLAYING), 20));
            EngineLoop.RunFor(0.2f);
        }

        [Fact]
        public void ASkillCastWhenChargedAppliesItsEffectsByIdWhoseBuffsLiveTheirRoundsAndAPassiveAppliesAtTheStart()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                server.Write("system/get_skill_settings.json", Skills);
                StartTests.Start(server);
                GameSystem_LinkMatch core = EnterBattle(false);
                Pet caster = core._playerPets[0], enemy = core._enemyPets[0];
                Assert.All(core._playerPets, p => Assert.Single(p.GetAllBuffs<BuffSelfDamage.Down>()));
                caster.battleIcon.iconClicked();
                Assert.True(core._skillAlert.disableLaunch);
                core._skillAlert.OnClick_Cancel();
                while (caster.GetSkillCD() > 0)
                    PassRound(core);
                int hp = (int)enemy.GetHP();
                float attack = caster.GetAttack(true);
                caster.battleIcon.iconClicked();
                if (core._skillAlert != null)
                    core._skillAlert.OnClick_Launch();
                Assert.True(enemy.GetHP() < hp);
                Assert.True(enemy.negative.Sleep);
                Assert.All(core._playerPets, p => Assert.True(p.negativeImmune.Sleep && p.AnyBuff<BuffPositive.KeepHeal>()));
                Assert.Equal(attack * 1.5f, caster.GetAttack(true), 1);
                Assert.Equal(caster.GetSkillMaxCD(), caster.GetSkillCD());
                // The sleeping enemies let their turn pass (the team only heals) and wake at the round's end; the attack up lasts one more round.
                int team = core.Mode.GetPlayerHP();
                PassRound(core);
                Assert.False(enemy.negative.Sleep);
                Assert.True(core.Mode.GetPlayerHP() >= team);
                Assert.Equal(attack * 1.5f, caster.GetAttack(true), 1);
                PassRound(core);
                Assert.Equal(attack, caster.GetAttack(true), 1);
                Assert.False(caster.AnyBuff<BuffAbility.Up>());
            }
        }

        /// <summary>Stage 101 with one battle of the given kind ("mode_type") and round limit against one enemy wave.</summary>
        static string Stage(string battleId, int modeType, int roundLimit, string enemies)
        {
            return @"{""battles"": [{""battle_id"": """ + battleId + @""", ""chapter_id"": ""1"", ""stage_id"": ""101"", ""name"": ""Test"", ""stage_type"": ""normal"", ""ap_require"": 5,
                ""mode_type"": " + modeType + @", ""round_limit"": " + roundLimit + @", ""waves"": [{""enemies"": [" + enemies + @"]}]}]}";
        }

        [Fact]
        public void TheAttackFollowsTheDamageFormulaAndTheElementFactors()
        {
            // Three runes give the attack, fewer their share, more a bonus each; each combo after the first adds its multiple.
            Assert.Equal(200f, BattleFormula.CalculatePetDamage(2, 300, 1, 0.25f), 3);
            Assert.Equal(300f * 1.3f * 1.5f, BattleFormula.CalculatePetDamage(5, 300, 3, 0.25f), 2);
            // Red beats green beats yellow beats blue beats red; the reverse is weak, dark is weak against all.
            Assert.Equal(Config.DamageFactorInc, BlockFactor.DamageFactor(BlockType.COLOR_RED, BlockType.COLOR_GREEN));
            Assert.Equal(Config.DamageFactorDec, BlockFactor.DamageFactor(BlockType.COLOR_GREEN, BlockType.COLOR_RED));
            Assert.Equal(Config.DamageFactorDec, BlockFactor.DamageFactor(BlockType.COLOR_DARK, BlockType.COLOR_BLUE));
            Assert.Equal(1f, BlockFactor.DamageFactor(BlockType.COLOR_BLUE, BlockType.COLOR_GREEN));
            using (GameServerProcess server = new GameServerProcess())
            {
                server.Write("stage/101.json", Stage("10101", 0, 0, @"{""pet_serial_id"": ""e1"", ""pet_id"": ""2001"", ""property"": 3, ""current_hp"": 100000, ""current_atk"": 1, ""cd"": 3}"));
                StartTests.Start(server);
                GameSystem_LinkMatch core = EnterBattle(false);
                Pet enemy = core._enemyPets[0];
                core.chargePlayerPetsAttack();
                // The red pet hits the green enemy harder; the blue one hits it plainly.
                float expected = Mathf.Floor(core._playerPets[0].CurrentNormalAttack.x * Config.DamageFactorInc) + Mathf.Floor(core._playerPets[1].CurrentNormalAttack.x);
                Assert.Equal(core._playerPets[0].GetAttack(true), core._playerPets[0].CurrentNormalAttack.x, 2);
                core.StartCoroutine(core.OnFinishedChargingPlayerPetsAttack(0f, core.Mode.round));
                Assert.True(EngineLoop.RunUntil(() => core._gameState == GameState.GAME_PLAYING && enemy.GetHP() < 100000, 10));
                Assert.Equal(100000 - expected, enemy.GetHP());
            }
        }

        [Fact]
        public void PassingTheRoundLimitOrLosingTheTeamLosesTheBattleAndSendsTheLoss()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                // A gold stage of one round: the second round is over its limit.
                server.Write("stage/101.json", Stage("10102", 1, 1, @"{""pet_serial_id"": ""e1"", ""pet_id"": ""2001"", ""property"": 4, ""current_hp"": 100000, ""current_atk"": 1, ""cd"": 3}"));
                StartTests.Start(server);
                GameSystem_LinkMatch core = EnterBattle(false);
                PassRound(core);
                Assert.True(core._gameEnd);
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST battle/10102/end") && Utility.lastAlert != null, 10));
                Assert.True(Requested(server, "cause=Over%20Round%20Limit") && Requested(server, "win=0"));
                // An enemy that strikes the whole team down at its first turn.
                server.Write("stage/101.json", Stage("10101", 0, 0, @"{""pet_serial_id"": ""e1"", ""pet_id"": ""2001"", ""property"": 4, ""current_hp"": 100000, ""current_atk"": 1000000, ""cd"": 1}"));
                EventDelegate.Execute(Utility.lastAlert.buttonConfirm.onClick);
                // Back on the chapter map, the stage's detail shown again enters the next battle.
                StageDetailPopup detail = null;
                Assert.True(EngineLoop.RunUntil(() => (detail = Object.FindObjectOfType<StageDetailPopup>()) != null && detail.isActiveAndEnabled, 20));
                core = EnterBattle(detail, false);
                PassRound(core);
                Assert.True(core.Mode.IsPlayerDead && core._gameEnd);
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "cause=LoseDeath"), 10));
            }
        }

        [Fact]
        public void AGuildRaidAndTheTutorialBattleStartAndEnd()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The raid: its team confirmed, its room joined for the boss's waves, won on its own board.
                GameEngine_Battle.BattleManager.PrepareBattle(new GuildCoopBattleObject(SimpleJSON.JSON.Parse(@"{""battle_coop_id"": ""gc1"", ""battle_id"": ""gb1"", ""stage_type"": ""guild_coop"", ""name"": ""Guild Golem""}")));
                TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.BattleWithoutTeamate);
                Assert.True(EngineLoop.RunUntil(() => TeamArrangementPage.instance != null && TeamArrangementPage.instance.TeamController.currentTeamData != null, 10));
                TeamArrangementPage.instance.btnConfirmClicked();
                GuildRaidGameCore raid = Playing(Object.FindObjectOfType<GuildRaidGameCore>);
                Assert.Equal("Guild Golem", raid._enemyPets[0].PetData.Name);
                raid.OnClick_AutoBattle();
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "POST coop/battle/gc1/end") && Utility.lastAlert != null && Utility.lastAlert.message == Localization.Get("battle_win"), 60));
                EventDelegate.Execute(Utility.lastAlert.buttonConfirm.onClick);
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 20));
                // The first tutorial battle, skipped: the main scene, whose map plays the battle's post-settlement story.
                GameSystem_LinkMatch guide = EnterGuide();
                Assert.True(EngineLoop.RunUntil(Reader(guide, new List<string>()), 20));
                guide.SkipTutorial();
                EventDelegate.Execute(Utility.lastAlert.buttonConfirm.onClick);
                Assert.True(EngineLoop.RunUntil(() => MainPageController.instance != null && MainPageController.instance.alreadyAppear, 20));
                Assert.True(Requested(server, "data=993-end"));
                MapPlaysTheGuidesStory();
            }
        }

        /// <summary>The story map, opened on the main scene after the guide, plays the guide's post-settlement story to its end.</summary>
        static void MapPlaysTheGuidesStory()
        {
            MainSceneController.LoadGroupMap("1", ChapterDifficulty.Normal, PagesManagerLayerMaskColor.Black);
            StoryPlayer story = MainSceneController.Instance.storyPlayer;
            Assert.True(EngineLoop.RunUntil(() => StoryPlayer.isShow && story.message.message.text == "Your journey starts here.", 10));
            Assert.True(EngineLoop.RunUntil(() => { story.StoryNext(); return !StoryPlayer.isShow && MainGameController.postBattleStory == null; }, 10));
        }

        /// <summary>Battle 990, the first tutorial battle, entered as its map does.</summary>
        static GameSystem_LinkMatch EnterGuide()
        {
            GameEngine_Battle.BattleManager.PrepareBattle(new GameEngine_Battle.BattleObject("990"));
            GameEngine_Battle.BattleManager.StartBattle();
            MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_LinkMatch_UserGuide_v2);
            GameSystem_LinkMatch guide = null;
            Assert.True(EngineLoop.RunUntil(() => (guide = Object.FindObjectOfType<GameSystem_LinkMatch>()) != null && guide.Mode is BattleMode_Guide990, 20));
            return guide;
        }

        /// <summary>Reads the guide's stories and dialogs as they show into shown, tapping each on; true while the board may be played.</summary>
        static System.Func<bool> Reader(GameSystem_LinkMatch guide, List<string> shown)
        {
            return () =>
            {
                string text = StoryPlayer.isShow ? guide.ui.Story.message.message.text : GuideDialog.IsShowing ? GameObject.Find("GuideDialog").GetComponent<GuideDialog>().textLabel.text : "";
                if (text != "" && (shown.Count == 0 || shown[shown.Count - 1] != text))
                    shown.Add(text);
                if (StoryPlayer.isShow)
                    guide.ui.Story.StoryNext();
                else if (GuideDialog.IsShowing)
                    GameObject.Find("GuideDialog").SendMessage("OnClick");
                return guide._gameState == GameState.GAME_PLAYING && guide._canPlay && !GuideDialog.IsShowing && !StoryPlayer.isShow;
            };
        }

        [Fact]
        public void TheTutorialBattleTeachesItsStepsInTurnWithItsStoriesToItsWin()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                GameSystem_LinkMatch guide = EnterGuide();
                List<string> shown = new List<string>();
                System.Func<bool> read = Reader(guide, shown);
                // The guided links (column, row of each block): wave 1's round, then wave 2's first round.
                int[][] links = { new[] { 0, 1, 1, 1, 2, 0 }, new[] { 5, 1, 5, 2, 4, 2, 4, 3 }, new[] { 4, 1, 3, 2, 3, 3 },
                    new[] { 5, 0, 5, 1, 6, 1 }, new[] { 3, 4, 4, 3, 5, 4, 6, 4 }, new[] { 4, 0, 5, 1, 6, 1, 5, 2 } };
                foreach (int[] link in links)
                {
                    int seen = shown.Count;
                    Assert.True(EngineLoop.RunUntil(() => read() && shown.Count > seen, 30), "stalled after " + string.Join(", ", shown));
                    // The charged attack of the first link's lesson runs under the next dialog.
                    EngineLoop.RunFor(2f);
                    Assert.True(EngineLoop.RunUntil(read, 10));
                    Link(Enumerable.Range(0, link.Length / 2).Select(i => guide._tiles[link[2 * i], link[2 * i + 1]]).ToList());
                }
                Assert.True(EngineLoop.RunUntil(() => read() && shown.Contains("guide_msg_2.01.2"), 30), "stalled after " + string.Join(", ", shown));
                // Every refill filled the board, the pooled specials shown again.
                Assert.All(guide._tiles.Cast<Block>(), b => Assert.True(b.gameObject.activeInHierarchy));
                // The skill lesson: the first pet's skill, ready, wins the battle.
                EngineLoop.RunFor(1f);
                guide._playerPets[0].battleIcon.iconClicked();
                Assert.True(EngineLoop.RunUntil(() => { read(); return MainPageController.instance != null && MainPageController.instance.alreadyAppear; }, 30));
                Assert.Equal(new[] { "The training ground, Tester. Show me what you learned.", "guide_msg_1.01.1", "guide_msg_1.01.2", "guide_msg_1.02", "guide_msg_1.021",
                    "guide_msg_1.03", "guide_msg_1.04", "guide_msg_1.06.0", "guide_msg_1.06.1", "None of you passes me.", "guide_msg_1.07", "guide_msg_1.09.1", "guide_msg_1.09.2",
                    "guide_msg_1.11.1", "guide_msg_1.11.2", "guide_msg_2.01.1", "guide_msg_2.01.2", "The chief is down." }, shown);
                MapPlaysTheGuidesStory();
            }
        }

        [Fact]
        public void TheChatSocketsVerifierAnswersTheResultTheCoreComputesFromTheRecord()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                ChatSocket.Instance.Register();
                Assert.True(EngineLoop.RunUntil(() => ChatSocket.Instance.isRegistered, 10));
                // A death match of three team battles: the verifying player's strong teams against weak ones, but
                // for the second, in which the player's team falls.
                string strong = @"{""pets"": [{""serial_id"": ""a"", ""pet_id"": ""1001"", ""property"": 1, ""current_hp"": 5000, ""current_atk"": 900}]}";
                string weak = @"{""pets"": [{""serial_id"": ""b"", ""pet_id"": ""1002"", ""property"": 3, ""current_hp"": 300, ""current_atk"": 10}]}";
                string record = @"{""user"": {""user_id"": ""s1"", ""teams"": [" + strong + "," + weak + "," + strong + @"]}, ""opponent"": {""user_id"": ""s2"", ""teams"": ["
                    + weak + "," + strong + "," + weak + @"]}, ""battleSeed"": [11, 22, 33], ""roundLimit"": 10, ""battleTime"": ""1"", ""groupID"": ""1"", ""season"": ""1"", ""verifyFor"": ""s3""}";
                ChatSocket.Instance.onDeathMatchVerifyRequest(new SocketIO.SocketIOEvent("request_death_match_verify", new JSONObject(record)));
                Assert.True(EngineLoop.RunUntil(() => Requested(server, "verify_death_match_result"), 20));
                string answer;
                lock (server.Requests) answer = server.Requests.First(r => r.Contains("verify_death_match_result"));
                Assert.Contains("\"generalResult\":1", answer);
                Assert.Contains("\"result\":[1,0,1]", answer);
                // A second death match request is answered too, and so are two PVP battle requests in a row.
                ChatSocket.Instance.onDeathMatchVerifyRequest(new SocketIO.SocketIOEvent("request_death_match_verify", new JSONObject(record)));
                string battle = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(@"{""my_team"": [{""serial_id"": ""a"", ""pet_id"": ""1001"", ""property"": 1, ""current_hp"": 5000, ""current_atk"": 900}],"
                    + @" ""opponent_team"": [{""serial_id"": ""b"", ""pet_id"": ""1002"", ""property"": 3, ""current_hp"": 300, ""current_atk"": 10}]}"));
                for (int i = 1; i <= 2; i++)
                    ChatSocket.Instance.OnRequestPVPResult(new SocketIO.SocketIOEvent("request_pvp_match_verify", new JSONObject(@"{""userID"": ""s1"", ""battleLogID"": ""log" + i
                        + @""", ""verifyFor"": ""s3"", ""battleTime"": ""1"", ""roundLimit"": 10, ""battleSeed"": ""11"", ""e"": """ + battle + @"""}")));
                System.Func<string, int> count = text => { lock (server.Requests) return server.Requests.Count(r => r.Contains(text)); };
                Assert.True(EngineLoop.RunUntil(() => count("verify_death_match_result") == 2 && count("verify_pvp_match_result") == 2, 20));
            }
        }
    }
}
