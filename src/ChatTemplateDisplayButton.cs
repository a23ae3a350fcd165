using System;
using UnityEngine;

/// <summary>
/// One button of the chat phrase/emoji picker: shows a saved phrase or an emoji and reports the
/// tap to the picker.
/// </summary>
public class ChatTemplateDisplayButton : MonoBehaviour
{
    public UILabel label;
    public int templateID;
    public string Text = string.Empty;

    Action<ChatTemplateDisplayButton> onClick;

    public void setTemplateID(int id, Action<ChatTemplateDisplayButton> clicked, ChatTemplateDisplayController.TemplateMode mode)
    {
        templateID = id;
        onClick = clicked;
        Text = ChatSystemConfig.loadTemplateString(id, mode);
        if (label != null) label.text = Text;
    }

    public void SetEmoji(string emoji, Action<ChatTemplateDisplayButton> clicked)
    {
        onClick = clicked;
        Text = emoji;
        if (label != null) label.text = emoji;
    }

    public void OnClick()
    {
        if (onClick != null) onClick(this);
    }
}
