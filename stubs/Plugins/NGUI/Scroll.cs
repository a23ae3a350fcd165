// Stand-in for NGUI's layout and scrolling (UIGrid, UITable, UIScrollView, UIWrapContent, UICenterOnChild, SpringPanel, SpringPosition, drag-drop roots): real layout maths, no touch input.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;

    protected bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        var list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || (t && t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
        {
            // Custom sorting leaves the children in hierarchy order in this stub; NGUI's UIGrid
            // sorts them with its onCustomSort comparison when one is set.
            if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
            else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
            else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
        }
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    internal static int SortByName(Transform a, Transform b) => string.Compare(a.name, b.name);
    internal static int SortHorizontal(Transform a, Transform b) => a.localPosition.x.CompareTo(b.localPosition.x);
    internal static int SortVertical(Transform a, Transform b) => b.localPosition.y.CompareTo(a.localPosition.y);

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        ResetPosition(GetChildList());
    }

    void ResetPosition(List<Transform> list)
    {
        mReposition = false;
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            float depth = pos.z;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else pos = arrangement == Arrangement.Horizontal ?
                new Vector3(cellWidth * x, -cellHeight * y, depth) :
                new Vector3(cellWidth * y, -cellHeight * x, depth);
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float fx, fy;
            if (arrangement == Arrangement.Horizontal)
            {
                fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
                fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
            }
            else
            {
                fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
                fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
            }
            foreach (Transform t in list)
            {
                Vector3 pos = t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                t.localPosition = pos;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;

    protected bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        var list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || (t && t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) list.Sort(UIGrid.SortByName);
        else if (sorting == Sorting.Horizontal) list.Sort(UIGrid.SortHorizontal);
        else if (sorting == Sorting.Vertical) list.Sort(UIGrid.SortVertical);
        return list;
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> ch = GetChildList();
        if (ch.Count > 0) RepositionVariableSize(ch);
    }

    void RepositionVariableSize(List<Transform> children)
    {
        float xOffset = 0, yOffset = 0;
        int cols = columns > 0 ? children.Count / columns + 1 : 1;
        int rows = columns > 0 ? columns : children.Count;
        var bounds = new Bounds[cols, rows];
        var boundsRows = new Bounds[rows];
        var boundsCols = new Bounds[cols];
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t, !hideInactive);
            Vector3 scale = t.localScale;
            b.min = Vector3.Scale(b.min, scale);
            b.max = Vector3.Scale(b.max, scale);
            bounds[y, x] = b;
            boundsRows[x].Encapsulate(b);
            boundsCols[y].Encapsulate(b);
            if (++x >= columns && columns > 0) { x = 0; ++y; }
        }
        x = 0; y = 0;
        Vector2 po = NGUIMath.GetPivotOffset(cellAlignment);
        foreach (Transform t in children)
        {
            Bounds b = bounds[y, x];
            Bounds br = boundsRows[x];
            Bounds bc = boundsCols[y];
            Vector3 pos = t.localPosition;
            pos.x = xOffset + b.extents.x - b.center.x;
            pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - br.max.x + br.min.x, po.x) - padding.x;
            if (direction == Direction.Down)
            {
                pos.y = -yOffset - b.extents.y - b.center.y;
                pos.y += Mathf.Lerp(b.max.y - b.min.y - bc.max.y + bc.min.y, 0f, po.y) - padding.y;
            }
            else
            {
                pos.y = yOffset + b.extents.y - b.center.y;
                pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - bc.max.y + bc.min.y, po.y) - padding.y;
            }
            xOffset += br.size.x + padding.x * 2f;
            t.localPosition = pos;
            if (++x >= columns && columns > 0) { x = 0; ++y; xOffset = 0f; yOffset += bc.size.y + padding.y * 2f; }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            po = NGUIMath.GetPivotOffset(pivot);
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            float fx = Mathf.Lerp(0f, b.size.x, po.x);
            float fy = Mathf.Lerp(-b.size.y, 0f, po.y);
            foreach (Transform t in children)
            {
                Vector3 pos = t.localPosition;
                pos.x -= fx;
                pos.y -= fy;
                t.localPosition = pos;
            }
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    /// <summary>
    /// Nothing in this stub drags, so onDragStarted, onDragFinished, onMomentumMove and
    /// onStoppedMoving are never invoked here; NGUI raises them from its press, drag and momentum
    /// handling.
    /// </summary>
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    UIPanel mPanel;
    bool mCalculatedBounds;
    Bounds mBounds;
    bool mIgnoreCallbacks;
    bool mStarted;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

    Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            }
            return mBounds;
        }
    }

    internal bool canMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted;
    internal bool canMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted;

    void Awake()
    {
        if (panel != null && mPanel.clipping == UIDrawCall.Clipping.None) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
        // A scroll view of a placeholder prefab has the scroll bars its prefab would give it: blank ones.
        if (PlaceholderFlag != null && (bool)PlaceholderFlag.GetValue(gameObject))
        {
            if (horizontalScrollBar == null) horizontalScrollBar = BlankBar("horizontalScrollBar");
            if (verticalScrollBar == null) verticalScrollBar = BlankBar("verticalScrollBar");
        }
    }

    static readonly System.Reflection.FieldInfo PlaceholderFlag = typeof(GameObject).GetField("Placeholder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

    UIProgressBar BlankBar(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        return go.AddComponent<UIProgressBar>();
    }

    void OnEnable()
    {
        if (mStarted) CheckScrollbars();
    }

    void Start()
    {
        mStarted = true;
        CheckScrollbars();
    }

    void CheckScrollbars()
    {
        if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
    }

    void OnScrollBar()
    {
        if (mIgnoreCallbacks) return;
        mIgnoreCallbacks = true;
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
        mIgnoreCallbacks = false;
    }

    public void InvalidateBounds() { mCalculatedBounds = false; }

    void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    public void ResetPosition()
    {
        if (!NGUITools.GetActive(this)) return;
        mCalculatedBounds = false;
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
        SetDragAmount(pv.x, 1f - pv.y, true);
    }

    void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (panel == null) return;
        DisableSpring();
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip = mPanel.finalClipRegion;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float left = b.min.x + hx;
        float right = b.max.x - hx;
        float bottom = b.min.y + hy;
        float top = b.max.y - hy;
        if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            left -= mPanel.clipSoftness.x;
            right += mPanel.clipSoftness.x;
            bottom -= mPanel.clipSoftness.y;
            top += mPanel.clipSoftness.y;
        }
        float ox = Mathf.Lerp(left, right, x);
        float oy = Mathf.Lerp(top, bottom, y);
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (canMoveHorizontally) clip.x = ox;
        if (canMoveVertically) clip.y = oy;
        Vector4 cr = mPanel.baseClipRegion;
        mPanel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
        if (updateScrollbars) UpdateScrollbars(false);
    }

    internal void UpdateScrollbars(bool recalculateBounds)
    {
        if (panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
        if (recalculateBounds) mCalculatedBounds = false;
        Bounds b = bounds;
        Vector2 bmin = b.min, bmax = b.max;
        Vector4 clip = mPanel.finalClipRegion;
        if (horizontalScrollBar != null && bmax.x > bmin.x)
        {
            float half = Mathf.Round(((Mathf.RoundToInt(clip.z) >> 1) << 1) * 0.5f);
            if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) half -= mPanel.clipSoftness.x;
            UpdateScrollbar(horizontalScrollBar, clip.x - half - bmin.x, bmax.x - (clip.x + half), bmax.x - bmin.x, half * 2f, false);
        }
        if (verticalScrollBar != null && bmax.y > bmin.y)
        {
            float half = Mathf.Round(((Mathf.RoundToInt(clip.w) >> 1) << 1) * 0.5f);
            if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) half -= mPanel.clipSoftness.y;
            UpdateScrollbar(verticalScrollBar, clip.y - half - bmin.y, bmax.y - (clip.y + half), bmax.y - bmin.y, half * 2f, true);
        }
    }

    void UpdateScrollbar(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
    {
        mIgnoreCallbacks = true;
        float padding;
        if (viewSize < contentSize)
        {
            contentMin = Mathf.Clamp01(contentMin / contentSize);
            contentMax = Mathf.Clamp01(contentMax / contentSize);
            padding = contentMin + contentMax;
            // Only the value is set in this stub; NGUI also sets barSize to 1 minus padding when
            // the slider is a UIScrollBar.
            slider.value = inverted ? (padding > 0.001f ? 1f - contentMin / padding : 0f) : (padding > 0.001f ? contentMin / padding : 1f);
        }
        else
        {
            contentMin = Mathf.Clamp01(-contentMin / contentSize);
            contentMax = Mathf.Clamp01(-contentMax / contentSize);
            padding = contentMin + contentMax;
            slider.value = inverted ? (padding > 0.001f ? 1f - contentMin / padding : 0f) : (padding > 0.001f ? contentMin / padding : 1f);
        }
        mIgnoreCallbacks = false;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    /// <summary>
    /// This stub only finds the scroll view; NGUI's UIDragScrollView also forwards presses, drags
    /// and scroll-wheel input to it.
    /// </summary>
    void Start()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }
}

public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex;
    public int maxIndex;
    public bool hideInactive;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected UIScrollView mScroll;
    protected bool mHorizontal;
    protected bool mFirstTime = true;
    protected List<Transform> mChildren = new List<Transform>();

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
        mFirstTime = false;
    }

    protected virtual void OnMove(UIPanel panel) { WrapContent(); }

    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        mChildren.Sort(mHorizontal ? (Comparison<Transform>)UIGrid.SortHorizontal : UIGrid.SortVertical);
        ResetChildPositions();
    }

    public void SortAlphabetically()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        mChildren.Sort(UIGrid.SortByName);
        ResetChildPositions();
    }

    void CollectChildren()
    {
        mChildren.Clear();
        for (int i = 0; i < mTrans.childCount; ++i)
        {
            Transform t = mTrans.GetChild(i);
            if (hideInactive && !t.gameObject.activeInHierarchy) continue;
            mChildren.Add(t);
        }
    }

    bool CacheScrollView()
    {
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        if (mScroll.movement == UIScrollView.Movement.Horizontal) mHorizontal = true;
        else if (mScroll.movement == UIScrollView.Movement.Vertical) mHorizontal = false;
        else return false;
        return true;
    }

    void ResetChildPositions()
    {
        for (int i = 0; i < mChildren.Count; ++i)
            mChildren[i].localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
    }

    // Moves the children that left the panel's view to the other end, as NGUI does, in this object's space.
    public virtual void WrapContent()
    {
        if (mPanel == null || mScroll == null || mTrans == null) return;
        float extents = itemSize * mChildren.Count * 0.5f;
        Vector4 cr = mPanel.finalClipRegion;
        Transform pt = mPanel.transform;
        Vector3 c0 = mTrans.InverseTransformPoint(pt.TransformPoint(new Vector3(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f, 0f)));
        Vector3 c2 = mTrans.InverseTransformPoint(pt.TransformPoint(new Vector3(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f, 0f)));
        Vector3 center = Vector3.Lerp(c0, c2, 0.5f);
        bool allWithinRange = true;
        float ext2 = extents * 2f;
        float min = (mHorizontal ? c0.x : c0.y) - itemSize;
        float max = (mHorizontal ? c2.x : c2.y) + itemSize;
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            Vector3 pos = t.localPosition;
            float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
            if (distance < -extents || distance > extents)
            {
                float shift = distance < -extents ? ext2 : -ext2;
                if (mHorizontal) pos.x += shift; else pos.y += shift;
                distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
                int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
                // A moved child gets no item callback in this stub; NGUI calls UpdateItem here,
                // which raises onInitializeItem with the child's real index.
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex)) t.localPosition = pos;
                else allWithinRange = false;
            }
            if (cullContent)
            {
                float p = mHorizontal ? t.localPosition.x : t.localPosition.y;
                NGUITools.SetActive(t.gameObject, p > min && p < max);
            }
        }
        mScroll.restrictWithinPanel = !allWithinRange;
        mScroll.InvalidateBounds();
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject => mCenteredObject;

    void Start() { Recenter(); }
    void OnEnable() { if (mScrollView) Recenter(); }

    bool FindScrollView()
    {
        if (mScrollView != null) return true;
        mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView == null) return false;
        mScrollView.onDragFinished += OnDragFinished;
        return true;
    }

    void OnDragFinished() { if (enabled) Recenter(); }

    public void Recenter()
    {
        if (!FindScrollView()) { enabled = false; return; }
        UIPanel panel = mScrollView.panel;
        if (panel == null) return;
        Transform trans = transform;
        if (trans.childCount == 0) return;
        Vector4 cr = panel.finalClipRegion;
        Vector3 center = new Vector3(cr.x, cr.y, 0f);
        Transform pt = panel.transform;
        float min = float.MaxValue;
        Transform closest = null;
        UIGrid grid = GetComponent<UIGrid>();
        IEnumerable<Transform> children = grid != null ? (IEnumerable<Transform>)grid.GetChildList() : ChildrenOf(trans);
        foreach (Transform t in children)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 p = pt.InverseTransformPoint(t.position);
            p.z = 0f;
            float d = (p - center).sqrMagnitude;
            if (d < min) { min = d; closest = t; }
        }
        CenterOn(closest, center);
    }

    static IEnumerable<Transform> ChildrenOf(Transform t)
    {
        for (int i = 0; i < t.childCount; ++i) yield return t.GetChild(i);
    }

    public void CenterOn(Transform target)
    {
        if (!FindScrollView() || mScrollView.panel == null) return;
        Vector4 cr = mScrollView.panel.finalClipRegion;
        CenterOn(target, new Vector3(cr.x, cr.y, 0f));
    }

    // panelCenter is in the panel's own space.
    void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform panelTrans = mScrollView.panel.transform;
            mCenteredObject = target.gameObject;
            Vector3 localOffset = panelTrans.InverseTransformPoint(target.position) - panelCenter;
            if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
            if (!mScrollView.canMoveVertically) localOffset.y = 0f;
            localOffset.z = 0f;
            SpringPanel.Begin(mScrollView.panel.gameObject, panelTrans.localPosition - localOffset, springStrength);
        }
        else mCenteredObject = null;
        onCenter?.Invoke(mCenteredObject);
    }
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        UIPanel panel = GetComponent<UIPanel>();
        Transform trans = transform;
        Vector3 before = trans.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            // Reaching the target only disables the spring in this stub; NGUI's SpringPanel also
            // invokes its onFinished delegate at that point.
            enabled = false;
        }
        trans.localPosition = after;
        Vector3 offset = after - before;
        if (panel != null)
        {
            Vector2 cr = panel.clipOffset;
            cr.x -= offset.x;
            cr.y -= offset.y;
            panel.clipOffset = cr;
        }
        UIScrollView sv = GetComponent<UIScrollView>();
        if (sv != null) sv.UpdateScrollbars(false);
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}

// Nothing in the game starts one; code only finds and disables it.
public class SpringPosition : MonoBehaviour
{
}

public class UIDragDropRoot : MonoBehaviour
{
    public static Transform root;

    void OnEnable() { root = transform; }
    void OnDisable() { if (root == transform) root = null; }
}

public class UIDragDropContainer : MonoBehaviour
{
    public Transform reparentTarget;
}
