/*
 * Moves the object to the local origin when playing forward. Playing backward, it places the
 * object relative to the panel's clip region and the label's printed size.
 */
using UnityEngine;

public class MessageCenter : StoryTween
{
	public UIPanel panel;
	public UILabel label;
    public override void SetMessage(StoryMessage msg)
    {
        base.SetMessage(msg);
        this.panel = msg.msgPanel;
        this.label = msg.message;
    }

    protected override void StartTween(bool forward)
    {
        if (forward)
        {
            this.transform.localPosition = Vector3.zero;
            return;
        }
        float num = 0f;
        float num2 = 0f;
        num += this.panel.baseClipRegion.x;
        num2 += this.panel.baseClipRegion.y;
        // Shifts left by half the label width and up by its full height: clip centre (0,0) with
        // printed size 200×40 gives (-100, 40).
        num -= this.label.printedSize.x / 2f;
        num2 += this.label.printedSize.y;
        this.transform.localPosition = new Vector3(num, num2, 0f);
    }
}
