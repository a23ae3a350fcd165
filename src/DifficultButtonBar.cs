/*
 * Switches the chapter map between Normal, Hard and Expert. Setup copies the map's current
 * difficulty, greys out that difficulty's button and takes the final group id and the shared group
 * cache. Each click handler then picks a group, clears the stored last-battle keys, and either
 * loads that group's map from the cache or starts AskGroupData when the group or difficulty entry
 * is absent. AskGroupData fetches the data, stores it in the shared cache and then loads the map.
 * Button states are reset on every click, so the difficulty chosen last is the one that cannot be
 * pressed.
 */
using System.Collections;
using System.Collections.Generic;
using Coffee.UIEffects;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;

public class DifficultButtonBar : MonoBehaviour
{
    public ChapterMap map;
    public TabBar buttonBar;
    public UIButton[] btns = new UIButton[3];
    public int finalGroup = 1;
    /// <summary>
    /// Maps a group id string to per-difficulty chapter data. After Setup or AskGroupData this is
    /// the same dictionary object as RunningGame.dict_MapGroup, so entries added there are seen
    /// here.
    /// </summary>
    public Dictionary<string, Dictionary<ChapterDifficulty, ChapterData>> mapGroup =
        new Dictionary<string, Dictionary<ChapterDifficulty, ChapterData>>();

    private bool isHardUnlocked, isExpertUnlocked;
    public ChapterDifficulty currentDifficulty;

    /// <summary>
    /// Must run before the click handlers, since it fills finalGroup and mapGroup, which they read.
    /// From Normal or Hard the Expert button follows IsUnlockedExpert, while Hard is enabled from
    /// Normal without checking its unlock.
    /// </summary>
    public void Setup(bool hardUnlocked, bool expertUnlocked)
    {
        currentDifficulty = map.currentDifficulty;

        isHardUnlocked = hardUnlocked;
        isExpertUnlocked = expertUnlocked;

        if (currentDifficulty == ChapterDifficulty.Normal)
        {
            btns[0].isEnabled = false;
            btns[1].isEnabled = true;
            btns[2].isEnabled = MainGameController.RunningGame.playerInfo.IsUnlockedExpert();
        }
        else if (currentDifficulty == ChapterDifficulty.Hard)
        {
            btns[0].isEnabled = true;
            btns[1].isEnabled = false;
            btns[2].isEnabled = MainGameController.RunningGame.playerInfo.IsUnlockedExpert();
        }
        else if (currentDifficulty == ChapterDifficulty.Expert)
        {
            btns[0].isEnabled = true;
            btns[1].isEnabled = true;
            btns[2].isEnabled = false;
        }

        //최종그룹 ID
        finalGroup = ServerSettingManager.Instance.finalGroupId;
        mapGroup = MainGameController.RunningGame.dict_MapGroup;
    }

    /// <summary>
    /// Only waits for the end of the first frame; no setup happens here.
    /// </summary>
    public IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
    }

    public void NormalButtonClick()
    {
        // Forgets the stored last-battle chapter and difficulty before the map is switched.
        PlayerPrefs.DeleteKey("LastBattleChapter");
        PlayerPrefs.DeleteKey("LastBattleDifficulty");
        currentDifficulty = ChapterDifficulty.Normal;

        btns[0].isEnabled = false;
        btns[1].isEnabled = MainGameController.RunningGame.playerInfo.IsUnlockedHard();
        btns[2].isEnabled = MainGameController.RunningGame.playerInfo.IsUnlockedExpert();

        // TryGetValue overwrites this initial value. When the key is absent, no map is loaded, but
        // the buttons above have already changed.
        JToken jt = 1;
        if (MainGameController.RunningGame.playerInfo.MetaNode.TryGetValue("completed_chapter", out jt))
        {
            // Next group after the last completed one, capped at finalGroup: completed 3 with
            // finalGroup 5 gives 4, and completed 5 gives 5.
            int targetGroup = System.Math.Min(jt.ToObject<int>() + 1, finalGroup);

            // Fetches from the server if the group or its Normal entry is not cached; otherwise
            // loads straight from the cache.
            if (!mapGroup.ContainsKey(targetGroup.ToString()) ||
                !mapGroup[targetGroup.ToString()].ContainsKey(ChapterDifficulty.Normal))
            {
                StartCoroutine(AskGroupData(targetGroup.ToString(), ChapterDifficulty.Normal));
            }
            else
            {
                MainSceneController.LoadGroupMap(targetGroup.ToString(), ChapterDifficulty.Normal,
                    PagesManagerLayerMaskColor.Black);
            }
        }
    }

    public void HardButtonClick()
    {
        // While Hard is locked, a red alert shows for 2 seconds and the difficulty and buttons
        // stay unchanged.
        if (MainGameController.RunningGame.playerInfo.IsUnlockedHard() == false)
        {
            PopupAlert.ShowAlertMessage(Localization.Get("unlockStoryHardCriteria"), 2f, "ff0000");
            return;
        }

        PlayerPrefs.DeleteKey("LastBattleChapter");
        PlayerPrefs.DeleteKey("LastBattleDifficulty");
        currentDifficulty = ChapterDifficulty.Hard;

        btns[0].isEnabled = true;
        btns[1].isEnabled = false;
        btns[2].isEnabled = MainGameController.RunningGame.playerInfo.IsUnlockedExpert();
        // Walks from finalGroup down to 1 and opens the highest group whose Hard mode is unlocked;
        // break limits this to a single load or request. With finalGroup 5 and Hard unlocked up to
        // group 3, groups 5 and 4 are skipped and 3 is opened.
        for (int i = 0; i < finalGroup; i++)
        {
            if (MainGameController.RunningGame.playerInfo.IsUnlockedHard(finalGroup - i))
            {
                if (!mapGroup.ContainsKey((finalGroup - i).ToString()) ||
                    !mapGroup[(finalGroup - i).ToString()].ContainsKey(ChapterDifficulty.Hard))
                {
                    StartCoroutine(AskGroupData((finalGroup - i).ToString(), ChapterDifficulty.Hard));
                }
                else
                {
                    MainSceneController.LoadGroupMap((finalGroup - i).ToString(), ChapterDifficulty.Hard,
                        PagesManagerLayerMaskColor.Black);
                }

                break;
            }
        }
    }

    public void ExpertButtonClick()
    {
        PlayerPrefs.DeleteKey("LastBattleChapter");
        PlayerPrefs.DeleteKey("LastBattleDifficulty");
        currentDifficulty = ChapterDifficulty.Expert;

        btns[0].isEnabled = true;
        btns[1].isEnabled = true;
        btns[2].isEnabled = false;
        for (int i = 0; i < finalGroup; i++)
        {
            //최종 그룹을 퍼스트로 확인함, 서버의 키는 0,1,2,3 등.
            if (MainGameController.RunningGame.playerInfo.IsUnlockedExpert(finalGroup - i))
            {
                if (!mapGroup.ContainsKey((finalGroup - i).ToString()) ||
                    !mapGroup[(finalGroup - i).ToString()].ContainsKey(ChapterDifficulty.Expert))
                {
                    StartCoroutine(AskGroupData((finalGroup - i).ToString(), ChapterDifficulty.Expert));
                }
                else
                {
                    MainSceneController.LoadGroupMap((finalGroup - i).ToString(), ChapterDifficulty.Expert,
                        PagesManagerLayerMaskColor.Black);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Requests one group and difficulty, caches the result and loads the map. The coroutine stays
    /// alive until either callback clears wait, so the loading indicator is hidden only after the
    /// request has ended.
    /// </summary>
    public IEnumerator AskGroupData(string chapterId, ChapterDifficulty difficulty)
    {
        Utility.showLoadingIndicator(false);

        var eof = new WaitForEndOfFrame();
        bool wait = true;

        // The path template gets the group id and the difficulty's integer value substituted in.
        APIRequester.Instance.SendAPIRequestWithResponse(
            new APIRequest(APIPath.MapGroup.Replace("%GROUP_ID%", chapterId)
                .Replace("%DIFFICULTY%", ((int)difficulty).ToString()),
                NetworkHandler.HTTP_METHOD_GET)
            {
                // Server errors are not shown. The failure callback only ends the wait, so a
                // failed request leaves the map and cache as they were.
                dontShowError = true
            },
            (JSONNode responseJSONNode) =>
            {
                // Inserts into the nested cache: a new inner dictionary for an unknown group, a
                // replacement for a difficulty already present, or an added difficulty otherwise.
                // Repeated requests for the same pair therefore never throw on duplicate keys.
                if (!MainGameController.RunningGame.dict_MapGroup.ContainsKey(chapterId))
                {
                    var tempDict = new Dictionary<ChapterDifficulty, ChapterData>();
                    tempDict.Add(difficulty,
                        new ChapterData(responseJSONNode, int.Parse(chapterId), difficulty));
                    var tEmpData = new ChapterData(responseJSONNode, int.Parse(chapterId), difficulty);
                    MainGameController.RunningGame.dict_MapGroup.Add(chapterId, tempDict);
                }
                else
                {
                    if (MainGameController.RunningGame.dict_MapGroup[chapterId].ContainsKey(difficulty))
                    {
                        MainGameController.RunningGame.dict_MapGroup[chapterId][difficulty] =
                            new ChapterData(responseJSONNode, int.Parse(chapterId), difficulty);
                    }
                    else
                    {
                        MainGameController.RunningGame.dict_MapGroup[chapterId].Add(difficulty,
                            new ChapterData(responseJSONNode, int.Parse(chapterId), difficulty));
                    }
                }

                // The map is loaded only on success, and only after the data has been cached.
                mapGroup = MainGameController.RunningGame.dict_MapGroup;
                MainSceneController.LoadGroupMap(chapterId, difficulty, PagesManagerLayerMaskColor.Black);
                wait = false;
            },
            (www, error) => { wait = false; });

        // Polls once per frame end until one of the callbacks runs.
        while (wait)
        {
            yield return eof;
        }

        Utility.hideHalfLoadingIndicator();
    }
}
