using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the lucky-wheel state of the session: the player's record per wheel type and the wheel
/// shop purchase counts per wheel (wheel id → setting id → count). The settings themselves live in
/// InfoManagerOf stores (see WheelEventManager.cs for their types).
/// </summary>
public class WheelEventManager
{
    private static WheelEventManager _instance;

    public static WheelEventManager Instance
    {
        get { return _instance = _instance ?? new WheelEventManager(); }
    }

    public UserWheelData normalRecord = new UserWheelData();
    public UserWheelData richRecord = new UserWheelData();
    public Dictionary<string, Dictionary<string, int>> UserPurchaseRecord = new Dictionary<string, Dictionary<string, int>>();

    /// <summary>
    /// The first wheel event whose time slot is running, or a default one (empty id) when none is.
    /// </summary>
    public WheelEventSetting GetCurrentEvent()
    {
        return InfoManagerOf<WheelEventSetting>.instance.InfoMap.Values.FirstOrDefault(x => x.timeSlot.inTime());
    }

    /// <summary>
    /// Sets the purchase count of one shop setting of a wheel; an empty setting id only makes sure
    /// that the wheel has an entry.
    /// </summary>
    public void UpdatePurchaseRecord(string wheelId, string settingId, int count)
    {
        if (!UserPurchaseRecord.ContainsKey(wheelId))
            UserPurchaseRecord.Add(wheelId, new Dictionary<string, int>());
        if (!string.IsNullOrEmpty(settingId))
            UserPurchaseRecord[wheelId][settingId] = count;
    }
}
