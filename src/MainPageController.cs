using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The main page: the root page shown after login, under the top and bottom bars, with no title
/// animation. Kept for reuse when another root page replaces it. Its event marquee shows the
/// promoted banners (welfare, packages, shop, summon, clock tower ...), each opening its part.
/// </summary>
public class MainPageController : PageControllerBase
{
    public static MainPageController instance;

    public override void pageSignature()
    {
        signature = PageSignature.MainPage;
    }

    public override void Awake()
    {
        instance = this;
        isRootPage = true;
        destroyWhenPop = false;
        startupUIMode = NavBar.NavBarMode._7HiddenTitleOnly;
        startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
        base.Awake();
        WireEntry(stageEntry, OpenStageMap);
        WireEntry(exploreEntry, OpenExplore);
        WireEntry(deathMatchEntry, () => OpenDeathMatch(0));
        WireEntry(pvpTowerEntry, OpenPVPTower);
        WireEntry(petEventEntry, OpenPetEvents);
        WireEntry(carnivalEntry, OpenCarnival);
        WireEntry(moraEntry, OpenMora);
        WireEntry(subspaceEntry, OpenSubspace);
        WireEntry(questEntry, OpenQuests);
        WireEntry(consecutiveEntry, OpenConsecutiveEvent);
        WireEntry(exchangeEntry, OpenExchange);
        WireEntry(wheelEntry, OpenWheel);
        WireEntry(companionEntry, OnCompanionEntryClick);
    }

    static void WireEntry(UIWidget entry, System.Action open)
    {
        if (entry != null)
        {
            UIEventListener.Get(entry.gameObject).onClick = go => open();
        }
    }

    #region PvP entries
    /// <summary>The main page's death-match and PvP-tower entries.</summary>
    public UIWidget deathMatchEntry;
    public UIWidget pvpTowerEntry;

    /// <summary>
    /// Asks for the death-match season (phase, timetable, own record and teams) and then pushes
    /// the death-match page (Prefabs/Pages/DeathMatchMainPage) opening on tab (0 battle,
    /// 1 leaderboard, 2 shop).
    /// </summary>
    public void OpenDeathMatch(int tab)
    {
        DeathMatchManager.instance.GetSeasonInfo(json =>
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/Pages/DeathMatchMainPage") as GameObject);
            go.name = "DeathMatchMainPage";
            DeathMatchMainPage page = go.GetComponent<DeathMatchMainPage>();
            page.UpdateStartIndex(tab);
            PagesManager.Instance.PushNewNavPageLayer(page);
        });
    }

    /// <summary>
    /// Asks for the player's PvP-tower run (pet pool, team, rooms) and then pushes the tower's
    /// member selection page (Prefabs/Pages/PVPTowerMemberSelectionPage), which enters the tower.
    /// </summary>
    public void OpenPVPTower()
    {
        APIRequest.APICall(APIPath.PVPTower_GetDetail, NetworkHandler.HTTP_METHOD_GET, null, json =>
        {
            PVPTowerManager.instance.ImportTowerData(json);
            GameObject go = Instantiate(Resources.Load("Prefabs/Pages/PVPTowerMemberSelectionPage") as GameObject);
            go.name = "PVPTowerMemberSelectionPage";
            PagesManager.Instance.PushNewNavPageLayer(go.GetComponent<PVPTowerMemberSelectionPage>());
        });
    }
    #endregion

    /// <summary>The main page's explore entry.</summary>
    public UIWidget exploreEntry;

    /// <summary>
    /// Asks for the player's explore quests (keyed by quest id, with the refreshes done since the
    /// last guaranteed reward) and then pushes the explore page (Prefabs/Pages/ExploreMainPage)
    /// showing them.
    /// </summary>
    public void OpenExplore()
    {
        APIRequest.APICall(APIPath.GetUserExploreQuests, NetworkHandler.HTTP_METHOD_GET, null, json =>
        {
            MainGameController game = MainGameController.RunningGame;
            game.dict_PlayerExploreQuest = new Dictionary<string, ExploreQuestData>();
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> quest in json["user_explore_quest_list"].JSONDict)
            {
                game.dict_PlayerExploreQuest.Add(quest.Key, new ExploreQuestData(quest.Value));
            }
            if (json["guaranteed_count"] != null)
            {
                game.exploreGuaranteedCount = json["guaranteed_count"].AsInt;
            }
            GameObject go = Instantiate(Resources.Load("Prefabs/Pages/ExploreMainPage") as GameObject);
            go.name = "ExploreMainPage";
            ExploreMainPage page = go.GetComponent<ExploreMainPage>();
            PagesManager.Instance.PushNewNavPageLayer(page);
            page.SetData();
        });
    }

    /// <summary>
    /// The stage entry opens the story map at the player's current chapter: the one after the
    /// last completed chapter, no further than the final group.
    /// </summary>
    public void OpenStageMap()
    {
        Newtonsoft.Json.Linq.JToken completed = MainGameController.RunningGame.playerInfo.MetaNode["completed_chapter"];
        int chapter = (completed != null ? completed.ToObject<int>() : 0) + 1;
        int finalGroup = ServerSettingManager.Instance.finalGroupId;
        if (finalGroup > 0 && chapter > finalGroup)
        {
            chapter = finalGroup;
        }
        MainSceneController.LoadGroupMap(chapter.ToString(), ChapterDifficulty.Normal, PagesManagerLayerMaskColor.Black);
    }

    public override void didAppear()
    {
        base.didAppear();
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.currentPage = MenuPageEnum.Main;
        }
        UpdateEventEntries();
        if (!bannersLoaded)
        {
            bannersLoaded = true;
            LoadEventBanners();
            ShowDailySignIn();
            StartOnlineRewards();
        }
    }

    /// <summary>
    /// After login, shows the daily sign-in of the player's record when today's reward is still
    /// to claim; the popup claims it.
    /// </summary>
    public void ShowDailySignIn()
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        SignInRecord record = player != null ? player.playerDailySignInRecord : null;
        SignInEventData signIn;
        if (record == null || string.IsNullOrEmpty(record.signID) || !record.canSign(GameTime.Instance.ServerTime)
            || !ServerSettingManager.Instance.dict_AllSignInEventInfo.TryGetValue(record.signID, out signIn))
        {
            return;
        }
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/DailySignIn/DailySignInPopup") as GameObject);
        go.GetComponent<DailySignInPopup>().importSigninData(signIn, record.count);
    }

    #region Event entries
    /// <summary>One entry per kind of event, shown while its settings say one runs.</summary>
    public UIWidget petEventEntry;
    public UIWidget carnivalEntry;
    public UIWidget moraEntry;
    public UIWidget subspaceEntry;
    public UIWidget consecutiveEntry;
    public UIWidget exchangeEntry;
    public UIWidget wheelEntry;

    /// <summary>Shows the entry of each event kind that runs now and hides the others.</summary>
    public void UpdateEventEntries()
    {
        ShowEntry(petEventEntry, EventManager.CurrentEventId() != -1);
        ShowEntry(carnivalEntry, CarnivalManager.instance.IsOpen());
        ShowEntry(moraEntry, EventMoraManager.CurrentEventId() != -1);
        ShowEntry(subspaceEntry, SubspaceManager.CurrentSubspaceId() != -1);
        ShowEntry(consecutiveEntry, !string.IsNullOrEmpty(ConsecutiveEventManager.getCurrentEvent().id));
        ShowEntry(exchangeEntry, ExchangePage.CurrentEvent() != null);
        ShowEntry(wheelEntry, !string.IsNullOrEmpty(WheelEventManager.Instance.GetCurrentEvent().id));
    }

    static void ShowEntry(UIWidget entry, bool running)
    {
        if (entry != null)
        {
            entry.gameObject.SetActive(running);
        }
    }

    /// <summary>
    /// Pushes the list of running pet events (EventHolidayPage, which lists them as it wakes);
    /// its cells show the player's record of each, so those are asked for first.
    /// </summary>
    public void OpenPetEvents()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(LoadPetEventsAndPush());
    }

    IEnumerator LoadPetEventsAndPush()
    {
        long now = GameTime.Instance.ServerUnixForCountDown;
        foreach (EventSetting setting in EventManager.Instance.EventSettings.Values)
        {
            if (now > setting.startTime && now < setting.endTime)
            {
                int eventId = setting.id;
                APIRequest.APICall(APIPath.GetUserEventData, NetworkHandler.HTTP_METHOD_GET, new Hashtable { { "eventId", eventId } },
                    json => EventManager.Instance.UpdateUserEventData(eventId, json["pet_event_user"]));
            }
        }
        yield return APIRequester.WaitAPIFinish();
        PushPage<EventHolidayPage>("Prefabs/Pages/EventHolidayPage");
    }

    /// <summary>
    /// Pushes the carnival's main page once its shop's purchase record is in, as the page's
    /// mini shop and the full shop read it.
    /// </summary>
    public void OpenCarnival()
    {
        if (!CarnivalManager.instance.IsOpen())
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(LoadCarnivalAndPush());
    }

    IEnumerator LoadCarnivalAndPush()
    {
        CarnivalManager.instance.GetPurchaseRecord();
        yield return APIRequester.WaitAPIFinish();
        PushPage<CarnivalMainPage>("Prefabs/Pages/CarnivalMainPage");
    }

    /// <summary>Pushes the running Mora event's main page once the player's record (energy) is in.</summary>
    public void OpenMora()
    {
        if (EventMoraManager.CurrentEventId() == -1)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(LoadMoraAndPush());
    }

    IEnumerator LoadMoraAndPush()
    {
        APIRequest.APICall(APIPath.GetUserEventData, NetworkHandler.HTTP_METHOD_GET, new Hashtable { { "eventId", EventMoraManager.CurrentEventId() } },
            json => EventMoraManager.Instance.UpdateUserEventData(json["pet_event_user"]));
        yield return APIRequester.WaitAPIFinish();
        PushPage<EventMoraMainPage>("Prefabs/Pages/EventMoraMainPage");
    }

    /// <summary>Pushes the running subspace event's story map, on its Normal difficulty.</summary>
    public void OpenSubspace()
    {
        if (SubspaceManager.CurrentSubspaceId() == -1)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        PushPage<SubspaceStoryMapPage>("Prefabs/Pages/SubspaceStoryMapPage").currentDifficulty = SubspaceDifficulty.Normal;
    }

    /// <summary>Pushes the running consecutive (top-up) event's page once the player's progress is in.</summary>
    public void OpenConsecutiveEvent()
    {
        if (string.IsNullOrEmpty(ConsecutiveEventManager.getCurrentEvent().id))
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(LoadConsecutiveEventAndPush());
    }

    IEnumerator LoadConsecutiveEventAndPush()
    {
        yield return StartCoroutine(ConsecutiveEventManager.QueryUserProgress());
        PushPage<ConsecutiveEventPage>("Prefabs/Pages/ConsecutiveEventPage");
    }

    /// <summary>
    /// Asks for the player's record of the running exchange event's offers (bought counts and
    /// status) and then pushes the exchange page listing them.
    /// </summary>
    public void OpenExchange()
    {
        ExchangeItemSetting setting = ExchangePage.CurrentEvent();
        if (setting == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        APIRequest.APICall(APIPath.GetCollectAndExchangeEventRecord, NetworkHandler.HTTP_METHOD_GET,
            new Hashtable { { "event_id", setting.ExchangeSettings.EventId } }, json =>
            {
                ExchangePage.ApplyUserRecord(json["user_record"]);
                PushPage<ExchangePage>("Prefabs/Pages/ExchangePage").Setup(setting);
            });
    }

    /// <summary>
    /// Asks for the player's record of the running wheel event's wheel (chips, coins, free draws)
    /// and then pushes the wheel page.
    /// </summary>
    public void OpenWheel()
    {
        WheelEventSetting wheelEvent = WheelEventManager.Instance.GetCurrentEvent();
        if (string.IsNullOrEmpty(wheelEvent.id))
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        WheelService.instance.QueryUserRecord(wheelEvent.wheelType).Subscribe(record =>
        {
            MainGameController.RunningGame.playerInfo.WheelRecord.Update(record);
            PushPage<WheelPage>("Prefabs/Pages/WheelPage").Setup(wheelEvent);
        }, error => { });
    }

    static T PushPage<T>(string prefab) where T : PageControllerBase
    {
        GameObject go = Instantiate(Resources.Load(prefab) as GameObject);
        go.name = typeof(T).Name;
        T page = go.GetComponent<T>();
        PagesManager.Instance.PushNewNavPageLayer(page);
        return page;
    }
    #endregion

    #region Quests
    /// <summary>The main page's quest entry.</summary>
    public UIWidget questEntry;

    /// <summary>
    /// Fetches the daily quests, achievements, event quests and activity score one after another,
    /// then pushes the quest page (Prefabs/Pages/MissionMainPage).
    /// </summary>
    public void OpenQuests()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        StartCoroutine(LoadQuestsAndPush());
    }

    IEnumerator LoadQuestsAndPush()
    {
        yield return StartCoroutine(ManagerQuest.Instance.RefreshQuestDataProcess());
        PushPage<MissionMainPage>("Prefabs/Pages/MissionMainPage");
    }
    #endregion

    #region Event marquee
    /// <summary>The banner carousel of the running events; a tap on a banner opens its part of the game.</summary>
    public MainPageEventMarquee eventMarquee;
    bool bannersLoaded;

    /// <summary>
    /// Asks for the promoted banners (APIPath.GetBattleBanner: a list, or "banners") and shows
    /// those whose time window has not ended, in the server's order, from the first.
    /// </summary>
    public void LoadEventBanners()
    {
        APIRequest request = new APIRequest(APIPath.GetBattleBanner, NetworkHandler.HTTP_METHOD_GET, null);
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, response =>
        {
            if (this == null || eventMarquee == null)
            {
                return;
            }
            eventMarquee.Clear();
            long now = GameTime.Instance.ServerUnixForCountDown;
            JSONNode list = response["banners"] != null ? response["banners"] : response;
            foreach (JSONNode node in list.Childs)
            {
                BattleBannerSetting banner = new BattleBannerSetting(node);
                if (banner.event_end_time >= now)
                {
                    eventMarquee.Add(banner);
                }
            }
            eventMarquee.pointsGrid.Reposition();
            eventMarquee.Show(0, false);
        }, (www, error) => { }, null, 10f, true);
    }
    #endregion

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Companion pages
    /// <summary>
    /// Pushes the training room of companion (CompanionTrainingPage, prefab
    /// Prefabs/Pages/CompanionPage); a companion the player does not own opens nothing.
    /// </summary>
    public void OpenCompanionTrain(CompanionSetting companion)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Pages/CompanionPage") as GameObject);
        go.name = "CompanionPage";
        CompanionTrainingPage page = go.GetComponent<CompanionTrainingPage>();
        if (page == null || !page.Setup(companion))
        {
            Destroy(go);
            return;
        }
        PagesManager.Instance.PushNewNavPageLayer(page);
    }

    /// <summary>
    /// Offers the gift items (CompanionItemSetting) the player holds, one button each named by
    /// item id; a tap gives one of it to companion (its loyalty and skill points rise as the
    /// server answers).
    /// </summary>
    public void OpenGiveGiftPage(CompanionSetting companion)
    {
        UIAlert alert = UIAlert.create(Localization.Get("CompanionGift"), companion.name);
        PlayerData player = MainGameController.RunningGame.playerInfo;
        foreach (CompanionItemSetting gift in InfoManagerOf<CompanionItemSetting>.instance.InfoMap.Values)
        {
            ItemData item;
            if (!player.itemDict.TryGetValue(gift.id, out item) || item.ItemQTY < 1)
            {
                continue;
            }
            string itemId = gift.id;
            alert.AddButton(UIAlert.ConfirmButtonTemplate, item.ItemName + " x" + item.ItemQTY, () =>
                CompanionManager.Instance.SentGift(companion.id, itemId, 1).CatchIgnore().Subscribe()).gameObject.name = itemId;
        }
        alert.AddButton(UIAlert.CloseButtonTemplate, Localization.Get("close"), null);
        alert.Show();
    }

    /// <summary>
    /// Shows the skill popup of companion (CompanionUpgradeSkillPopup); one without skill settings
    /// shows nothing.
    /// </summary>
    public void OpenCompanionSkillPage(CompanionSetting companion)
    {
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Companion/CompanionUpgradeSkillPopup") as GameObject, false);
        CompanionUpgradeSkillPopup popup = go != null ? go.GetComponent<CompanionUpgradeSkillPopup>() : null;
        if (popup != null && !popup.Setup(companion))
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Pushes the episode list of companion (EpisodeMainPage); a companion with three or more
    /// episodes gets the three-episode layout.
    /// </summary>
    public void SwitchEpisodeGalleryViewPage(CompanionSetting companion)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Pages/EpisodeMainPage") as GameObject);
        go.name = "EpisodeMainPage";
        EpisodeMainPage page = go.GetComponent<EpisodeMainPage>();
        Dictionary<int, List<CompanionAnimationSetting>> episodes;
        bool threeEpisodes = CompanionManager.Instance.CompanionAnimationSetting.TryGetValue(companion.id, out episodes) && episodes.Count >= 3;
        page.Init(companion, threeEpisodes);
        PagesManager.Instance.PushNewNavPageLayer(page);
    }

    /// <summary>
    /// The companion entry: the training room of the first companion (by id) the player has. With
    /// none yet, the first active one whose unlock criteria are all met is unlocked first.
    /// </summary>
    public void OnCompanionEntryClick()
    {
        CompanionManager manager = CompanionManager.Instance;
        List<CompanionSetting> companions = manager.CompanionSettings.Values.Where(c => c.active).OrderBy(c => c.id).ToList();
        int owned = companions.FindIndex(c => manager.UserCompanions.ContainsKey(c.id));
        if (owned >= 0)
        {
            OpenCompanionTrain(companions[owned]);
            return;
        }
        int unlockable = companions.FindIndex(c => c.GetCriterias().TrueForAll(x => x.IsCompleted()));
        if (unlockable >= 0)
        {
            CompanionSetting companion = companions[unlockable];
            manager.UnlockCompanion(companion.id).CatchIgnore().Subscribe(ok => OpenCompanionTrain(companion));
            return;
        }
        PopupAlert.ShowAlertMessage(Localization.Get("CompanionLocked"), 2f, "ff0000", 10002, false);
    }
    #endregion

    #region Clock tower, online rewards, tutorial
    [SerializeField]
    private GameObject _prefabClockTower;

    /// <summary>The clock tower chapter page (Prefabs/Pages/ClockTowerChapter unless set).</summary>
    public GameObject prefabClockTower
    {
        get
        {
            if (_prefabClockTower == null)
            {
                _prefabClockTower = Resources.Load("Prefabs/Pages/ClockTowerChapter") as GameObject;
            }
            return _prefabClockTower;
        }
    }

    /// <summary>One button per running online-reward event, in order; spare buttons hide.</summary>
    public List<OnlineRewardBtn> onlineRewardBtns = new List<OnlineRewardBtn>();

    /// <summary>The active online-reward events with a step left, in the buttons' order.</summary>
    List<OnlineRewardEventSetting> ShownOnlineRewards()
    {
        List<OnlineRewardEventSetting> shown = new List<OnlineRewardEventSetting>();
        foreach (OnlineRewardEventSetting setting in InfoManagerOf<OnlineRewardEventSetting>.instance.InfoMap.Values)
        {
            if (setting.IsEventActive() && setting.step_id_list != null
                && OnlineRewardManager.instance.GetEventStatus(setting.event_id).completedStep < setting.step_id_list.Length)
            {
                shown.Add(setting);
            }
        }
        return shown;
    }

    /// <summary>
    /// The chat connection tells how long the player has been online for each running
    /// online-reward event (its register answer), so it is kept while one runs.
    /// </summary>
    void StartOnlineRewards()
    {
        UpdateOnlineRewardBtns();
        if (ShownOnlineRewards().Count > 0)
        {
            ChatSocket.Instance.Register();
        }
    }

    /// <summary>
    /// A tap on an online-reward button claims its event's next step once the player has been
    /// online long enough (the reward comes back over the chat socket); before that it tells the
    /// time left.
    /// </summary>
    public void OnClick_OnlineReward(OnlineRewardBtn btn)
    {
        int index = onlineRewardBtns.IndexOf(btn);
        List<OnlineRewardEventSetting> shown = ShownOnlineRewards();
        if (index < 0 || index >= shown.Count)
        {
            return;
        }
        OnlineRewardEventSetting setting = shown[index];
        System.TimeSpan left = setting.GetNextRewardTime() - GameTime.Instance.ServerTimeUTC;
        if (left > System.TimeSpan.Zero)
        {
            PopupAlert.ShowAlertMessage(Utility.TimeLeftString((long)left.TotalSeconds), 1.5f, "FFFFFFFF", 10002, false);
            return;
        }
        int step = OnlineRewardManager.instance.GetEventStatus(setting.event_id).completedStep;
        OnlineRewardManager.instance.ClaimOnlineReward(setting.event_id, setting.step_id_list[step]);
    }

    /// <summary>
    /// Shows, for each active online-reward event with a step left, the first reward of its next
    /// step (reward_list is keyed by step id).
    /// </summary>
    public void UpdateOnlineRewardBtns()
    {
        int shown = 0;
        foreach (OnlineRewardEventSetting setting in ShownOnlineRewards())
        {
            if (shown >= onlineRewardBtns.Count)
            {
                break;
            }
            OnlineEventStatus status = OnlineRewardManager.instance.GetEventStatus(setting.event_id);
            OnlineRewardBtn btn = onlineRewardBtns[shown++];
            btn.gameObject.SetActive(true);
            RewardData[] rewards;
            string step = setting.step_id_list[status.completedStep].ToString();
            if (btn.rewardIcon != null && setting.reward_list != null && setting.reward_list.TryGetValue(step, out rewards) && rewards.Length > 0)
            {
                btn.rewardIcon.SetupRewardData(rewards[0]);
            }
        }
        for (int i = shown; i < onlineRewardBtns.Count; i++)
        {
            if (onlineRewardBtns[i] != null) onlineRewardBtns[i].gameObject.SetActive(false);
        }
    }

    /// <summary>The main page's stage entry and companion entry, the targets of its tutorial steps.</summary>
    public UIWidget stageEntry;

    public UIWidget companionEntry;

    /// <summary>
    /// While the main page is shown, points the tutorial finger at the entry that the current
    /// step goes through: the stages before the first battle, the companions for companion steps.
    /// </summary>
    public void CheckTutorialFinger()
    {
        if (MainSceneController.Instance == null || MainSceneController.Instance.currentPage != MenuPageEnum.Main || pageManager == null)
        {
            return;
        }
        UIWidget target = null;
        switch (TutorialManager.CurrentTutorial.CurrentTutorialStep())
        {
            case TutorialStepID.PreStageBattle1:
            case TutorialStepID.ProStageBattle1:
            case TutorialStepID.Stage1Battle1:
                target = stageEntry;
                break;
            case TutorialStepID.CompanionUnlocked:
            case TutorialStepID.CompanionGiftSent:
            case TutorialStepID.CompanionSkillUp:
            case TutorialStepID.CompanionAnimationUnlocked:
            case TutorialStepID.CompanionAnimationCriteriaView:
            case TutorialStepID.CompanionTrainItemUsed:
                target = companionEntry;
                break;
        }
        if (target != null)
        {
            pageManager.TutorialControl.ShowFingerOnTarget(target, TutorialManager.TutorialMode.Forcibly);
        }
    }
    #endregion
}
