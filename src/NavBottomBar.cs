/*
 * Bottom navigation bar that recomputes its tween endpoints from the screen anchor every time its
 * visibility changes.
 */
using UnityEngine;

public class NavBottomBar : NavTween
{
    public UIWidget widget;
    public UIWidget coopHelpMessage;
    public UIWidget iconMain;
    public UIWidget iconTeam;
    public UIWidget iconSummon;
    public UIWidget iconShop;
    public UIWidget iconGuild;
    public UIWidget iconFriend;

    public override void Visible(bool show, bool withTween = true)
    {

        Transform bottomCenter = MainSceneController.Instance.ScreenAnchor.BottomCenter.transform;
        // posB is the anchor's world position; posA is an offset of -120 in y, mapped through the
        // anchor's own transform.
        posB = bottomCenter.position;
        posA = bottomCenter.TransformPoint(bottomCenter.localPosition + new Vector3(0, -120f, 0));
        base.Visible(show, withTween);
    }
}
