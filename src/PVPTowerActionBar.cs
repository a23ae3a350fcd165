using UnityEngine;

/// <summary>
/// A PvP-tower action-point bar on a pet card or god banner: the points left against the
/// maximum, as a fill and an "n/max" label.
/// </summary>
public class PVPTowerActionBar : MonoBehaviour
{
    public UIProgressBar bar;

    public UILabel label;

    public int current;

    public int max;

    public void Setup(int current, int max)
    {
        this.current = current;
        this.max = max;
        if (bar != null)
        {
            bar.value = max > 0 ? Mathf.Clamp01((float)current / max) : 0f;
        }
        if (label != null)
        {
            label.text = current + "/" + max;
        }
    }
}
