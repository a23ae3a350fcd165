using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The damage ranking panel of a guild raid battle: member name and damage, highest first.
/// </summary>
public class GuildBossRanking : MonoBehaviour
{
    public UILabel[] nameLabels;
    public UILabel[] damageLabels;

    /// <summary>Shows the list (objects with "name" and "damage"), sorted by damage.</summary>
    public void Show(JSONNode list)
    {
        var rows = new List<JSONNode>();
        if (list != null)
            foreach (JSONNode n in list.AsArray)
                rows.Add(n);
        rows.Sort((a, b) => b["damage"].AsDouble.CompareTo(a["damage"].AsDouble));
        int count = nameLabels == null ? 0 : nameLabels.Length;
        for (int i = 0; i < count; i++)
        {
            bool has = i < rows.Count;
            if (nameLabels[i] != null)
                nameLabels[i].text = has ? rows[i]["name"].Value : string.Empty;
            if (damageLabels != null && i < damageLabels.Length && damageLabels[i] != null)
                damageLabels[i].text = has ? rows[i]["damage"].Value : string.Empty;
        }
    }
}
