using UnityEngine;

/// <summary>
/// The story dialog frame; StoryPlayer re-anchors dialog for the battle and menu layouts.
/// </summary>
public class StoryMsgBox : StoryRider
{
    public UIWidget dialog;
}
