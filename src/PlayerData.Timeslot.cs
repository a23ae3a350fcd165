using System;
using System.Collections.Generic;
using SimpleJSON;

public partial class PlayerData
{
    /// <summary>
    /// Opening times of an event, a stage or a package, from a "timeslot_detail" array (or one
    /// object). Each entry has type, regular_day, start_datetime/end_datetime ("yyyy-MM-dd
    /// HH:mm:ss", "0000-00-00 00:00:00" for open-ended) and start_time/end_time (time of day for
    /// recurring entries). All times are server wall time (GameTime.ServerTime).
    /// </summary>
    public class Timeslot
    {
        /// <summary>
        /// Kind of an entry ("type", "timeslot_type"): ONCE is one window between the two dates,
        /// EVERYDAY repeats start_time..end_time daily, WEEKLY does it on regular_day (0 = Sunday),
        /// TRIGGER opens on a purchase record (the window is as ONCE).
        /// </summary>
        public enum PeriodType
        {
            NONE = 0,
            ONCE = 1,
            EVERYDAY = 2,
            WEEKLY = 3,
            TRIGGER = 4,
        }

        /// <summary>
        /// Broad kinds of entry: Recurring ones repeat a time of day.
        /// </summary>
        public static class Type
        {
            public const PeriodType Recurring = PeriodType.EVERYDAY;
        }

        /// <summary>
        /// One concrete window of an entry.
        /// </summary>
        public class Period
        {
            public PeriodType type;
            public DateTime from;
            public DateTime to;

            public bool inTime(long offsetSeconds)
            {
                DateTime now = GameTime.Instance.ServerTime.AddSeconds(offsetSeconds);
                return now >= from && now < to;
            }
        }

        private class Entry
        {
            public PeriodType type;
            public int regularDay;
            public DateTime startDate = DateTime.MinValue;
            public DateTime endDate = DateTime.MaxValue;
            public TimeSpan startTime;
            public TimeSpan endTime;
        }

        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private const string NoDate = "0000-00-00 00:00:00";

        public string id;
        private readonly List<Entry> entries = new List<Entry>();

        public Timeslot(JSONNode node) : this("", node)
        {
        }

        public Timeslot(string id, JSONNode node)
        {
            this.id = id;
            if (node == null)
                return;
            if (node.AsArray != null)
            {
                foreach (JSONNode item in node.AsArray)
                    AddEntry(item);
            }
            else if (node.AsObject != null && node.AsObject.Count > 0)
            {
                AddEntry(node);
            }
        }

        private void AddEntry(JSONNode node)
        {
            var e = new Entry();
            e.type = (PeriodType)node["type"].AsInt;
            e.regularDay = node["regular_day"].AsInt;
            string s = node["start_datetime"].Value;
            if (!string.IsNullOrEmpty(s) && s != NoDate)
                e.startDate = DateTime.ParseExact(s, TimeFormat, null);
            s = node["end_datetime"].Value;
            if (!string.IsNullOrEmpty(s) && s != NoDate)
                e.endDate = DateTime.ParseExact(s, TimeFormat, null);
            if (!TimeSpan.TryParse(node["start_time"].Value, out e.startTime))
                e.startTime = TimeSpan.Zero;
            if (!TimeSpan.TryParse(node["end_time"].Value, out e.endTime))
                e.endTime = TimeSpan.Zero;
            entries.Add(e);
        }

        /// <summary>
        /// The earliest start of all entries (DateTime.MinValue when open from the start).
        /// </summary>
        public DateTime from
        {
            get
            {
                DateTime d = DateTime.MaxValue;
                foreach (var e in entries)
                    if (e.startDate < d) d = e.startDate;
                return entries.Count == 0 ? DateTime.MinValue : d;
            }
        }

        /// <summary>
        /// The latest end of all entries (DateTime.MaxValue when open-ended).
        /// </summary>
        public DateTime to
        {
            get
            {
                DateTime d = DateTime.MinValue;
                foreach (var e in entries)
                    if (e.endDate > d) d = e.endDate;
                return entries.Count == 0 ? DateTime.MaxValue : d;
            }
        }

        /// <summary>
        /// Whether server time plus offsetSeconds falls in a window. No entry means always open.
        /// includeStart/includeEnd say whether the exact boundary instants count as inside.
        /// </summary>
        public bool inTime(long offsetSeconds = 0, bool includeStart = true, bool includeEnd = false)
        {
            if (entries.Count == 0)
                return true;
            DateTime now = GameTime.Instance.ServerTime.AddSeconds(offsetSeconds);
            foreach (var e in entries)
            {
                Period p = WindowAt(e, now);
                if (p == null)
                    continue;
                bool afterStart = includeStart ? now >= p.from : now > p.from;
                bool beforeEnd = includeEnd ? now <= p.to : now < p.to;
                if (afterStart && beforeEnd)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The window running now, else the one that opens soonest; null when none is left.
        /// </summary>
        public Period GetNext()
        {
            DateTime now = GameTime.Instance.ServerTime;
            Period best = null;
            foreach (var e in entries)
            {
                Period p = WindowAt(e, now);
                if (p == null)
                    continue;
                if (p.inTime(0))
                    return p;
                if (p.from > now && (best == null || p.from < best.from))
                    best = p;
            }
            return best;
        }

        /// <summary>
        /// Time left in the running window (zero when none runs; MaxValue when it never ends).
        /// </summary>
        public TimeSpan GetRemainTime()
        {
            DateTime now = GameTime.Instance.ServerTime;
            foreach (var e in entries)
            {
                Period p = WindowAt(e, now);
                if (p != null && p.inTime(0))
                    return p.to == DateTime.MaxValue ? TimeSpan.MaxValue : p.to - now;
            }
            if (entries.Count == 0)
                return TimeSpan.MaxValue;
            return TimeSpan.Zero;
        }

        /// <summary>
        /// The window of an entry that contains t, or else its next one after t (null if none).
        /// </summary>
        private static Period WindowAt(Entry e, DateTime t)
        {
            if (e.type != PeriodType.EVERYDAY && e.type != PeriodType.WEEKLY)
            {
                if (t >= e.endDate)
                    return null;
                return new Period { type = e.type, from = e.startDate, to = e.endDate };
            }
            DateTime day = (t < e.startDate ? e.startDate : t).Date;
            for (int i = -1; i < 8; i++)
            {
                DateTime d = day.AddDays(i);
                if (e.type == PeriodType.WEEKLY && (int)d.DayOfWeek != e.regularDay)
                    continue;
                DateTime from = d + e.startTime;
                DateTime to = e.endTime > e.startTime ? d + e.endTime : d.AddDays(1) + e.endTime;
                if (from < e.startDate) from = e.startDate;
                if (to > e.endDate) to = e.endDate;
                if (from >= to || to <= t)
                    continue;
                return new Period { type = e.type, from = from, to = to };
            }
            return null;
        }
    }
}
