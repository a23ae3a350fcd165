using UnityEngine;

/// <summary>
/// The speaker's name and the line of text in the story dialog. Effects it rides on are pointed at
/// it through StoryTween.SetMessage.
/// </summary>
public class StoryMessage : StoryRider
{
    public UIPanel msgPanel;

    public UILabel message;

    public UIScrollBar msgScroll;

    public UILabel nameLabel;

    /// <summary>Shown only while a speaker name is set.</summary>
    public GameObject namePlate;

    public void Show(string name, string text)
    {
        if (nameLabel != null) nameLabel.text = name;
        if (namePlate != null) namePlate.SetActive(!string.IsNullOrEmpty(name));
        message.text = text;
        if (msgScroll != null) msgScroll.value = 0f;
    }

    protected override void OnBoard(StoryTween tween)
    {
        tween.SetMessage(this);
    }
}
