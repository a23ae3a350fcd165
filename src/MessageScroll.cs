/*
 * Moves the message scroll bar in step with the tween, setting its value to progress t.
 */
using UnityEngine;

public class MessageScroll : StoryTween
{
    public UIScrollBar bar;

    public override void SetMessage(StoryMessage msg)
    {
        base.SetMessage(msg);
        this.bar = msg.msgScroll;
    }

    protected override void Lerp(float t)
    {
        base.Lerp(t);
        this.bar.value = t;
    }
}
