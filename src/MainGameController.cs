using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and holds its running state. The first scene's object: it asks the version
/// route for the system address, loads the system property into ServerSettingManager and the
/// server lists, logs in with the saved login data (registering when none is saved), fills
/// PlayerData and switches to the main scene, whose MainSceneController it creates once loaded.
/// </summary>
public class MainGameController : MonoBehaviour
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
        yield return StartCoroutine(Login());
        SwitchToLevelAsyncly(GameSceneLevel.MainGameScene);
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

    IEnumerator Login()
    {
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
        while (playerInfo == null)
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
                playerInfo = new PlayerData(json["user"]);
                wait = false;
            }, () => wait = false);
            while (wait)
            {
                yield return null;
            }
            if (playerInfo == null)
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

    /// <summary>Creates what the main scene held: its controller, which brings up the UI.</summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MainGameScene")
        {
            new GameObject("MainSceneController").AddComponent<MainSceneController>();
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
}
