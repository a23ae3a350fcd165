using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission marks of a stage battle: the missions the system settings know (AddNeed), the count of
/// team pets per colour, and the "no pet of colour X" missions 10-14 worked out from them.
/// </summary>
public class MissionNormal : MonoBehaviour
{
    public List<string> needs = new List<string>();

    public int countPetRed;
    public int countPetBlue;
    public int countPetGreen;
    public int countPetYellow;
    public int countPetDark;

    /// <summary>A combo of at least 3 (the marks latch on once reached).</summary>
    public bool mission7;
    /// <summary>A combo of at least 5.</summary>
    public bool mission8;
    /// <summary>A combo of at least 10.</summary>
    public bool mission9;
    /// <summary>A combo of at least 6.</summary>
    public bool mission45;
    /// <summary>A combo of at least 7.</summary>
    public bool mission46;
    /// <summary>A combo of at least 8.</summary>
    public bool mission47;
    /// <summary>A combo of at least 9.</summary>
    public bool mission48;
    /// <summary>No blue pet in the team.</summary>
    public bool mission10;
    /// <summary>No red pet.</summary>
    public bool mission11;
    /// <summary>No green pet.</summary>
    public bool mission12;
    /// <summary>No yellow pet.</summary>
    public bool mission13;
    /// <summary>No dark pet.</summary>
    public bool mission14;

    public void AddNeed(string missionId)
    {
        if (!needs.Contains(missionId))
            needs.Add(missionId);
    }

    public bool Needs(string missionId)
    {
        return needs.Contains(missionId);
    }

    /// <summary>Whether the mission of that id (one of the marks above) was reached; other ids never are.</summary>
    public bool IsDone(string missionId)
    {
        switch (missionId)
        {
            case "7": return mission7;
            case "8": return mission8;
            case "9": return mission9;
            case "10": return mission10;
            case "11": return mission11;
            case "12": return mission12;
            case "13": return mission13;
            case "14": return mission14;
            case "45": return mission45;
            case "46": return mission46;
            case "47": return mission47;
            case "48": return mission48;
        }
        return false;
    }
}
