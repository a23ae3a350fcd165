using System.Collections.Generic;

public partial class PlayerData
{
    /// <summary>
    /// Opening times of the timed battles by battle id; a battle with an entry is listed only
    /// while it runs. Each BattleObject read with a "timeslot_detail" adds its own.
    /// </summary>
    public Dictionary<string, Timeslot> battleTimeslots = new Dictionary<string, Timeslot>();
}
