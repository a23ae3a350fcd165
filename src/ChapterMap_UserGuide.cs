/*
 * Runs the tutorial chapter map. It marks stage icons cleared, current or locked from the guide
 * manager's finished-battle count, puts a leader cursor and tap finger on the current icon, and
 * fetches and shows a story for the step just reached. Selecting an allowed icon prepares and
 * starts a battle and posts a tutorial log. After a delay it fades the map and switches to the
 * tutorial match scene. The shared coroutine field and _isChangingScene keep that transition from
 * starting twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class ChapterMap_UserGuide : ChapterMap
{

    [SerializeField]
    private GameObject _image;
    [SerializeField]
    private UILabel _battleNameLabel;
    [SerializeField]
    private GameObject _firstBattlePoint;
    [SerializeField]
    private GameObject _blockMaskObj;
    [SerializeField]
    private UISprite _blackSprite;

    /// <summary>
    /// Holds the pending enterBattleAfterDelay routine. Non-null blocks further icon selections,
    /// and it is the routine SkipTitle cuts short.
    /// </summary>
    private Coroutine coroutine;
    /// <summary>
    /// Set once the scene switch is committed, by SkipTitle or partway through
    /// enterBattleAfterDelay, so SkipTitle cannot restart the transition.
    /// </summary>
    private bool _isChangingScene = false;

    private Transform MenuPanel;
    private Transform ScrollView;

    public override void pageSignature() { this.signature = PageSignature.ChapterMap; }

    public override void Awake()
    {
        base.Awake();
        isRootPage = true;
        startupUIMode = NavBar.NavBarMode._6FullScreen;
        ChapterId = "900";

        // Passing true includes inactive icons, so every icon under the panel is collected; list
        // order is the order updateMapContent compares against the finished-battle count.
        _stageIcons.AddRange(_stageSelectionPanel.GetComponentsInChildren<StageSelectionIcon>(true));
        MenuPanel = transform.Find("MenuPanel");
        ScrollView = transform.Find("Scroll View");
        string lanString = Config.Language;
        // For these language codes each direct child of _image is turned -90 degrees about Z;
        // other languages keep the authored rotation.
        if (lanString == "zh" || lanString == "cn" || lanString == "jp")
        {
            for (int i = 0; i < _image.transform.childCount; i++)
            {
                _image.transform.GetChild(i).localRotation = Quaternion.Euler(0, 0, -90);
            }
        }
    }



    // Use this for initialization
    public override void Start()
    {
        SceneLoading.Close();
        // Sends the first battle point through the same gate as a tap, so nothing starts unless
        // that icon passes the checks in OnStageIconSelected.
        OnStageIconSelected(_firstBattlePoint);
    }

    /// <summary>
    /// Assigns status by list position: with FinishedBattleCount 2, icons 0 and 1 become cleared,
    /// icon 2 current and the rest locked; a count at or above the icon count leaves no icon
    /// current.
    /// </summary>
    public void updateMapContent()
    {
        int finishedBattleCount = UserGuideManager.CurrentGuideManager.FinishedBattleCount;
        int i = 0;
        foreach (StageSelectionIcon _icon in _stageIcons)
        {
            _icon.gameObject.SetActive(true);
            if (i < finishedBattleCount)
            {
                _icon.Status = StageSelectionStatus.StatusCleared;
            }
            else if (i == finishedBattleCount)
            {
                _icon.Status = StageSelectionStatus.StatusCurrent;
                // The cursor is built only once per icon, so repeated calls do not stack leaders;
                // the tap finger moves to the same icon with render order 2 against the leader's
                // 1.
                if (_icon._currentStageCursorObj == null)
                {
                    GameObject _leader = InsTeamLeader();
                    Utility.ResetRenderOrder(_leader, 1, true);
                    _leader.transform.parent = _icon.gameObject.transform;
                    _leader.transform.localScale = Vector3.one;
                    _leader.transform.localPosition = new Vector2(0f, 40f);
                    _icon._currentStageCursorObj = _leader;
                    _tapFinger.SetActive(true);
                    _tapFinger.transform.parent = _icon.gameObject.transform;
                    _tapFinger.transform.localPosition = new Vector3(0, 0, 0);
                    Utility.ResetRenderOrder(_tapFinger, 2, true);
                }
            }
            else
            {
                _icon.Status = StageSelectionStatus.StatusLocked;
            }
            i++;
        }

        StartCoroutine(loadStory());

    }

    /// <summary>
    /// Does nothing before the first battle is finished; counts 1, 2 and 3 map to story ids 54, 55
    /// and 56. The loop polls each frame until either callback clears wait, so a failed request
    /// still ends the wait, with storyTalk left null and no story shown.
    /// </summary>
    protected IEnumerator loadStory()
    {
        int finishedBattleCount = UserGuideManager.CurrentGuideManager.FinishedBattleCount;
        if (finishedBattleCount > 0)
        {
            string battleId = "";
            switch (finishedBattleCount)
            {
                case 1:
                    battleId = "54";
                    break;
                case 2:
                    battleId = "55";
                    break;
                case 3:
                    battleId = "56";
                    break;
            }
            JSONNode storyTalk = null;
            if (storyTalk == null)
            {
                Utility.showLoadingIndicator(false, 0.5f);
                bool wait = true;
                APIRequest request = new APIRequest("story/" + battleId, NetworkHandler.HTTP_METHOD_GET);
                request.name = battleId;
                APIRequester.Instance.SendAPIRequestWithResponse(request, (response =>
                {
                    storyTalk = response["story"];
                    wait = false;
                }), ((www, apiError) =>
                {
                    wait = false;
                }), null, 10f, false);

                while (wait)
                    yield return null;

            }
            // Reached on success and error alike, so the block mask and loading indicator are
            // always released.
            _blockMaskObj.SetActive(false);

            Utility.hideHalfLoadingIndicator();
            if (storyTalk != null)
            {
                storyPlayer.ConfigForMenu();
                storyPlayer.Show(storyTalk);
            }


        }
    }

    /// <summary>
    /// Acts only while a transition is pending: it replaces the remaining wait with 0.5 s, so the
    /// scene change comes 1.25 s later including the fade, instead of up to 5 s after selection.
    /// </summary>
    public void SkipTitle()
    {
        if (_isChangingScene) return;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            _isChangingScene = true;
            coroutine = StartCoroutine(enterBattleAfterDelay(0.5f));
        }
    }


    public void OnStageIconSelected(GameObject _g)
    {
        // An icon named 990 that is not yet cleared is allowed; any other icon must have current
        // status, or the tap is ignored.
        if (_g.name != "990" || _g.GetComponent<StageSelectionIcon>().Status == StageSelectionStatus.StatusCleared)
        {
            if (_g.GetComponent<StageSelectionIcon>().Status != StageSelectionStatus.StatusCurrent)
            {
                return;
            }
        }
        if (coroutine == null)
        {
            blackMask.alpha = 1f;
            string str = _g.name;
            if (str != null)
            {
                if (str == "990")
                {
                    UILocalize.Set(_battleNameLabel, "map_prologue_1");
                }
                else if (str == "991")
                {
                    UILocalize.Set(_battleNameLabel, "map_prologue_2");
                }
                else if (str == "992")
                {
                    UILocalize.Set(_battleNameLabel, "map_prologue_3");
                }
                else if (str == "993")
                {
                    UILocalize.Set(_battleNameLabel, "map_prologue_4");
                }
            }
            // The icon name becomes the battle id. The 4.25 s wait plus the 0.75 s fade puts the
            // scene switch 5 s after selection.
            GameEngine_Battle.BattleManager.PrepareBattle(new GameEngine_Battle.BattleObject(str));
            GameEngine_Battle.BattleManager.StartBattle();
            GuildLog(str);
            coroutine = StartCoroutine(enterBattleAfterDelay(4.25f));
        }
    }

    private static void GuildLog(string battleId)
    {
        Hashtable hashTable = new Hashtable();
        hashTable["action"] = "tutorial-step";
        // For icon 991 the logged data is 991-start.
        hashTable["data"] = string.Format("{0}-start", battleId);
        APIRequest.APICall(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, hashTable);
    }

    IEnumerator enterBattleAfterDelay(float delay)
    {
        if (blackMask.transform.parent != null) blackMask.transform.parent = null;

        yield return new WaitForSeconds(delay);
        _isChangingScene = true;
        // Fades _image to transparent over 0.75 s; the matching wait lets the fade finish before
        // the screen goes black and the load starts.
        TweenAlpha.Begin(_image.gameObject, 0.75f, 0);
        yield return new WaitForSeconds(0.75f);
        SceneLoading.ShowFullBlack();
        MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_LinkMatch_UserGuide_v2);
        coroutine = null;
    }

    /// <summary>
    /// Static, so other code can clear the tutorial mask without a map instance; it does nothing
    /// when no object named BlackMask exists.
    /// </summary>
    public static void RemoveBlackTutorialMask()
    {
        GameObject leaderFrame = GameObject.Find("BlackMask");

        if (leaderFrame != null)
            GameObject.Destroy(leaderFrame);
    }
}
