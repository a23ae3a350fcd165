using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and holds its running state. The first scene's object: it asks the version
/// route for the system address, loads the system property into ServerSettingManager and the
/// server lists, logs in with the saved login data (registering when none is saved), loads the
/// server's setting tables, fills PlayerData from the login's player (whose pets, gods and items
/// those tables describe), loads the player's own records and switches to the main scene, whose
/// MainSceneController it creates once loaded (a player whose guide is not finished goes to the
/// guide scene first).
/// </summary>
public partial class MainGameController : MonoBehaviour
{
    public static MainGameController RunningGame;

    public PlayerData playerInfo;
    public PagesManager pageManager;
    public RestorePageAction RestorePageAction = new RestorePageAction();
    public Dictionary<string, SubscribeRecord> subscribeRecord = new Dictionary<string, SubscribeRecord>();
    public Dictionary<GameSystemBlocker.BlockedSystemType, GameSystemBlocker> dict_blockSysGuide = new Dictionary<GameSystemBlocker.BlockedSystemType, GameSystemBlocker>();

    [RuntimeInitializeOnLoadMethod]
    static void OnGameStart()
    {
        GameObject go = new GameObject("MainGameController");
        DontDestroyOnLoad(go);
        go.AddComponent<MainGameController>();
        // The co-op lobby connection lives with the game; it is in no room until the player joins one.
        go.AddComponent<CoopLobbySocket>();
    }

    void Awake()
    {
        RunningGame = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    IEnumerator Start()
    {
        SceneLoading.Show();
        yield return StartCoroutine(CheckServer());
        yield return StartCoroutine(LoadSystemProperty());
        yield return StartCoroutine(DownloadAssets());
        yield return StartCoroutine(Login());
        yield return StartCoroutine(LoadGachaSettings());
        yield return StartCoroutine(LoadServerSettings());
        playerInfo = new PlayerData(loginUser);
        yield return StartCoroutine(LoadPlayerRecords());
        // A player whose guide is not finished plays the guide first; its end goes on to the main scene.
        SwitchToLevelAsyncly(playerInfo.IsUserGuideFinished() ? GameSceneLevel.MainGameScene : GameSceneLevel.MainGame_UserGuideScene);
        // The quest answers are taken only once the main scene is there.
        while (MainSceneController.Instance == null)
        {
            yield return null;
        }
        QuestManager.RefreshQuestData();
    }

    IEnumerator CheckServer()
    {
        string url = string.Format("{0}{1}/{2}?version={3}&platform={4}", APIPath.API_PROTO, APIPath.VERSION_DOMAIN, APIPath.API_VERSION, Config.BuildVersion, "Android");
        while (true)
        {
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                if (!string.IsNullOrEmpty(www.text))
                {
                    APIPath.API_SYS_PROPERTY = www.text.Trim();
                }
                if (!APIPath.API_SYS_PROPERTY.EndsWith("/"))
                {
                    APIPath.API_SYS_PROPERTY += "/";
                }
                yield break;
            }
            Utility.Log("version check failed: " + www.error);
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator LoadSystemProperty()
    {
        Hashtable param = new Hashtable();
        param.Add("app", Config.AppVersion);
        param.Add("build", Config.BuildVersion);
        param.Add("lang", Config.Language);
        bool done = false;
        while (!done)
        {
            bool wait = true;
            APIRequest.APICall(APIPath.SystemProperty, NetworkHandler.HTTP_METHOD_GET, param, json =>
            {
                ServerSettingManager.Instance.announcementLink = json["announcement_url"].Value;
                LoadSettings(json["settings"]);
                Config.CurrentSetting[ConfigKey.kSysConfig] = json["settings"];
                ReadPropertyTables(json["settings"]);
                APIRequester.Instance.SetServers(json);
                done = true;
                wait = false;
            }, () => wait = false);
            while (wait)
            {
                yield return null;
            }
            if (!done)
            {
                yield return new WaitForSeconds(1);
            }
        }
    }

    /// <summary>
    /// The landing's asset download (Config.dlAllInLanding): the files of the server's asset list
    /// that are missing or changed, once the player has been told how many, under the loading
    /// screen with the download display (and the download cover once pet pictures are there);
    /// its milestones go to the client log. Zips are unpacked after.
    /// </summary>
    IEnumerator DownloadAssets()
    {
        SceneLoading loading = SceneLoading.Instance;
        if (!Config.dlAllInLanding || loading == null)
        {
            yield break;
        }
        AssetsDownloader downloader = loading.downloader;
        yield return StartCoroutine(downloader.CheckDownload(false));
        if (downloader.dlPaths.Count == 0)
        {
            yield break;
        }
        // The landing's screen is the UI root of its alerts until the main scene has one.
        NGUITools.AddMissingComponent<UIRoot>(loading.gameObject);
        yield return StartCoroutine(downloader.ShowDownloadWarning());
        DownloadDisplay display = NGUITools.AddChild(loading.gameObject, Resources.Load("Prefabs/Pages UI/DownloadDisplay") as GameObject).GetComponent<DownloadDisplay>();
        display.downloader = downloader;
        if (Config.dlWithCover && SceneLoading.WhichPetsExist().Count > 0)
        {
            NGUITools.AddChild(display.gameObject, Resources.Load("Prefabs/Pages UI/DownloadCover") as GameObject).GetComponent<DownloadCover>();
        }
        downloader.downloading = true;
        display.Show();
        StartCoroutine(downloader.StartDowload());
        while (downloader.downloading)
        {
            display.ClientLog(downloader.percent);
            yield return null;
        }
        display.ClientLog(downloader.percent);
        if (Config.dlAllUnzip)
        {
            yield return StartCoroutine(downloader.UnZip());
        }
    }

    /// <summary>
    /// Takes the server's value of each plain setting (numbers, flags, texts, number lists) whose
    /// key is the name of a ServerSettingManager field; the others keep their defaults.
    /// </summary>
    static void LoadSettings(JSONNode settings)
    {
        if (settings == null)
        {
            return;
        }
        ServerSettingManager manager = ServerSettingManager.Instance;
        foreach (System.Reflection.FieldInfo field in typeof(ServerSettingManager).GetFields())
        {
            JSONNode value = settings[field.Name];
            if (value == null)
            {
                continue;
            }
            if (field.FieldType == typeof(int)) field.SetValue(manager, value.AsInt);
            else if (field.FieldType == typeof(float)) field.SetValue(manager, value.AsFloat);
            else if (field.FieldType == typeof(bool)) field.SetValue(manager, value.AsBool);
            else if (field.FieldType == typeof(string)) field.SetValue(manager, value.Value);
            else if (field.FieldType == typeof(int[]))
            {
                List<int> list = new List<int>();
                foreach (JSONNode item in value.Childs) list.Add(item.AsInt);
                field.SetValue(manager, list.ToArray());
            }
        }
        manager.Inited = true;
    }

    /// <summary>
    /// Fills ServerSettingManager.dict_GachaSettings from the gachapon settings route: one
    /// DataDrawMachine per machine node (a list, or an object of nodes), keyed by its id. A failed
    /// request leaves no machines. Then asks for the machines' guarantee points (GachaManager).
    /// </summary>
    IEnumerator LoadGachaSettings()
    {
        Dictionary<int, DataDrawMachine> machines = new Dictionary<int, DataDrawMachine>();
        ServerSettingManager.Instance.dict_GachaSettings = machines;
        bool wait = true;
        APIRequest.APICall(APIPath.GetGachaSettings, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json =>
        {
            foreach (JSONNode node in json.Childs)
            {
                DataDrawMachine machine = new DataDrawMachine(node);
                if (node["id"] != null)
                {
                    machines[machine.MachineID] = machine;
                }
            }
            wait = false;
        }, () => wait = false);
        while (wait)
        {
            yield return null;
        }
        // The machines' guarantee points, in the background.
        APIRequest record = new APIRequest(APIPath.GetGuaranteeRecord, NetworkHandler.HTTP_METHOD_GET, null);
        record.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(record, GachaManager.Instance.UpdateGuaranteeRecord, (www, error) => { }, null, 10f, true);
    }

    /// <summary>The login answer's player, made into PlayerData once the settings are loaded.</summary>
    JSONNode loginUser;

    IEnumerator Login()
    {
        loginUser = null;
        JSONNode loginData = Config.loadLoginData();
        while (loginData == null)
        {
            bool wait = true;
            Hashtable param = new Hashtable();
            param.Add("device_id", Config.DeviceID);
            APIRequest.APICall(APIPath.RegisterUser, NetworkHandler.HTTP_METHOD_POST, param, json =>
            {
                Config.SaveLoginData(json);
                loginData = Config.loadLoginData();
                wait = false;
            }, () => wait = false);
            while (wait)
            {
                yield return null;
            }
            if (loginData == null)
            {
                yield return new WaitForSeconds(1);
            }
        }
        while (loginUser == null)
        {
            bool wait = true;
            Hashtable param = new Hashtable();
            param.Add("user_id", loginData["user_id"].Value);
            param.Add("device_id", Config.DeviceID);
            APIRequest.APICall(APIPath.LoginUser, NetworkHandler.HTTP_METHOD_POST, param, json =>
            {
                APIRequester.Instance.token = json["token"].Value;
                GameTime.Instance.SetTimezone(json["timezone"].AsInt);
                GameTime.Instance.SetServerTime(json["server_time"].AsLong);
                loginUser = json["user"];
                wait = false;
            }, () => wait = false);
            while (wait)
            {
                yield return null;
            }
            if (loginUser == null)
            {
                yield return new WaitForSeconds(1);
            }
        }
    }

    public bool isUserLogined()
    {
        return playerInfo != null && !string.IsNullOrEmpty(APIRequester.Instance.token);
    }

    public void SwitchToLevelAsyncly(GameSceneLevel level)
    {
        new GameObject("MainGameMono").AddComponent<MainGameMono>().SwitchToLevelAsyncly(level);
    }

    /// <summary>
    /// Creates what the main scene held (its controller, which brings up the UI), the guide scene
    /// held (its map, which leads into the guided battle), a battle scene held (its core) or the
    /// replay scene held (its viewer); the register scene, reached at the end of the guide or the
    /// opening, goes on to the main scene.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MainGameScene")
        {
            new GameObject("MainSceneController").AddComponent<MainSceneController>();
        }
        else if (scene.name == "MainGame_UserGuideScene")
        {
            GameObject root = Instantiate(Resources.Load<GameObject>("Scenes/MainGame_UserGuideScene"));
            root.name = "UI Root";
            root.AddComponent<UIRoot>();
            GameObject map = NGUITools.AddChild(root, Resources.Load<GameObject>("Prefabs/Pages/ChapterMap_UserGuide"));
            map.name = "ChapterMap_UserGuide";
            map.GetComponent<ChapterMap_UserGuide>();
        }
        else if (scene.name == "RegisterScene")
        {
            NextMenuScene();
        }
        else if (scene.name == "DestinyBattle" || scene.name == "Game_GuildRaid")
        {
            CoreGameSystem.CreateBattleScene(scene.name);
        }
        else if (scene.name == "PVP_ReplayMatch")
        {
            GameObject root = Instantiate(Resources.Load<GameObject>("Scenes/PVP_ReplayMatch"));
            root.name = "UI Root";
            root.AddComponent<UIRoot>();
            root.AddComponent<PVP_ReplayTV>();
        }
    }

    public MainSceneController GetMainScene()
    {
        return MainSceneController.Instance;
    }

    public void RestorePageActionEnd()
    {
        RestorePageAction = new RestorePageAction();
    }

    /// <summary>Forgets the logged-in player and starts the game over from the login.</summary>
    public static void ResetRunningGame()
    {
        if (RunningGame == null)
        {
            return;
        }
        RunningGame.StopAllCoroutines();
        RunningGame.playerInfo = null;
        RunningGame.pageManager = null;
        APIRequester.Instance.token = null;
        RunningGame.StartCoroutine(RunningGame.Start());
    }

    /// <summary>Daily/achievement/event quests of the session.</summary>
    public ManagerQuest QuestManager = new ManagerQuest();
    /// <summary>Today's daily quest activity points, set by ManagerQuest's fetch.</summary>
    public DailyQuestActivityData dailyQuestActivityData;
    /// <summary>Event-shop purchase counts and event points, replaced by GetUserEventShopDataCallback.</summary>
    public UserEventShopData userEventShopData = new UserEventShopData();

    /// <summary>Takes the event-shop record of a server answer as the player's own.</summary>
    public static void GetUserEventShopDataCallback(SimpleJSON.JSONNode node)
    {
        RunningGame.userEventShopData = new UserEventShopData(node);
    }

    #region Session state other parts keep here
    /// <summary>The story map's chapters by chapter id, then difficulty, as fetched from the server.</summary>
    public Dictionary<string, Dictionary<ChapterDifficulty, ChapterData>> dict_MapGroup = new Dictionary<string, Dictionary<ChapterDifficulty, ChapterData>>();
    /// <summary>The player's explore quests by quest id.</summary>
    public Dictionary<string, ExploreQuestData> dict_PlayerExploreQuest = new Dictionary<string, ExploreQuestData>();
    /// <summary>The battles' skill settings (skill_affect_buffs ...), read by LoadBattleSetting.</summary>
    public JSONNode SkillSetting;
    public PetInspector petInspector = new PetInspector();
    public GodInspector godInspector = new GodInspector();
    public GuildData playerGuildData;
    /// <summary>Set when the menu comes back from a battle, until the story map has looked at it.</summary>
    public bool gameplayBackToMenu;
    /// <summary>Explore refreshes done since the last guaranteed reward.</summary>
    public int exploreGuaranteedCount;
    /// <summary>The team of the explore quest whose battle is played.</summary>
    public PlayerBattleTeam exploreTeam;
    /// <summary>Purchase records of the period (daily/weekly/monthly) packages and of the other packages, by package id.</summary>
    public Dictionary<string, PurchasedPackage> packagePeriod = new Dictionary<string, PurchasedPackage>();
    public Dictionary<string, PurchasedPackage> packageNormal = new Dictionary<string, PurchasedPackage>();
    /// <summary>The story to play when the story map shows again after a battle.</summary>
    public static JSONNode postBattleStory;
    public static GlyphService glyphService = new GlyphService();
    /// <summary>The running top-up, spending and single-purchase events (empty when none runs).</summary>
    public static string TopupEventID = "";
    public static string SpendingEventID = "";
    public static string SingleConsumerEventID = "";

    public static readonly string UserPackageRecordPath = APIPath.GetUserPackageRecord;
    public static readonly string UserPeriodPackageRecordPath = APIPath.GetUserPeriodPackageRecord;

    CoopBossSocket coopBossSocket;

    /// <summary>The guild raid's socket handler, made on first use.</summary>
    public CoopBossSocket raidSocket
    {
        get
        {
            if (coopBossSocket == null)
            {
                coopBossSocket = gameObject.AddComponent<CoopBossSocket>();
            }
            return coopBossSocket;
        }
    }
    #endregion

    #region Battles
    /// <summary>Asks for a stage's battles and hands them to onLoaded (null on failure).</summary>
    public void GetStageBattleList(StageObject stage, System.Action<List<GameEngine_Battle.BattleObject>> onLoaded, GameObject owner = null)
    {
        APIRequest request = new APIRequest(APIPath.Stage.Replace("%STAGE_ID%", stage.StageId), NetworkHandler.HTTP_METHOD_GET, null);
        Utility.showLoadingIndicator();
        APIRequester.Instance.SendAPIRequestWithResponse(request, response =>
        {
            Utility.hideHalfLoadingIndicator();
            if (owner == null && !ReferenceEquals(owner, null))
            {
                return;
            }
            List<GameEngine_Battle.BattleObject> battles = new List<GameEngine_Battle.BattleObject>();
            JSONArray list = response["battles"] != null ? response["battles"].AsArray : response.AsArray;
            if (list != null)
            {
                foreach (JSONNode node in list.Childs)
                {
                    battles.Add(new GameEngine_Battle.BattleObject(node));
                }
            }
            onLoaded(battles);
        }, (www, error) =>
        {
            Utility.hideHalfLoadingIndicator();
            if (owner == null && !ReferenceEquals(owner, null))
            {
                return;
            }
            onLoaded(null);
        });
    }

    /// <summary>Starts the prepared battle (BattleManager) in its battle scene: a guild raid's, else the link-match one.</summary>
    public static void StartBattle()
    {
        GameEngine_Battle.BattleManager.StartBattle();
        RunningGame.SwitchToLevelAsyncly(GameEngine_Battle.BattleManager.GetCurrentBattle() is GuildCoopBattleObject ? GameSceneLevel.Game_GuildRaid : GameSceneLevel.Game_LinkMatch);
    }

    /// <summary>Marks whether the coming main scene is a return from a battle.</summary>
    public static void initMainGameScene(bool backFromGameplay)
    {
        RunningGame.gameplayBackToMenu = backFromGameplay;
    }

    /// <summary>Goes (back) to the main scene.</summary>
    public static void NextMenuScene()
    {
        RunningGame.SwitchToLevelAsyncly(GameSceneLevel.MainGameScene);
    }

    /// <summary>
    /// Reads the battles' skill settings from the downloaded assets
    /// (Assets/setting/skill_setting.json); without the file SkillSetting stays empty.
    /// </summary>
    public static IEnumerator LoadBattleSetting()
    {
        string path = string.Format("{0}/Assets/setting/skill_setting.json", Application.persistentDataPath);
        string text = AssetsManager.LoadJson(path);
        if (RunningGame != null)
        {
            RunningGame.SkillSetting = string.IsNullOrEmpty(text) ? null : JSON.Parse(text);
        }
        yield return null;
    }

    /// <summary>Reports how a co-op room was made or joined (pass rule 1 password, 2 nearby, 3 anywhere).</summary>
    public static void SendCoopRoomLog(bool isCreate, bool isJoin, string passRule, string battleId, string lobbyId)
    {
        Hashtable param = new Hashtable();
        param.Add("type", "coop_room");
        param.Add("create", isCreate ? 1 : 0);
        param.Add("join", isJoin ? 1 : 0);
        param.Add("pass_rule", passRule);
        param.Add("battle_id", battleId);
        param.Add("lobby_id", lobbyId);
        APIRequest request = new APIRequest(APIPath.GuideLog, NetworkHandler.HTTP_METHOD_POST, param);
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, response => { }, (www, error) => { });
    }
    #endregion

    #region Packages
    /// <summary>
    /// Takes purchase records (an array of records with package_id, or an object keyed by package
    /// id) into records, replacing those of the same package.
    /// </summary>
    public static void ReadPackagePurchaseRecords(Dictionary<string, PurchasedPackage> records, JSONNode node)
    {
        if (records == null || node == null)
        {
            return;
        }
        if (node.AsArray != null)
        {
            foreach (JSONNode item in node.AsArray.Childs)
            {
                PurchasedPackage package = new PurchasedPackage(item);
                records[package.packageId] = package;
            }
            return;
        }
        if (node.AsObject != null)
        {
            foreach (KeyValuePair<string, JSONNode> pair in node.AsObject)
            {
                PurchasedPackage package = new PurchasedPackage(pair.Value);
                if (string.IsNullOrEmpty(package.packageId))
                {
                    package.packageId = pair.Key;
                }
                records[package.packageId] = package;
            }
        }
    }

    static void GetPackageRecord(string path, Dictionary<string, PurchasedPackage> records, System.Action onDone, System.Action onFail)
    {
        APIRequest request = new APIRequest(path, NetworkHandler.HTTP_METHOD_GET, null);
        APIRequester.Instance.SendAPIRequestWithResponse(request, response =>
        {
            records.Clear();
            ReadPackagePurchaseRecords(records, response["user_record"]);
            if (onDone != null) onDone();
        }, (www, error) =>
        {
            if (onFail != null) onFail();
        });
    }

    public static void GetUserPackageRecord(System.Action onDone, System.Action onFail)
    {
        GetPackageRecord(UserPackageRecordPath, RunningGame.packageNormal, onDone, onFail);
    }

    public static void GetUserPeriodPackageRecord(System.Action onDone, System.Action onFail)
    {
        GetPackageRecord(UserPeriodPackageRecordPath, RunningGame.packagePeriod, onDone, onFail);
    }

    /// <summary>
    /// The period packages the player may buy now: unlocked (progression level and prerequisite package),
    /// triggered when they need it, of type when byType; excludeSoldOut drops those bought up to
    /// their limit. Ordered by id.
    /// </summary>
    public static List<MallPeriodPackageSetting> GetCanBuyPeriodPackage(bool byType, MallPeriodPackageSetting.PackageType type, bool excludeSoldOut)
    {
        List<MallPeriodPackageSetting> result = new List<MallPeriodPackageSetting>();
        PlayerData player = RunningGame != null ? RunningGame.playerInfo : null;
        foreach (MallPeriodPackageSetting package in ServerSettingManager.Instance.dict_MallPeriodPackageSetting.Values)
        {
            if (byType && package.packageType != type) continue;
            if (player != null && player.progressionLevel < package.progressionLevel) continue;
            if (!package.UnlockByPackage() || !package.CouldBuy()) continue;
            if (excludeSoldOut)
            {
                PurchasedPackage record = package.FindPurchaseRecord();
                if (record != null && record.purchaseCount >= package.purchaseLimit) continue;
            }
            result.Add(package);
        }
        result.Sort((a, b) => a.id.CompareTo(b.id));
        return result;
    }
    #endregion

    #region Events
    /// <summary>The id of the event in settings whose start_time..end_time (unix) holds now; "" when none.</summary>
    static string RunningEventId(JSONNode settings)
    {
        JSONArray list = settings == null ? null : (settings["settings"] != null ? settings["settings"].AsArray : settings.AsArray);
        if (list == null)
        {
            return "";
        }
        long now = GameTime.Instance.ServerUnixForCountDown;
        foreach (JSONNode item in list.Childs)
        {
            if (item["start_time"].AsLong <= now && now <= item["end_time"].AsLong)
            {
                return item["event_id"].Value;
            }
        }
        return "";
    }

    static void UpdateEventID(string path, System.Action<string> store)
    {
        APIRequest request = new APIRequest(path, NetworkHandler.HTTP_METHOD_GET, null);
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, response => store(RunningEventId(response)), (www, error) => store(""));
    }

    public static void UpdateTopupEventID()
    {
        UpdateEventID(APIPath.GetTopupEventSettings, id => TopupEventID = id);
    }

    public static void UpdateSpendingEventID()
    {
        UpdateEventID(APIPath.GetSpendingEventSettings, id => SpendingEventID = id);
    }

    public static void UpdateSingleConsumerEventID()
    {
        UpdateEventID(APIPath.GetSingleConsumerEventSetting, id => SingleConsumerEventID = id);
    }
    #endregion
}
