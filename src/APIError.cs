using SimpleJSON;

/// <summary>
/// An error answer of the game server, {"error":{"code":..,"message":..,"data":..}}, or a network
/// failure or timeout (code NETWORK or TIMEOUT of APIErrorCode).
/// </summary>
public class APIError
{
    public int code;
    public string message;
    /// <summary>The server's current data, sent with _DATA_OUT_OF_SYNC.</summary>
    public JSONNode data;

    public APIError(int code, string message, JSONNode data = null)
    {
        this.code = code;
        this.message = message;
        this.data = data;
    }

    /// <summary>Reads the error of a response body; null when the body holds none.</summary>
    public static APIError Parse(string body)
    {
        JSONNode node = null;
        try { node = JSON.Parse(body); } catch (System.Exception) { }
        if (node == null || node["error"] == null)
        {
            return null;
        }
        JSONNode error = node["error"];
        return new APIError(error["code"].AsInt, error["message"].Value, error["data"]);
    }
}
