// Stand-in for NGUI's UIPanel, UIDrawCall and UIRoot: clip region, depth and scaling state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    public OnClippingMoved onClipMove;

    float mAlpha = 1f;
    int mDepth;
    int mSortingOrder;
    UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    Vector2 mClipSoftness = new Vector2(4f, 4f);
    Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get => mAlpha;
        set => mAlpha = Mathf.Clamp01(value);
    }

    public int depth
    {
        get => mDepth;
        // The depth is only stored in this stub; NGUI's UIPanel also re-sorts its list of panels
        // by depth when the value changes.
        set => mDepth = value;
    }

    public int sortingOrder
    {
        get => mSortingOrder;
        set => mSortingOrder = value;
    }

    public UIDrawCall.Clipping clipping
    {
        get => mClipping;
        set => mClipping = value;
    }

    public Vector2 clipOffset
    {
        get => mClipOffset;
        set
        {
            if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
            {
                mClipOffset = value;
                onClipMove?.Invoke(this);
            }
        }
    }

    public Vector4 baseClipRegion
    {
        get => mClipRange;
        set
        {
            if (Mathf.Abs(mClipRange.x - value.x) > 0.001f || Mathf.Abs(mClipRange.y - value.y) > 0.001f ||
                Mathf.Abs(mClipRange.z - value.z) > 0.001f || Mathf.Abs(mClipRange.w - value.w) > 0.001f)
            {
                mClipRange = value;
                onClipMove?.Invoke(this);
            }
        }
    }

    public Vector2 clipSoftness
    {
        get => mClipSoftness;
        set => mClipSoftness = value;
    }

    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
            return new Vector4(0f, 0f, size.x, size.y);
        }
    }

    public float width => GetViewSize().x;
    public float height => GetViewSize().y;

    Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        Vector2 size = NGUITools.screenSize;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root != null) size *= root.GetPixelSizeAdjustment(Mathf.RoundToInt(size.y));
        return size;
    }

    public override void SetRect(float x, float y, float width, float height)
    {
        int w = Mathf.FloorToInt(width + 0.5f);
        int h = Mathf.FloorToInt(height + 0.5f);
        w = Mathf.Max(2, (w >> 1) << 1);
        h = Mathf.Max(2, (h >> 1) << 1);
        baseClipRegion = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), w, h);
        if (isAnchored) UpdateAnchors();
    }

    protected override void OnAnchor()
    {
        if (mClipping == UIDrawCall.Clipping.None) return;
        Vector3 pos = transform.localPosition;
        Vector4 cr = mClipRange;
        Vector4 sides = new Vector4(pos.x + cr.x - cr.z * 0.5f, pos.y + cr.y - cr.w * 0.5f, pos.x + cr.x + cr.z * 0.5f, pos.y + cr.y + cr.w * 0.5f);
        sides = AnchorSides(sides);
        baseClipRegion = new Vector4((sides.x + sides.z) * 0.5f - pos.x, (sides.y + sides.w) * 0.5f - pos.y, sides.z - sides.x, sides.w - sides.y);
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth;
    public bool fitHeight = true;

    // This player stands in for a phone, so ConstrainedOnMobiles constrains.
    Scaling activeScaling => scalingStyle == Scaling.ConstrainedOnMobiles ? Scaling.Constrained : scalingStyle;

    public int activeHeight
    {
        get
        {
            Vector2 screen = NGUITools.screenSize;
            float aspect = screen.x / screen.y;
            if (activeScaling == Scaling.Flexible)
            {
                if (screen.y < minimumHeight) return minimumHeight;
                if (screen.y > maximumHeight) return maximumHeight;
                return Mathf.RoundToInt(screen.y);
            }
            float initialAspect = (float)manualWidth / manualHeight;
            if (fitWidth && fitHeight) return initialAspect > aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
            if (fitWidth) return Mathf.RoundToInt(manualWidth / aspect);
            if (fitHeight) return manualHeight;
            return initialAspect < aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
        }
    }

    public float pixelSizeAdjustment => GetPixelSizeAdjustment(Mathf.RoundToInt(NGUITools.screenSize.y));

    internal float GetPixelSizeAdjustment(int height)
    {
        height = Mathf.Max(2, height);
        if (activeScaling == Scaling.Constrained) return (float)activeHeight / height;
        if (height < minimumHeight) return (float)minimumHeight / height;
        if (height > maximumHeight) return (float)maximumHeight / height;
        return 1f;
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    // As NGUI: the root is scaled so that its active height fills the orthographic camera (size 1), a pixel a unit.
    void Start() { UpdateScale(); }
    void Update() { UpdateScale(); }
    void UpdateScale()
    {
        float size = 2f / activeHeight;
        if (transform.localScale.x != size) transform.localScale = new Vector3(size, size, size);
    }
}
