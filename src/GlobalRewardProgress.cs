/// <summary>
/// Reads an event id and two unsigned progress counters from a JSON node.
/// </summary>
public struct GlobalRewardProgress
{
    public int eventId;
    public uint progress1;
    public uint progress2;
    public GlobalRewardProgress(SimpleJSON.JSONNode json)
    {
        this.eventId = json["event_id"].AsInt;
        progress1 = 0;
        progress2 = 0;
        // Unparsable or negative text leaves the counter at 0.
        uint.TryParse(json["reward_data_1"].Value, out progress1);
        uint.TryParse(json["reward_data_2"].Value, out progress2);
    }
}
