using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's top field (CoreGameSystem._top_field), behind the enemies: darkPlay dims every
/// widget under it while a dark attack plays, and resumeDarkPlay gives each back the colour it
/// had before.
/// </summary>
public class Field : MonoBehaviour
{
    public Color darkColor = new Color(0.3f, 0.3f, 0.3f, 1f);

    private readonly Dictionary<UIWidget, Color> savedColors = new Dictionary<UIWidget, Color>();

    public bool IsDark
    {
        get { return savedColors.Count > 0; }
    }

    public void darkPlay()
    {
        if (IsDark)
            return;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
        {
            savedColors[w] = w.color;
            w.color = new Color(w.color.r * darkColor.r, w.color.g * darkColor.g, w.color.b * darkColor.b, w.color.a);
        }
    }

    public void resumeDarkPlay()
    {
        foreach (KeyValuePair<UIWidget, Color> pair in savedColors)
        {
            if (pair.Key != null)
                pair.Key.color = pair.Value;
        }
        savedColors.Clear();
    }
}
