/// <summary>
/// The pet (intimacy) events and the player's progress in them. One shared instance, created on
/// first use; Reset (at logout) replaces it, dropping every loaded setting and record.
/// </summary>
public class EventManager
{
    static EventManager _instance;

    public static EventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventManager();
            }
            return _instance;
        }
    }

    public static void Reset()
    {
        _instance = new EventManager();
    }

    public System.Collections.Generic.Dictionary<int, EventSetting> EventSettings = new System.Collections.Generic.Dictionary<int, EventSetting>();
    /// <summary>The player's progress by event id, filled by UpdateUserEventData.</summary>
    public System.Collections.Generic.Dictionary<int, PlayerEventData> UserEventData = new System.Collections.Generic.Dictionary<int, PlayerEventData>();

    /// <summary>The running event (both bounds exclusive, server unix seconds); -1 when none runs.</summary>
    public static int CurrentEventId()
    {
        long now = GameTime.Instance.ServerUnixForCountDown;
        foreach (EventSetting setting in Instance.EventSettings.Values)
        {
            if (now > setting.startTime && now < setting.endTime)
                return setting.id;
        }
        return -1;
    }

    /// <summary>Null when no event runs.</summary>
    public static EventSetting CurrentEventSetting()
    {
        EventSetting setting;
        Instance.EventSettings.TryGetValue(CurrentEventId(), out setting);
        return setting;
    }

    /// <summary>The player's intimacy level in the running event (0 without a record).</summary>
    public static int CurrentIntimacyLevel()
    {
        PlayerEventData data;
        return Instance.UserEventData.TryGetValue(CurrentEventId(), out data) ? data.boosterLevel : 0;
    }

    /// <summary>The running event's setting of the player's current level (its cost leads to the next).</summary>
    public static IntimacyLevelSetting CurrentIntimacySetting()
    {
        EventSetting setting = CurrentEventSetting();
        if (setting == null || setting.intimacyLevelSetting.Count == 0)
            return null;
        int index = UnityEngine.Mathf.Clamp(CurrentIntimacyLevel() - 1, 0, setting.intimacyLevelSetting.Count - 1);
        return setting.intimacyLevelSetting[index];
    }

    /// <summary>How many of the running event's gift item the player holds.</summary>
    public int PlayerGiftQty()
    {
        EventSetting setting = CurrentEventSetting();
        if (setting == null || MainGameController.RunningGame.playerInfo == null)
            return 0;
        return MainGameController.RunningGame.playerInfo.GetAssetCount((RewardType)setting.eventExpItemType, setting.eventExpItemId.ToString());
    }

    public void UpdateUserEventData(int eventId, SimpleJSON.JSONNode node)
    {
        UserEventData[eventId] = new PlayerEventData(eventId, node);
    }

    /// <summary>Mall packs of the pet event paid with gems (as objects, for scroll lists).</summary>
    public static System.Collections.Generic.List<object> GetGemPackage()
    {
        return GetPackages(RewardType.Gem);
    }

    /// <summary>Mall packs of the pet event paid with real money.</summary>
    public static System.Collections.Generic.List<object> GetLansaviaGoldPackage()
    {
        return GetPackages(RewardType.RealMoney);
    }

    static System.Collections.Generic.List<object> GetPackages(RewardType costType)
    {
        var list = new System.Collections.Generic.List<object>();
        foreach (MallPackageSetting mp in ServerSettingManager.Instance.dict_MallPackageSetting.Values)
        {
            if (mp.packageType == MallPackageSetting.PackageType.PetEvent && mp.costType == costType)
                list.Add(mp);
        }
        return list;
    }
}
