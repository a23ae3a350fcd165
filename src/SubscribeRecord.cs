using System;
using SimpleJSON;

/// <summary>
/// The player's record of one subscription (month card): whether it runs and whether today's
/// reward can be claimed. Times are unix seconds.
/// </summary>
public class SubscribeRecord
{
    public int id;
    public long expireTime;
    public long lastCollectedTime;
    public bool isActive;
    public bool canGet;

    public SubscribeRecord()
    {
    }

    /// <summary>
    /// From "subscribe_id" (or "id"), "expire_time" and "last_collected_time": active until it
    /// expires, claimable once a day (when last collected on an earlier day).
    /// </summary>
    public SubscribeRecord(JSONNode node)
    {
        id = node["subscribe_id"] != null ? node["subscribe_id"].AsInt : node["id"].AsInt;
        expireTime = node["expire_time"].AsLong;
        lastCollectedTime = node["last_collected_time"].AsLong;
        long now = GameTime.Instance.ServerUnixForCountDown;
        isActive = expireTime >= now;
        DateTime last = Utility.UnixtimeToDateTime(lastCollectedTime, true);
        DateTime today = Utility.UnixtimeToDateTime(now, true);
        canGet = isActive && last.Date < today.Date;
    }
}
