using UnityEngine;

/// <summary>
/// The floating back button on the left edge. It slides in and out sideways, docked under the top
/// bar or, when the bottom bar is hidden, near the bottom. PagesManager hangs its back handler on
/// eventTrigger.onClick.
/// </summary>
public class NavBackButton : NavTweenSlide
{
    public UIWidget widget;
    private UIEventTrigger _eventTrigger;

    /// <summary>The button's own trigger, so a tap on this object runs the back handlers.</summary>
    public UIEventTrigger eventTrigger
    {
        get
        {
            if (_eventTrigger == null)
            {
                _eventTrigger = NGUITools.AddMissingComponent<UIEventTrigger>(gameObject);
            }
            return _eventTrigger;
        }
    }

    /// <summary>The tappable area of the button (this object, with a widget for the tutorial finger).</summary>
    public GameObject box
    {
        get
        {
            NGUITools.AddMissingComponent<UIWidget>(gameObject);
            return gameObject;
        }
    }

    /// <summary>
    /// Mirrors the chat button on the left: hidden at x -435, shown at -320; y -200 under the top
    /// bar, -533 when docked at the bottom.
    /// </summary>
    public override void SetDock(bool onBottom = false)
    {
        posUpIn = new Vector3(-435f, -200f, 0f);
        posUpOut = new Vector3(-320f, -200f, 0f);
        posDnIn = new Vector3(-435f, -533f, 0f);
        posDnOut = new Vector3(-320f, -533f, 0f);
        if (posA == Vector3.zero)
        {
            posA = posUpIn;
        }
        if (posB == Vector3.zero)
        {
            posB = posUpOut;
        }
        isOnScreenBottom = onBottom;
    }
}
