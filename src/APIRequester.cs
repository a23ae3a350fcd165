/*
 * Turns an APIRequest into a WWW, sends it through NetworkHandler and races the answer against a
 * timer, so that whichever comes first settles the request and the other is ignored. CreateWWW
 * adds the login token and encodes the parameters by HTTP method, and the settling closure in
 * SendAPIRequestWithResponse picks success, out-of-sync or failure handling. The chosen servers
 * live in APIPath's static fields, which SetServers and ChangeTargetApiServer fill; until a
 * sub-server domain is set, BaseUrl falls back to APIPath.API_SYS_PROPERTY. pendingCount counts
 * requests not yet settled, and WaitAPIFinish polls it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Sends APIRequests to the game server through NetworkHandler and hands the answer to the
/// caller: the JSON body on success; an APIError on an error answer, a network failure or a
/// timeout (shown with the game's alert unless the request says not to); the server's current data
/// to the modified callback when the server answers _DATA_OUT_OF_SYNC.
/// </summary>
public class APIRequester
{
    public delegate void OnAPISuccessResponse(JSONNode responseJSONNode);
    public delegate void OnAPIFailResponse(WWW www, APIError apiError);
    public delegate void OnAPIModifiedResponse(JSONNode modifiedDataNode);

    private static APIRequester _instance;
    public static APIRequester Instance
    {
        get
        {
            // Built on first access and shared afterwards, so token and pendingCount are the same
            // for every caller.
            if (_instance == null)
            {
                _instance = new APIRequester();
            }
            return _instance;
        }
    }

    /// <summary>The login token, sent with every request once the server gave one.</summary>
    public string token;
    public bool letBackLanding;
    /// <summary>
    /// Raised once per send and lowered once when that request settles, by its answer or its timer.
    /// </summary>
    private int pendingCount;

    /// <summary>Fills the server lists of the system property answer and targets the first API server.</summary>
    public void SetServers(JSONNode json)
    {
        // ReadServers clears each dictionary first, so a list missing from json leaves that
        // dictionary empty rather than stale.
        ReadServers(json["api_servers"], ServerSettingManager.Instance.dict_AllAPIServer);
        ReadServers(json["socket_servers"], ServerSettingManager.Instance.dict_AllSocketServer);
        ReadServers(json["chat_servers"], ServerSettingManager.Instance.dict_AllChatSocketServer);
        // The break keeps only the first API server in dictionary order; with no API servers, the
        // current targets stay as they were.
        foreach (ServerData server in ServerSettingManager.Instance.dict_AllAPIServer.Values)
        {
            ChangeTargetApiServer(server.apiDomain);
            ChangeTargetApiServer(server.serverGroup);
            break;
        }
    }

    static void ReadServers(JSONNode list, Dictionary<int, ServerData> dict)
    {
        dict.Clear();
        if (list == null)
        {
            return;
        }
        foreach (JSONNode node in list.Childs)
        {
            ServerData server = new ServerData(node);
            // Keyed by id, so a repeated id keeps the later entry.
            dict[server.id] = server;
        }
    }

    public void ChangeTargetApiServer(string apiDomain)
    {
        APIPath.API_SUBSERVER_DOMAIN = apiDomain;
    }

    /// <summary>Takes the co-op and chat servers of a server group.</summary>
    public void ChangeTargetApiServer(int serverGroup)
    {
        // When several servers share the group, the last one enumerated wins; when none do, the
        // previous domain stays.
        foreach (ServerData server in ServerSettingManager.Instance.dict_AllSocketServer.Values)
        {
            if (server.serverGroup == serverGroup)
            {
                APIPath.COOP_SERVER_DOMAIN = server.apiDomain;
            }
        }
        foreach (ServerData server in ServerSettingManager.Instance.dict_AllChatSocketServer.Values)
        {
            if (server.serverGroup == serverGroup)
            {
                APIPath.CHAT_SERVER_DOMAIN = server.apiDomain;
            }
        }
    }

    public static string BaseUrl
    {
        get
        {
            // An empty domain means no server list has been read yet, so calls go to the system
            // property route; a domain d gives API_PROTO + d + "/".
            return string.IsNullOrEmpty(APIPath.API_SUBSERVER_DOMAIN) ? APIPath.API_SYS_PROPERTY : APIPath.API_PROTO + APIPath.API_SUBSERVER_DOMAIN + "/";
        }
    }

    static string Encode(object value)
    {
        // A list becomes JSON array text of strings, e.g. {1, null, "a"} gives ["1","","a"]; any
        // other value is its ToString, and null becomes "".
        if (value is IList && !(value is string))
        {
            JSONArray array = new JSONArray();
            foreach (object item in (IList)value)
            {
                array.Add(item == null ? "" : item.ToString());
            }
            return array.ToString();
        }
        return value == null ? "" : value.ToString();
    }

    WWW CreateWWW(APIRequest request)
    {
        // Works on a copy so that adding the token leaves the caller's table unchanged; APICall
        // sends the same table again on retry.
        Hashtable parameters = request.parameters == null ? new Hashtable() : (Hashtable)request.parameters.Clone();
        if (!string.IsNullOrEmpty(token))
        {
            parameters["token"] = token;
        }
        string url = BaseUrl + request.path;
        if (request.method == NetworkHandler.HTTP_METHOD_GET)
        {
            StringBuilder query = new StringBuilder();
            foreach (DictionaryEntry entry in parameters)
            {
                // A route that carries its own query takes the parameters after it.
                query.Append(query.Length == 0 && !request.path.Contains("?") ? "?" : "&").Append(WWW.EscapeURL(entry.Key.ToString())).Append("=").Append(WWW.EscapeURL(Encode(entry.Value)));
            }
            return new WWW(url + query);
        }
        if (request.method == NetworkHandler.HTTP_METHOD_JSON)
        {
            JSONClass body = new JSONClass();
            foreach (DictionaryEntry entry in parameters)
            {
                // Every value goes in as a JSON string, lists included as their array text.
                body[entry.Key.ToString()] = Encode(entry.Value);
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            return new WWW(url, Encoding.UTF8.GetBytes(body.ToString()), headers);
        }
        // Any method other than GET and JSON is sent as a form POST.
        WWWForm form = new WWWForm();
        foreach (DictionaryEntry entry in parameters)
        {
            form.AddField(entry.Key.ToString(), Encode(entry.Value));
        }
        if (parameters.Count == 0)
        {
            // A placeholder field keeps the form from being empty when there are no parameters and
            // no token.
            form.AddField("_", "");
        }
        return new WWW(url, form);
    }

    public void SendAPIRequestWithResponse(APIRequest request, OnAPISuccessResponse onSuccess, OnAPIFailResponse onFail, OnAPIModifiedResponse onModified = null, float timeout = 10f, bool isBackground = false)
    {
        // Either the request's own flag or the argument makes it a background call: no input
        // blocker and no alerts.
        bool background = request.isBackground || isBackground;
        WWW www = CreateWWW(request);
        // Shared by the answer callback and the timer, and set by whichever calls finish first.
        bool finished = false;
        pendingCount++;
        if (!background && NavBar.Instance != null)
        {
            NavBar.Instance.EnableBlocker();
        }
        System.Action<APIError, JSONNode> finish = (error, node) =>
        {
            if (finished)
            {
                // A late answer after the timeout, or the timer after an answer, stops here, so
                // pendingCount and the blocker change only once.
                return;
            }
            finished = true;
            pendingCount--;
            if (!background && NavBar.Instance != null)
            {
                NavBar.Instance.DisableBlocker();
            }
            if (error == null)
            {
                // Applied before onSuccess, so the caller already sees the updated player data.
                SuccessProcess(node, background);
                if (onSuccess != null)
                {
                    onSuccess(node);
                }
                return;
            }
            if (request.printLog)
            {
                Utility.Log("API " + request.path + " failed: " + error.code + " " + error.message);
            }
            // Without an onModified callback, an out-of-sync answer goes down the ordinary failure
            // path to the alert and onFail.
            if (error.code == APIErrorCode._DATA_OUT_OF_SYNC && onModified != null)
            {
                if (!request.dontShowDataOutOfSync && !background)
                {
                    Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("data_out_of_sync"), Localization.Get("close"));
                }
                onModified(error.data);
                // onFail is not called for a handled out-of-sync answer.
                return;
            }
            if (!request.dontShowError && !background)
            {
                Utility.ShowAlertMessageBox(Localization.Get("error"), error.message, Localization.Get("close"));
            }
            if (onFail != null)
            {
                onFail(www, error);
            }
        };
        NetworkHandler.Instance.SendRequest(www, response =>
        {
            // An error body wins even when the transport also reports an error; only a body
            // without one turns response.error into NETWORK.
            APIError error = APIError.Parse(response.text);
            if (error == null && !string.IsNullOrEmpty(response.error))
            {
                error = new APIError(APIErrorCode.NETWORK, response.error);
            }
            JSONNode node = null;
            if (error == null)
            {
                node = JSON.Parse(response.text);
                if (node == null)
                {
                    // A body that has no error but is not JSON counts as a NETWORK failure.
                    error = new APIError(APIErrorCode.NETWORK, "bad answer: " + response.text);
                }
            }
            finish(error, node);
        });
        // The timer is not stopped when the answer arrives; the finished flag makes it harmless,
        // and real-time seconds ignore Time.timeScale.
        NetworkHandler.Instance.StartCoroutine(TimeOut(timeout, () => finish(new APIError(APIErrorCode.TIMEOUT, Localization.Get("timeout")), null)));
    }

    static IEnumerator TimeOut(float seconds, System.Action onTimeOut)
    {
        yield return new WaitForSecondsRealtime(seconds);
        onTimeOut();
    }

    /// <summary>Applies the player's changed data that a success answer carries.</summary>
    public static void SuccessProcess(JSONNode response, bool isBackground)
    {
        PlayerData player = MainGameController.RunningGame == null ? null : MainGameController.RunningGame.playerInfo;
        if (player != null && response["user"] != null)
        {
            // Player data changes only while a game is running and the body carries a "user" node.
            player.UpdateData(response["user"]);
        }
    }

    /// <summary>Waits until every request sent has been answered.</summary>
    public static IEnumerator WaitAPIFinish()
    {
        while (Instance.pendingCount > 0)
        {
            // Checks once a frame, so it ends on the first frame after the last pending request,
            // background ones included, has settled.
            yield return null;
        }
    }
}
