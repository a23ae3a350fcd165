using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameEngine_Pet;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The character hub's jobs from the start: pets, gods, glyphs, skins, teams and spirits.</summary>
    [Collection("engine")]
    public class PetTests : EngineTest
    {
        static PagesManager Pages => MainGameController.RunningGame.pageManager;

        static T Open<T>(string touch) where T : PageControllerBase
        {
            StandInTests.Touch(touch);
            Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is T, 10), touch);
            return (T)Pages._currentDisplayConetentLayer;
        }

        static CharacterBackpackPage OpenPetList()
        {
            Open<CharacterMenuControllerPage>("tap UI Root/NavBar/navBottomBar/iconTeam");
            return Open<CharacterBackpackPage>("call UI Root/Pages/CharacterMenu OnClick_Summon");
        }

        static string[] Serials(CharacterBackpackPage list)
        {
            return list.CollectList().Select(p => ((PetSerializedData_v2)p).SerialId).ToArray();
        }

        [Fact]
        public void ThePetListSortsAndFiltersAndAPetsDetailShowsItsStatsSkillsStoryAndVoice()
        {
            using (GameServerProcess server = new GameServerProcess())
            {
                StartTests.Start(server);
                string config = Path.Combine(Application.persistentDataPath, "pet_config.json");
                File.WriteAllText(config, "{\"1001\": {\"name\": \"Ember Fox\", \"grade\": \"No.1001\", \"background\": \"Born in a fire.\"}}");
                PetConfigManager.instance.Load(config);
                CharacterBackpackPage list = OpenPetList();
                Assert.Equal(new[] { "p2", "p1" }, Serials(list));
                Assert.True(EngineLoop.RunUntil(() => NavBar.Instance.navTitleBar.sortBtn.button.gameObject.activeInHierarchy, 10));
                StandInTests.Touch("tap UI Root/NavBar/navTitleBar/sortBtn/button");
                ItemFilterPopup sort = Object.FindObjectOfType<ItemFilterPopup>();
                sort.sortingFilterController.importData(null, new List<int> { (int)ItemFilterPopup.SortingEnum.ATK });
                sort.OnClose();
                Assert.Equal(new[] { "p1", "p2" }, Serials(list));

                list.GetComponentsInChildren<PetIconController_v2>()[0].iconClicked();
                Assert.True(EngineLoop.RunUntil(() => Pages._currentDisplayConetentLayer is PetDetailPage_v2, 10));
                PetDetailPage_v2 detail = (PetDetailPage_v2)Pages._currentDisplayConetentLayer;
                PetSerializedData_v2 p1 = MainGameController.RunningGame.playerInfo.PetList["p1"];
                Assert.Equal(((int)p1.Attack).ToString(), detail.atkLabel.text);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/skillTab/Button");
                Assert.Equal("Gale Strike", Object.FindObjectOfType<PetSkillPage>().pve.name.text);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/storyTab/Button");
                Assert.True(detail.story.storyPanel.gameObject.activeSelf);
                Assert.Equal("Born in a fire.", detail.story.storyText.text);
                StandInTests.Touch("tap UI Root/Pages/PetDetailPage/voiceTab/Button");
                Assert.Equal(1, detail.voice.index);

                list.setupTeamSelectionMode(null, new CharacterFilterAction(CharacterFilterAction.FilterMode.AssignedPet, "p1"));
                Assert.Equal(new[] { "p2" }, Serials(list));
            }
        }
    }
}
