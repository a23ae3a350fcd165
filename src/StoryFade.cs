using UnityEngine;

/// <summary>
/// Fades widget's alpha from "from" to "to" as the story effect plays forward.
/// </summary>
public class StoryFade : StoryTween
{
    public UIWidget widget;

    public float from = 0f;

    public float to = 1f;

    protected override void Lerp(float t)
    {
        base.Lerp(t);
        if (widget != null) widget.alpha = Mathf.Lerp(from, to, t);
    }
}
