/*
 * Builds one clock tower stage list as a grid of cells from a coroutine, which first fills the
 * shared map-group cache when the chapter is not there. Start and each tab tap launch ShowStages,
 * and currentType records the latest request. A coroutine that finishes after a newer tab was
 * chosen still caches its chapter but skips drawing. Banner textures are created as their stages
 * are shown, are kept by file path and are destroyed with the page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clock tower: the stages of chapter 997 (daily) or 998 (episode) as EventStageCells, one
/// list at a time. The chapters are fetched like the story map's (APIPath.MapGroup, Normal) and
/// kept in MainGameController.dict_MapGroup; the banners load once into bannerDict.
/// </summary>
public class ClockTowerChapter : PageControllerBase
{
    /// <summary>
    /// These ids fill %GROUP_ID% of the request and are also passed through int.Parse as the
    /// ChapterData groupId, so they must stay numeric.
    /// </summary>
    public const string DailyChapterId = "997";
    public const string EpisodeChapterId = "998";

    /// <summary>
    /// Keyed by banner file path; this page creates each texture once and destroys them all in
    /// OnDestroy.
    /// </summary>
    public Dictionary<string, Texture2D> bannerDict = new Dictionary<string, Texture2D>();

    public GameObject prefabStageCell;
    public UIGrid grid;
    public UIScrollView scrollView;

    /// <summary>
    /// The tab asked for last; ShowStages compares with it after its fetch to decide whether to
    /// draw.
    /// </summary>
    ClockTowerChapterType currentType = ClockTowerChapterType.DailyStage;

    public override void pageSignature()
    {
        signature = PageSignature.ClockTowerChapter;
    }

    public override void Awake()
    {
        base.Awake();
        title = Localization.Get("clockTower");
    }

    public override void Start()
    {
        base.Start();
        StartCoroutine(ShowStages(currentType));
    }

    public void OnClickDailyTab()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(ShowStages(ClockTowerChapterType.DailyStage));
    }

    public void OnClickEpisodeTab()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(ShowStages(ClockTowerChapterType.EpisodeStage));
    }

    static string ChapterIdOf(ClockTowerChapterType type)
    {
        return type == ClockTowerChapterType.DailyStage ? DailyChapterId : EpisodeChapterId;
    }

    /// <summary>
    /// Fetches the chapter unless it is cached, then rebuilds the cells. A failed fetch leaves the
    /// list empty.
    /// </summary>
    IEnumerator ShowStages(ClockTowerChapterType type)
    {
        currentType = type;
        string chapterId = ChapterIdOf(type);
        Dictionary<string, Dictionary<ChapterDifficulty, ChapterData>> mapGroup = MainGameController.RunningGame.dict_MapGroup;
        // A fetch is needed unless both the chapter entry and its Normal difficulty are cached; a
        // chapter cached with only other difficulties is fetched again.
        if (!mapGroup.ContainsKey(chapterId) || !mapGroup[chapterId].ContainsKey(ChapterDifficulty.Normal))
        {
            // Either callback clears this, so the loop below ends on success or error; on error
            // nothing is stored, and the lookup after it finds no chapter and leaves the grid
            // empty.
            bool wait = true;
            Utility.showLoadingIndicator();
            APIRequest req = new APIRequest(APIPath.MapGroup.Replace("%GROUP_ID%", chapterId).Replace("%DIFFICULTY%", ((int)ChapterDifficulty.Normal).ToString()), NetworkHandler.HTTP_METHOD_GET);
            APIRequester.Instance.SendAPIRequestWithResponse(req, response =>
            {
                // An existing entry is kept, so other difficulties cached for this chapter
                // survive.
                if (!mapGroup.ContainsKey(chapterId))
                {
                    mapGroup[chapterId] = new Dictionary<ChapterDifficulty, ChapterData>();
                }
                mapGroup[chapterId][ChapterDifficulty.Normal] = new ChapterData(response, int.Parse(chapterId), ChapterDifficulty.Normal);
                wait = false;
            }, (www, apiError) =>
            {
                wait = false;
            });
            while (wait)
            {
                yield return null;
            }
            Utility.hideHalfLoadingIndicator();
        }
        // Another tab may have been chosen while waiting.
        if (currentType != type)
        {
            yield break;
        }
        // The old cells go only after the fetch and the tab check, so the previous list stays on
        // screen while loading.
        Utility.DestroyChildren(grid.transform);
        ChapterData chapter;
        if (mapGroup.ContainsKey(chapterId) && mapGroup[chapterId].TryGetValue(ChapterDifficulty.Normal, out chapter))
        {
            foreach (StageObject stage in chapter.StageList)
            {
                // LoadBanner skips empty and already loaded paths, so switching tabs again creates
                // no new textures.
                LoadBanner(stage.BannerFilePath);
                GameObject go = Instantiate(prefabStageCell, grid.transform);
                go.transform.localScale = Vector3.one;
                go.SetActive(true);
                EventStageCell cell = go.GetComponent<EventStageCell>();
                cell.clockTower = this;
                cell.StageType = type;
                cell.ImportStage(stage);
            }
        }
        grid.Reposition();
        scrollView.ResetPosition();
    }

    void LoadBanner(string path)
    {
        if (string.IsNullOrEmpty(path) || bannerDict.ContainsKey(path))
        {
            return;
        }
        Texture2D texture = AssetsManager.CreateTextureFromDocumentPath(path, TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
        // A banner that fails to load is not stored, so the next showing of that stage tries it
        // again.
        if (texture != null)
        {
            bannerDict[path] = texture;
        }
    }

    void OnDestroy()
    {
        foreach (Texture2D texture in bannerDict.Values)
        {
            if (texture != null)
            {
                Destroy(texture);
            }
        }
        bannerDict.Clear();
    }
}
