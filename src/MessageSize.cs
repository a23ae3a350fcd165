/*
 * Switches the object's scale between scale and 1 as the tween plays forward or backward. It then
 * makes the message label re-anchor.
 */
using UnityEngine;

public class MessageSize : StoryTween
{
    public float scale = 1f;
    public UILabel label;

    public override void SetMessage(StoryMessage msg)
    {
        base.SetMessage(msg);
        this.label = msg.message;
        // Zero duration is set for every message this tween takes.
        this.duration = 0f;
    }

    protected override void StartTween(bool forward)
    {
        if (forward)
        {
            this.transform.localScale = Vector3.one * this.scale;
        }
        else
        {
            this.transform.localScale = Vector3.one;
        }
        // Adds one trailing space to the label on every switch before re-running its anchors.
        this.label.text += " ";
        this.label.UpdateAnchors();
    }

    public override void PlayBackward()
    {
        // Cleared before the base call, so a backward play uses no delay.
        this.delay = 0f;
        base.PlayBackward();
    }
}
