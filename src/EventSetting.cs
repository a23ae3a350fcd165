using System.Collections.Generic;

/// <summary>
/// One pet (intimacy) event: its id, its time window in server unix seconds, the gift item that
/// raises intimacy, and its intimacy levels (index level-1).
/// </summary>
public class EventSetting
{
    public int id;
    public long startTime;
    public long endTime;
    public int eventExpItemType;
    public int eventExpItemId;
    public List<IntimacyLevelSetting> intimacyLevelSetting = new List<IntimacyLevelSetting>();
}
