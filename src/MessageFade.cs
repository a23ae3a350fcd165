/*
 * Points the inherited fade at each message's label.
 */
using UnityEngine;

public class MessageFade : StoryFade
{
    public override void SetMessage(StoryMessage msg)
    {
        base.SetMessage(msg);
        this.widget = msg.message;
    }
}
