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
    /// <summary>Whether the request and its failure are written to the log.</summary>
    public bool printLog = true;

    public APIRequest(string path, string method, Hashtable parameters)
    {
        this.path = path;
        this.method = method;
        this.parameters = parameters;
    }

    /// <summary>A request without parameters.</summary>
    public APIRequest(string path, string method) : this(path, method, new Hashtable())
    {
    }

    /// <summary>
    /// A call that shows its own messages: a lost connection or time-out alerts when
    /// isShowDisconnect, a server error when isShowFail; with isShowRetry any failure asks the
    /// player instead, and "retry" runs onRetry and sends the same call again while "cancel" fails.
    /// </summary>
    public static APIRequest APICall(string path, string method, Hashtable data, Action<JSONNode> callback = null, Action onFailCallback = null, float timeout = 10f, bool isShowDisconnect = true, bool isShowFail = true, bool isShowRetry = false, Action onRetry = null)
    {
        APIRequest request = new APIRequest(path, method, data);
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request,
            node => { if (callback != null) callback(node); },
            (www, error) =>
            {
                string message = error != null ? error.message : "";
                if (isShowRetry)
                {
                    Utility.ShowConfirmDialog(Localization.Get("error"), message, () =>
                    {
                        if (onRetry != null) onRetry();
                        APICall(path, method, data, callback, onFailCallback, timeout, isShowDisconnect, isShowFail, isShowRetry, onRetry);
                    }, () => { if (onFailCallback != null) onFailCallback(); });
                    return;
                }
                bool disconnected = error != null && (error.code == APIErrorCode.NETWORK || error.code == APIErrorCode.TIMEOUT);
                if (disconnected ? isShowDisconnect : isShowFail)
                {
                    Utility.ShowAlertMessageBox(Localization.Get("error"), message, Localization.Get("close"));
                }
                if (onFailCallback != null) onFailCallback();
            },
            null, timeout, false);
        return request;
    }
}
