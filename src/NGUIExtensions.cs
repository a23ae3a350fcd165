using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on NGUI widgets, grids and scroll views, called as extension methods.
/// </summary>
public static class NGUIExtensions
{
    /// <summary>
    /// Destroys every child of the grid. They are unparented first, so cells added right after
    /// (before the destroy takes effect) are the only ones the grid lays out.
    /// </summary>
    public static void RemoveAllChild(this UIGrid grid)
    {
        RemoveChildren(grid.transform);
    }

    /// <summary>
    /// Destroys every child of the wrap content, as RemoveAllChild on a grid does.
    /// </summary>
    public static void RemoveAllChild(this UIWrapContent wrap)
    {
        RemoveChildren(wrap.transform);
    }

    static void RemoveChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Swaps the sprite's atlas for the loaded bundle atlas of the same name, when one is loaded
    /// (the one-sprite form of Utility.UpgradeBundleAtlas).
    /// </summary>
    public static void UpgradeBundleAtlas(this UISprite sprite)
    {
        if (sprite == null || sprite.atlas == null)
            return;
        UIAtlas bundled;
        if (HA.KeepAtlas.GetInstance().atlases.TryGetValue(sprite.atlas.name, out bundled) && bundled != null)
            sprite.atlas = bundled;
    }

    /// <summary>
    /// Shows from on the label at once, then counts it to to over NumberLabel's duration, in plain
    /// digits (so the text parses back as an int).
    /// </summary>
    public static void NumberTo(this UILabel label, int from, int to)
    {
        NumberLabel counter = label.GetComponent<NumberLabel>();
        if (counter == null)
            counter = label.gameObject.AddComponent<NumberLabel>();
        counter.label = label;
        counter.Set(from);
        counter.SetNumberTo(to);
    }

    /// <summary>
    /// Presses the button from code: its OnClick handlers run as for a tap (UIButton.onClick
    /// while the button is enabled, UIEventListener and any other OnClick receiver).
    /// </summary>
    public static void ClickIt(this UIButton button)
    {
        if (button == null)
            return;
        button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Scrolls to the neighbour of the centred child, through the UICenterOnChild under the scroll
    /// view: next = true takes the one after it (right, or below on a vertical view), false the one
    /// before it. Nothing happens at either end, but for a wrap content's children: they go round
    /// in their order, as it moves the first behind the last, and the one scrolled to shows.
    /// </summary>
    public static void ScrollToNext(this UIScrollView scrollView, bool next)
    {
        UICenterOnChild center = scrollView.GetComponentInChildren<UICenterOnChild>();
        if (center == null)
            return;
        if (center.centeredObject == null)
            center.Recenter();
        GameObject current = center.centeredObject;
        if (current == null)
            return;
        bool horizontal = scrollView.movement != UIScrollView.Movement.Vertical;
        float currentPos = Along(current.transform, horizontal);
        Transform best = null;
        float bestPos = 0f;
        int count = center.transform.childCount;
        if (center.GetComponents<UIWrapContent>().Length > 0)
        {
            best = center.transform.GetChild((current.transform.GetSiblingIndex() + (next ? 1 : count - 1)) % count);
            best.gameObject.SetActive(true);
        }
        else foreach (Transform child in ChildrenOf(center.transform))
        {
            if (child == current.transform || !child.gameObject.activeInHierarchy)
                continue;
            float pos = Along(child, horizontal);
            bool ahead = next ? pos > currentPos : pos < currentPos;
            if (ahead && (best == null || (next ? pos < bestPos : pos > bestPos)))
            {
                best = child;
                bestPos = pos;
            }
        }
        if (best != null)
            center.CenterOn(best);
    }

    // Position along the scrolling direction, growing towards "next" (right, or down).
    static float Along(Transform t, bool horizontal)
    {
        return horizontal ? t.localPosition.x : -t.localPosition.y;
    }

    static IEnumerable<Transform> ChildrenOf(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
            yield return t.GetChild(i);
    }

    /// <summary>
    /// After the children changed (added, resized, moved): the scroll view measures its content
    /// again, and a ScaleChild on it rescales the children by their distance from the centre.
    /// </summary>
    public static void UpdateChildSize(this UIScrollView scrollView)
    {
        scrollView.InvalidateBounds();
        foreach (ScaleChild scale in scrollView.GetComponents<ScaleChild>())
            scale.ReScaleChild();
    }

    /// <summary>
    /// Stops any spring still moving the view, measures the content again and moves it back to
    /// its start (the content pivot).
    /// </summary>
    public static void ResetScrollView(this UIScrollView scrollView)
    {
        SpringPanel spring = scrollView.GetComponent<SpringPanel>();
        if (spring != null)
            spring.enabled = false;
        scrollView.InvalidateBounds();
        scrollView.ResetPosition();
    }
}
