/*
 * Detail panel whose UIWidget moves vertically, snapping to fixed Y positions in ShowUI and HideUI
 * and animating between them through Move and Lerp.
 */
using UnityEngine;

public class DetailBottomUI : DetailUI
{
    public UIWidget ui;

    public float hidePosyY = -500;

    public float showPosyY;

    float startY;

    float endY;

    public override void ShowUI()
    {
        base.ShowUI();
        ui.transform.localPosition = new Vector3(0, showPosyY, 0);
    }

    public override void HideUI()
    {
        base.HideUI();
        ui.transform.localPosition = new Vector3(0, hidePosyY, 0);

    }

    protected override System.Collections.IEnumerator Move(bool forward, float dur = 0.3f, float delay = 0)
    {
        // Lerp reads these endpoint fields: forward runs hidden to shown, backward the reverse.
        startY = forward ? hidePosyY : showPosyY;
        endY = forward ? showPosyY : hidePosyY;
        return base.Move(forward, dur, delay);
    }

    protected override void Lerp(bool forward, float t)
    {
        base.Lerp(forward, t);
        // With start -500, end 0 and t 0.5, y is -250.
        var y = Mathf.LerpUnclamped(startY, endY, t);
        ui.transform.localPosition = new Vector3(0, y, 0);
    }
}
