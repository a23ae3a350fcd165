/*
 * Keeps a server clock and works out game reset moments from it. SetServerTime and SetTimezone
 * turn a Unix second count and a whole-hour offset into serverOffsetToLocal, which is the gap
 * between server wall-clock time and the device's UtcNow. ServerTime therefore keeps advancing
 * with the device clock between syncs. The reset methods treat a login time as UTC, move it into
 * server hours, snap it to the reset hour and move it back, then roll forward one day, week or
 * month if the login was not before that moment. The countdown methods compare the result with
 * ServerTimeUTC and format the seconds that remain.
 */
using System;

public class GameTime
{
    /// <summary>
    /// Created on the first read of Instance and shared by every caller after that.
    /// </summary>
    private static GameTime _Instance = null;
    private DateTime serverTime = DateTime.Now;
    /// <summary>
    /// Whole hours east of UTC, used by every conversion below; writing this field directly leaves
    /// serverOffsetToLocal computed with the old value, while SetTimezone refreshes both.
    /// </summary>
    public int serverTimezone = 0;
    /// <summary>
    /// The last Unix second count given to SetServerTime; it stays 0 until then, so a SetTimezone
    /// call made first builds its offset from Utility.date1970 alone until SetServerTime runs.
    /// </summary>
    private long serverUTC;
    /// <summary>
    /// Server wall-clock time minus the device's UtcNow at the last sync; ServerTime adds it back
    /// to UtcNow.
    /// </summary>
    private TimeSpan serverOffsetToLocal;

    //Daily reset time
    private TimeSpan dailyResetTimeSpan = TimeSpan.FromHours(5);
    /// <summary>
    /// Private, so the only instance is the one that Instance creates.
    /// </summary>
    private GameTime()
    {
    }

    public static GameTime Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new GameTime();
            }
            return _Instance;
        }
    }

    public void SetTimezone(int offsetHours)
    {
        serverTimezone = offsetHours;
        serverTime = Utility.date1970.AddSeconds(serverUTC).AddHours(offsetHours);
        serverOffsetToLocal = serverTime - DateTime.UtcNow;
    }

    public void SetServerTime(long unixTimeUTC)
    {
        serverUTC = unixTimeUTC;
        // Example: unixTimeUTC 3600 with serverTimezone 8 gives Utility.date1970 plus 9 hours.
        serverTime = Utility.date1970.AddSeconds(serverUTC).AddHours(serverTimezone);
        serverOffsetToLocal = serverTime - DateTime.UtcNow;
    }

    public void SetDailyResetTime(TimeSpan hour)
    {
        dailyResetTimeSpan = hour;
    }

    public DateTime ServerMidNightOf(DateTime lastLoginTime)
    {
        DateTime dailyResetTime = DailyResetTimeOf(lastLoginTime);
        // Example with serverTimezone 8 and a 5-hour reset span: a reset at 21:00 UTC becomes
        // 05:00 server time, and subtracting 5 hours gives 00:00, the server-local midnight of the
        // day the reset falls on.
        return dailyResetTime.AddHours(serverTimezone) - dailyResetTimeSpan;
    }

    // Return the first daily reset time after last login
    public DateTime DailyResetTimeOf(DateTime lastLoginTime, float dailyResetTime = 18000f, bool specifyTime = false)
    {
        // The login time is read as UTC: it is shifted into server hours, cut to its date, given
        // the reset hour, and shifted back.
        DateTime result;
        // When specifyTime is false, the dailyResetTimeSpan field (5 hours by default, changed by
        // SetDailyResetTime) sets the hour and the dailyResetTime argument is ignored.
        if (!specifyTime)
        {
            DateTime dailyResetServerTime = lastLoginTime.AddHours(serverTimezone);
            dailyResetServerTime = DateTime.SpecifyKind(dailyResetServerTime.Date + dailyResetTimeSpan, DateTimeKind.Utc);
            result = dailyResetServerTime.AddHours(-serverTimezone);
        }
        else
        {
            DateTime dailyResetServerTime = lastLoginTime.AddHours(serverTimezone);
            // dailyResetTime is in seconds: the default 18000 / 3600 gives 5 hours.
            dailyResetServerTime = DateTime.SpecifyKind(dailyResetServerTime.Date + TimeSpan.FromHours((dailyResetTime / 3600)), DateTimeKind.Utc);
            result = dailyResetServerTime.AddHours(-serverTimezone);
        }
        // Example with serverTimezone 8 and a reset at 5: a login at 02:00 UTC is 10:00 server
        // time, so the same-day reset is 21:00 UTC of the previous day; the login is not before
        // it, so 21:00 UTC of the login day is returned. A login exactly at the reset also rolls
        // to the next day.
        if (lastLoginTime < result)
        {
            return result;
        }
        else
        {
            return result.AddDays(1);
        }
    }

    // Return the first weekly reset time after last login
    public DateTime WeeklyResetTimeOf(DateTime lastLoginTime, int dayOfWeek = 1, float dailyResetTime = 18000f)
    {
        DateTime dailyResetServerTime = lastLoginTime.AddHours(serverTimezone);
        dailyResetServerTime = DateTime.SpecifyKind(dailyResetServerTime.Date + TimeSpan.FromHours((dailyResetTime / 3600)), DateTimeKind.Utc);
        DateTime weeklyResetTime = dailyResetServerTime.AddHours(-serverTimezone);
        // Days ahead to the target weekday are counted on the server-local date using DayOfWeek
        // numbering (Sunday is 0). For example, dayOfWeek 1 on a server-local Wednesday (3) gives
        // (1 - 3 + 7) % 7 = 5.
        weeklyResetTime = weeklyResetTime.AddDays(((dayOfWeek - (int)dailyResetServerTime.DayOfWeek) + 7) % 7);
        // If the login is on or after that moment, the reset one week later is returned.
        if (lastLoginTime < weeklyResetTime)
        {
            return weeklyResetTime;
        }
        else
        {
            return weeklyResetTime.AddDays(7);
        }
    }

    public DateTime MonthlyResetTimeOf(DateTime lastLoginTime, int dayOfMonth = 1, float dailyResetTime = 18000f)
    {
        DateTime dailyResetServerTime = lastLoginTime.AddHours(serverTimezone);
        dailyResetServerTime = DateTime.SpecifyKind(dailyResetServerTime.Date + TimeSpan.FromHours((dailyResetTime / 3600)), DateTimeKind.Utc);
        DateTime mouthlyResetTime = dailyResetServerTime.AddHours(-serverTimezone);
        // The reset is built from the server-local year and month with dayOfMonth and the reset
        // hour; a dayOfMonth the month lacks, such as 31 in a 30-day month, makes the DateTime
        // constructor throw.
        mouthlyResetTime = new DateTime(dailyResetServerTime.Year, dailyResetServerTime.Month, dayOfMonth, dailyResetServerTime.Hour, dailyResetServerTime.Minute, dailyResetServerTime.Second, dailyResetServerTime.Kind).AddHours(-serverTimezone);
        if (lastLoginTime < mouthlyResetTime)
        {
            return mouthlyResetTime;
        }
        else
        {
            // The month is added in server hours so the server-local day and hour stay fixed;
            // AddMonths clamps the day to the length of the next month.
            return mouthlyResetTime.AddHours(serverTimezone).AddMonths(1).AddHours(-serverTimezone);
        }
    }

    public string GetDailyResetCountdownString(float dailyResetTime = 18000f, bool specifyTime = false)
    {
        // Counts from the player's last login, not from now, so the reset found may already be
        // past.
        DateTime lastLoginTime = MainGameController.RunningGame.playerInfo.LastLoginTime;
        DateTime nextResetTime = DailyResetTimeOf(lastLoginTime, dailyResetTime, specifyTime);

        // If that reset is already past, exactly one more day is added.
        if (nextResetTime > this.ServerTimeUTC)
        {
            return Utility.TimeLeftString((long)(nextResetTime - this.ServerTimeUTC).TotalSeconds);
        }
        else
        {
            return Utility.TimeLeftString((long)((nextResetTime.AddDays(1)) - this.ServerTimeUTC).TotalSeconds);
        }
    }

    public string GetWeeklyResetCountdownString(int dayOfWeek = 1, float dailyResetTime = 18000f)
    {
        DateTime lastLoginTime = MainGameController.RunningGame.playerInfo.LastLoginTime;
        DateTime nextResetTime = WeeklyResetTimeOf(lastLoginTime, dayOfWeek, dailyResetTime);

        if (nextResetTime > this.ServerTimeUTC)
        {
            return Utility.TimeLeftString((long)(nextResetTime - this.ServerTimeUTC).TotalSeconds);
        }
        else
        {
            return Utility.TimeLeftString((long)((nextResetTime.AddDays(7)) - this.ServerTimeUTC).TotalSeconds);
        }
    }

    public string GetMonthlyResetCountdownString(int dayOfMonth = 1, float dailyResetTime = 18000)
    {
        DateTime lastLoginTime = MainGameController.RunningGame.playerInfo.LastLoginTime;
        DateTime nextResetTime = MonthlyResetTimeOf(lastLoginTime, dayOfMonth, dailyResetTime);

        if (nextResetTime > this.ServerTimeUTC)
        {
            return Utility.TimeLeftString((long)(nextResetTime - this.ServerTimeUTC).TotalSeconds);
        }
        else
        {
            // Uses the same month step as MonthlyResetTimeOf, done in server hours.
            return Utility.TimeLeftString((long)((nextResetTime.AddHours(serverTimezone).AddMonths(1).AddHours(-serverTimezone)) - this.ServerTimeUTC).TotalSeconds);
        }
    }
    #region ServerTimeRelated

    public DateTime ServerTime
    {
        get
        {
            // Tagged Utc although its value is server wall-clock time; subtracting serverTimezone,
            // as ServerTimeUTC does, gives real UTC.
            return DateTime.SpecifyKind(DateTime.UtcNow + serverOffsetToLocal, DateTimeKind.Utc);
        }
    }

    // 用於判斷
    public DateTime ServerMidnight
    {
        get
        {
            // Date keeps the Utc kind, so this is server-local midnight still tagged Utc.
            return this.ServerTime.Date;
        }
    }

    // 用於取本地時間
    public DateTime ServerMidnightInLocal()
    {
        // Only the Kind changes to Local; the clock value is not converted.
        return DateTime.SpecifyKind(this.ServerMidnight, DateTimeKind.Local);
    }

    public bool needDailyReset()
    {
        // No reset is reported while player data is not ready.
        if (MainGameController.RunningGame.playerInfo.NotReady)
        {
            return false;
        }
        DateTime lastLoginTime = MainGameController.RunningGame.playerInfo.LastLoginTime;
        DateTime nextResetTime = DailyResetTimeOf(lastLoginTime, 18000f, false);
        // Because specifyTime is false, the dailyResetTimeSpan field sets the hour rather than the
        // 18000 passed here; the result is true once server UTC passes the first reset after the
        // last login.
        return this.ServerTimeUTC > DailyResetTimeOf(lastLoginTime, 18000f, false);
    }

    public long ServerUnixForCountDown
    {
        get
        {
            // Equals ServerTimeUTC expressed in seconds since Utility.date1970.
            TimeSpan diff = this.ServerTime.AddHours(-serverTimezone) - Utility.date1970;
            return (long)diff.TotalSeconds;
        }
    }

    public DateTime ServerTimeUTC
    {
        get
        {
            return this.ServerTime.AddHours(-this.serverTimezone);
        }
    }

    public bool IsDaylightSavingTime()
    {
        // Decided from the offset alone: -4 and above give true, and -5 and below give false.
        if (serverTimezone >= -4)
        {
            return true;
        }

        return false;
    }

    #endregion
}
