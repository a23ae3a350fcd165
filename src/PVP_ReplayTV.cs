/*
 * Drives the replay viewer. The startup coroutine resolves the system server and loads the server
 * list and battle settings. It then moves the shared replay state machine past its init state and
 * fills the server dropdown. Update mirrors the machine's state into the UI each frame, keeping
 * the replay-id input hidden until the start-battle state. Choosing a server retargets API
 * requests and sets the player's server identity, and submitting an id sends it with the chosen
 * prefix to the state machine.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class PVP_ReplayTV : MonoBehaviour
{
    public UILabel messageLabel;
    public GameObject inputGroup;
    public UIPopupList serverList;
    public UILabel serverPrefixLable;
    // Use this for initialization
    void Start()
    {
        messageLabel.text = "Please Build with Correnct Setting";
        // The viewer's own start: its downloader is the scene object's, and the update process runs.
        downloader = NGUITools.AddMissingComponent<AssetsDownloader>(gameObject);
        StartCoroutine(DoStart());
    }


    /// <summary>
    /// The state machine is advanced after the whole update process returns, so replay input stays
    /// hidden until startup ends.
    /// </summary>
    IEnumerator DoStart()
    {
        messageLabel.text = "Initializing...";
        yield return StartCoroutine(StartUpdateProcess());
        messageLabel.text = "Update finish";
        if (PVPReplayTVStateMachine.instance.currentState is ReplayPlayerInitState)
        {
            PVPReplayTVStateMachine.instance.currentState = PVPReplayTVStateMachine.instance.currentState.ToNextState();
        }
        // get serverlist
        if (ServerSettingManager.Instance.dict_AllAPIServer.Count > 0)
        {
            serverList.Clear();
            ServerData serverData = null;
            // Each prefix becomes a dropdown entry, and the last one enumerated becomes the
            // default selection.
            foreach (KeyValuePair<int, ServerData> server in ServerSettingManager.Instance.dict_AllAPIServer)
            {
                this.serverList.AddItem(server.Value.prefix);
                serverData = server.Value;
            }
            this.serverList.value = serverData.prefix;
            this.serverPrefixLable.text = this.serverList.value;
        }
       
    }


    public bool quickTest = false;

   private AssetsDownloader downloader;
    bool serverInited = false;
    IEnumerator StartUpdateProcess()
    {
        // Order matters: the server check sets the system URL before assets are checked,
        // downloaded and unzipped and battle settings load.
        Config.Language = "zh";
        yield return CheckServer();
        yield return downloader.CheckDownload(false);
        yield return downloader.StartDowload();
        yield return downloader.UnZip();
        yield return MainGameController.LoadBattleSetting();
    }

    IEnumerator CheckServer()
    {
        string platform = "Android";
        var url = string.Format("{0}{1}/api/?version={2}&platform={3}", APIPath.API_PROTO, APIPath.VERSION_DOMAIN, Config.BuildVersion, platform);
        Debug.LogFormat("Server:{0}", url);
        var www = new WWW(url);
        yield return www;
        // A non-empty body replaces the system URL, and a trailing slash is ensured so paths can
        // be appended to it; on error a new check starts after one second.
        if (string.IsNullOrEmpty(www.error))
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                APIPath.API_SYS_PROPERTY = www.text;
            }
            if (!APIPath.API_SYS_PROPERTY.EndsWith("/"))
            {
                APIPath.API_SYS_PROPERTY += "/";
            }
            Debug.LogFormat("System:{0}", APIPath.API_SYS_PROPERTY);
            yield return StartCoroutine(QueryServerList());
        }
        else
        {
            yield return new WaitForSeconds(1);
            yield return StartCoroutine(CheckServer());
        }
    }


    IEnumerator QueryServerList()
    {
        messageLabel.text = "Update Server List...";
        var param = new System.Collections.Hashtable();
        param.Add("ide", "5.2");
        param.Add("app", Config.AppVersion);
        param.Add("build", Config.BuildVersion);
        param.Add("lang", Config.Language);
        bool wait = true;
        APIRequest.APICall(APIPath.SystemProperty, NetworkHandler.HTTP_METHOD_GET, param, (json) =>
        {
            ServerSettingManager.Instance.announcementLink = (string)json["announcement_url"];

            APIRequester.Instance.SetServers(json);
            Config.Languages.Clear();
            if (json["languages"] != null)
            {
                foreach (string key in json["languages"].Keys)
                {
                    Config.Languages[key] = json["languages"][key].Value;
                }
            }
            // With no languages from the server, Chinese and English are used so the list is never
            // empty.
            if (Config.Languages.Count <= 0)
            {
                Config.Languages["zh"] = "繁體中文";
                Config.Languages["en"] = "English";
            }
            wait = false;
        }, () =>
        {
            messageLabel.text = "Error in UpdateServerList";
            wait = false;
        });

        var wfs = new WaitForSeconds(1);
        // Waits at least three seconds, then polls each second until either callback clears wait.
        yield return new WaitForSeconds(3);//wait for UI to finish
        while (wait)
        {
            yield return wfs;
        }
    }
    private void Update()
    {
        if (PVPReplayTVStateMachine.instance.currentState is ReplayPlayerInitState)
        {
            var tmpState = (ReplayPlayerInitState)PVPReplayTVStateMachine.instance.currentState;

            // Both UI references are tested because Unity objects compare false once destroyed.
            if (messageLabel && inputGroup)
            {
                this.inputGroup.SetActive(false);
            }
        }
        else if (PVPReplayTVStateMachine.instance.currentState is ReplayPlayerStartBattleState)
        {
            var tmpState = (ReplayPlayerStartBattleState)PVPReplayTVStateMachine.instance.currentState;
            if (messageLabel && inputGroup)
            {
                messageLabel.text = "Ready to go";
                this.inputGroup.SetActive(true);
            }
        }
    }

    public void OnBattleIdSubmit(string battleId)
    {
        // These keys become the replay request parameters, and the prefix chooses which server's
        // battle is fetched.
        var param = new System.Collections.Hashtable();
        param["replay_id"] = battleId;
        param["prefix"] = this.serverList.value;
        PVPReplayTVStateMachine.instance.handleInput(param);
    }

    public void OnServerSelected(string selecedServer)
    {
        Debug.Log("selected： " + selecedServer);
        this.serverPrefixLable.text = selecedServer;
       var data = Extensions.FindValue<int, ServerData>(ServerSettingManager.Instance.dict_AllAPIServer, x => x.Value.prefix == selecedServer, null);
        // When no server has the chosen prefix, only the label changes.
        if (data != null)
        {
            APIRequester.Instance.ChangeTargetApiServer(data.apiDomain);
            APIRequester.Instance.ChangeTargetApiServer(data.serverGroup);
            // Player info becomes a blank record holding the prefix and a fixed user id made by
            // appending ten digits, so prefix s1 gives s10000000001.
            MainGameController.RunningGame.playerInfo = new PlayerData(null);
            MainGameController.RunningGame.playerInfo.ServerPrefix = data.prefix;
            MainGameController.RunningGame.playerInfo.UserID = data.prefix + "0000000001";
        }
    }

}
