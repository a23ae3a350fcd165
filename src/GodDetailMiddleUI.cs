using UnityEngine;

/// <summary>
/// Middle panel of the god (companion) detail page: it fades in and out in place rather than
/// sliding (alpha 1 shown, 0 hidden).
/// </summary>
public class GodDetailMiddleUI : DetailUI
{
    public UIWidget ui;

    public override void ShowUI()
    {
        base.ShowUI();
        if (ui != null)
        {
            ui.alpha = 1f;
        }
    }

    public override void HideUI()
    {
        base.HideUI();
        if (ui != null)
        {
            ui.alpha = 0f;
        }
    }

    protected override void Lerp(bool forward, float t)
    {
        base.Lerp(forward, t);
        if (ui != null)
        {
            ui.alpha = forward ? Mathf.Clamp01(t) : 1f - Mathf.Clamp01(t);
        }
    }
}
