/*
 * Builds a time slot from a JSON node. The start and end date-times are parsed with a fixed format
 * and marked Local, and the end can take a seconds offset. The start and end times of day fall
 * back to zero when they cannot be parsed. A null node leaves every field at its default.
 */
using System;
using SimpleJSON;

public class RedirectTimeSlot
{
	public int type;
	public int regular_day;
	public DateTime startDateTime;
	public TimeSpan startTime;
	public DateTime endDateTime;
	public TimeSpan endTime;

	public RedirectTimeSlot(JSONNode node, double endTimeOffSet = 0.0)
    {
        if (node != null)
        {
            string timeFormat = "yyyy-MM-dd HH:mm:ss";
            string utcNow = "0000-00-00 00:00:00";

            this.type = node["type"].AsInt;
            this.regular_day = node["regular_day"].AsInt;

            // When the value equals the placeholder, the field keeps default(DateTime). Any other
            // value must match timeFormat exactly, or ParseExact throws.
            if (utcNow != node["start_datetime"].Value)
            {
                this.startDateTime = DateTime.SpecifyKind(DateTime.ParseExact(node["start_datetime"].Value, timeFormat, null), DateTimeKind.Local);
            }

            if (utcNow != node["end_datetime"].Value)
            {
                this.endDateTime = DateTime.SpecifyKind(DateTime.ParseExact(node["end_datetime"].Value, timeFormat, null), DateTimeKind.Local);
                // Only a positive offset applies, so 30.0 moves the end 30 seconds later.
                if (endTimeOffSet > 0)
                {
                    this.endDateTime = endDateTime.AddSeconds(endTimeOffSet);
                }
            }

            if (!TimeSpan.TryParse(node["start_time"], out this.startTime))
            {
                this.startTime = TimeSpan.Zero;
            }

            if (!TimeSpan.TryParse(node["end_time"], out this.endTime))
            {
                this.endTime = TimeSpan.Zero;
            }
        }
    }
}
