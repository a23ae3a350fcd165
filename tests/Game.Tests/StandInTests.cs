/*
 * Starts the game against a GameServerProcess and checks pages reached through Player commands and
 * direct calls. It checks that the chapter map opened by LoadGroupMap builds its difficulty bar
 * and stage icons, that Player lookups of paths that do not exist create nothing, and that a tap
 * reaches the alert on top. It also checks the PromptRoot on a summon result and the navigation
 * among the team pages. Every test waits with EngineLoop.RunUntil on the page manager's current
 * layer or on a found component.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Pages built from placeholder prefabs, and the Player's touches, from the start.</summary>
    [Collection("engine")]
    public class StandInTests : EngineTest
    {
        /// <summary>
        /// Declared internal so other test classes in the assembly can reuse it. As in the stage
        /// tests, the previous Console.Out is restored in finally even when Run throws.
        /// </summary>
        internal static string Touch(string line)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try { Player.Run(line); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        [Fact]
        public void TheChapterMapShowsItsDifficultyButtonsAndStageIconsFromTheChapterData()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                // The call command invokes LoadGroupMap with the arguments 1, Normal and Black.
                Touch("call MainSceneController LoadGroupMap 1 Normal Black");
                PagesManager pages = MainGameController.RunningGame.pageManager;
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is ChapterMap, 10));
                ChapterMap map = (ChapterMap)pages._currentDisplayConetentLayer;
                // Shows the Normal difficulty explicitly, then waits until the icon parent holds
                // the chapter's three stage icons.
                map.ShowDifficluty(ChapterDifficulty.Normal);
                Assert.True(EngineLoop.RunUntil(() => map.iconParent.GetComponentsInChildren<StageSelectionIcon>().Length == 3, 10));
                // Exactly one ChapterMap exists, so opening the map and showing its difficulty did
                // not create a second one.
                Assert.Single(UnityEngine.Object.FindObjectsOfType<ChapterMap>());
                DifficultButtonBar bar = map.GetComponentInChildren<DifficultButtonBar>();
                Assert.Same(map, bar.map);
                // The difficulty bar is linked back to this map, and the first of its buttons is
                // disabled.
                Assert.False(bar.btns[0].isEnabled);
                Assert.Equal(StageSelectionStatus.StatusCleared, map.iconParent.GetComponentsInChildren<StageSelectionIcon>()[0].Status);
            }
        }

        [Fact]
        public void ThePlayerLooksWithoutMakingAndTapsTheAlertOnTop()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Transform main = MainPageController.instance.transform;
                int children = main.childCount;
                // A path that does not resolve makes Player print "not found" for both screen and
                // call.
                Assert.Contains("not found", Touch("screen UI Root/Pages/MainPage/UI Root/Pages/PetDetailPage"));
                Assert.Contains("not found", Touch("call \"UI Root/Pages/MainPage/UI Root\" Hide"));
                // The main page's child count is unchanged, so those lookups did not create any
                // objects along the path.
                Assert.Equal(children, main.childCount);
                string closed = "";
                Utility.ShowAlertMessageBox("first", "first", "", () => closed += "first");
                // Two alerts are queued; each callback appends its name to closed, so the result
                // shows which alerts were closed and in what order.
                Utility.ShowAlertMessageBox("second", "second", "", () => closed += "second");
                EngineLoop.RunFor(0.5f);
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                Assert.True(EngineLoop.RunUntil(() => closed.Length > 0, 5));
                // Only the second alert, the one on top, was closed by the tap; the first alert's
                // callback has not run.
                Assert.Equal("second", closed);
            }
        }
            [Fact]
        public void ASummonedPetsResultIconHasItsPromptRoot()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                Touch("tap UI Root/NavBar/navBottomBar/iconSummon");
                Assert.True(EngineLoop.RunUntil(() => MainGameController.RunningGame.pageManager._currentDisplayConetentLayer is SummonPageController, 10));
                // A single draw raises a confirm alert, which the tap after the 0.5 wait accepts.
                Touch("call UI Root/Pages/SummonPage OnBtnSingleDrawClicked");
                EngineLoop.RunFor(0.5f);
                Touch("tap UI Root/UIAlert-Panel/UIAlert/Buttons/Confirm");
                // Waits up to 15 for the result controller to exist and to hold at least one
                // PromptRoot, because the result icons appear after the draw.
                Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<SummonResultController>() != null
                    && UnityEngine.Object.FindObjectOfType<SummonResultController>().GetComponentsInChildren<PromptRoot>().Length > 0, 15));
                PromptRoot prompt = UnityEngine.Object.FindObjectOfType<SummonResultController>().GetComponentsInChildren<PromptRoot>()[0];
                // Reads PromptRoot's non-public instance field promptTable by reflection and
                // asserts that it has been set.
                Assert.NotNull(typeof(PromptRoot).GetField("promptTable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(prompt));
            }
        }

        [Fact]
        public void APetIconsTapOpensThePetsDetailAndTheTeamPageOpens()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                PagesManager pages = MainGameController.RunningGame.pageManager;
                Touch("tap UI Root/NavBar/navBottomBar/iconTeam");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is CharacterMenuControllerPage, 10));
                // From the character menu, OnClick_Summon opens the backpack page, and the wait
                // also requires that it has built at least one pet icon.
                Touch("call UI Root/Pages/CharacterMenu OnClick_Summon");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is CharacterBackpackPage
                    && pages._currentDisplayConetentLayer.GetComponentsInChildren<PetIconController_v2>().Length > 0, 10));
                // The call goes to the pet icon found at that path under the backpack grid and
                // opens that pet's detail page.
                Touch("call UI Root/Pages/CharacterBackpackPage/grid/PetIconPrefab(Clone) iconClicked");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is PetDetailPage_v2, 10));
                // Going back to the main page and opening the team menu again checks that the menu
                // still opens after a visit to the pet detail.
                Touch("tap UI Root/NavBar/navBottomBar/iconMain");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is MainPageController, 10));
                Touch("tap UI Root/NavBar/navBottomBar/iconTeam");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is CharacterMenuControllerPage, 10));
                Touch("call UI Root/Pages/CharacterMenu OnClick_Team");
                Assert.True(EngineLoop.RunUntil(() => pages._currentDisplayConetentLayer is TeamArrangementPage, 10));
            }
        }
    }
}
