using System;
using System.Collections;
using SimpleJSON;

/// <summary>
/// One call to the game server: a route of APIPath, the HTTP method of NetworkHandler and its
/// parameters. APICall builds one and hands it to APIRequester.
/// </summary>
public class APIRequest
{
    public string path;
    public string method;
    public Hashtable parameters;
    public string name;
    /// <summary>Background requests neither block input nor show their errors.</summary>
    public bool isBackground;
    public bool dontShowError;
    public bool dontShowDataOutOfSync;

    public APIRequest(string path, string method, Hashtable parameters)
    {
        this.path = path;
        this.method = method;
        this.parameters = parameters;
    }

    public static void APICall(string path, string method, Hashtable parameters, Action<JSONNode> onSuccess = null, Action onFail = null, float timeout = 10f, bool isBackground = false, bool dontShowError = false, bool dontShowDataOutOfSync = false, Action<JSONNode> onModified = null)
    {
        APIRequest request = new APIRequest(path, method, parameters);
        request.isBackground = isBackground;
        request.dontShowError = dontShowError;
        request.dontShowDataOutOfSync = dontShowDataOutOfSync;
        APIRequester.Instance.SendAPIRequestWithResponse(request,
            node => { if (onSuccess != null) onSuccess(node); },
            (www, error) => { if (onFail != null) onFail(); },
            onModified == null ? null : new APIRequester.OnAPIModifiedResponse(onModified),
            timeout, false);
    }
}
