using SimpleJSON;
using UnityEngine;

/// <summary>
/// The VIP progress bar: the player's VIP rank and the points gathered toward the next one, from
/// the progression record the server answers ("progression_level", "progression_point",
/// "next_level_point").
/// </summary>
public class ProgressionBar : MonoBehaviour
{
    public UILabel vipLabel;
    public UILabel pointLabel;
    public UIProgressBar bar;

    public void SetData(JSONNode record)
    {
        int level = record["progression_level"].AsInt;
        int point = record["progression_point"].AsInt;
        int next = record["next_level_point"].AsInt;
        // The shown VIP rank is the progression level minus one, as on the top bar.
        vipLabel.text = "VIP" + Mathf.Max(0, level - 1);
        pointLabel.text = next > 0 ? point + "/" + next : point.ToString();
        bar.value = next > 0 ? Mathf.Clamp01((float)point / next) : 1f;
    }
}
