using System.Collections.Generic;

/// <summary>
/// The local notifications of the game (free draw ready, explore quest and expedition ended). The
/// device shows them at their time; here each schedule stays in Scheduled, keyed by
/// ENotification's keys (explore quests add their quest id), with the server time (unix seconds)
/// at which it is due. A kind the player turned off in the settings is cancelled, not scheduled.
/// </summary>
public static class NM
{
    public class Notification
    {
        public string key;
        public long fireTime;
        public string message;
    }

    public static readonly Dictionary<string, Notification> Scheduled = new Dictionary<string, Notification>();

    static long Now
    {
        get { return GameTime.Instance.ServerUnixForCountDown; }
    }

    static void Schedule(string key, long fireTime, string message)
    {
        if (fireTime <= Now)
        {
            Cancel(key);
            return;
        }
        Scheduled[key] = new Notification { key = key, fireTime = fireTime, message = message };
    }

    public static void Cancel(string key)
    {
        Scheduled.Remove(key);
    }

    /// <summary>Due at the player's next free draw.</summary>
    public static void ScheduleFreeDraw()
    {
        Cancel(ENotification.FREE_GACHA);
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        if (player == null || !Config.Notification_FREE_GACHA)
            return;
        Schedule(ENotification.FREE_GACHA, player.NextFreeDraw, Localization.Get("notification_free_gacha"));
    }

    /// <summary>One notification for each running explore quest, due at its end time.</summary>
    public static void ScheduleExplore()
    {
        var old = new List<string>();
        foreach (string key in Scheduled.Keys)
        {
            if (key.StartsWith(ENotification.END_EXPLORE))
                old.Add(key);
        }
        foreach (string key in old)
            Cancel(key);
        if (MainGameController.RunningGame == null || !Config.Notification_END_EXPLORE)
            return;
        foreach (ExploreQuestData quest in MainGameController.RunningGame.dict_PlayerExploreQuest.Values)
        {
            if (quest != null)
                Schedule(ENotification.END_EXPLORE + "_" + quest.quest_id, quest.end_time, Localization.Get("notification_end_explore"));
        }
    }

    /// <summary>The expedition was claimed or cancelled: its notification goes.</summary>
    public static void ScheduleExpeditonCancel()
    {
        Cancel(ENotification.END_EXPEDITON);
    }
}
