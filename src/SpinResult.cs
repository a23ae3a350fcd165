using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The server's answer to a lucky-wheel spin: the slots hit with their rewards, and the player's
/// wheel record after the spin.
/// </summary>
public struct SpinResult
{
    public List<int> slots;
    public List<RewardData> rewards;
    public UserWheelData userRecord;

    public SpinResult(JSONNode node)
    {
        slots = new List<int>();
        rewards = new List<RewardData>();
        foreach (JSONNode item in node["rewards"].AsArray)
        {
            slots.Add(item["slot"].AsInt);
            rewards.Add(new RewardData(item));
        }
        userRecord = node["user_record"] != null ? new UserWheelData(node["user_record"]) : null;
    }
}
