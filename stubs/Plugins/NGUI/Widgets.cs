// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UI2DSprite, UITexture, UIAtlas, NGUIText): state and simple layout only; draws nothing.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            Set(relative, absolute);
        }
    }

    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    public UIRect parent => NGUITools.FindInParents<UIRect>(transform.parent);
    protected bool isAnchored => leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target;

    public virtual void SetRect(float x, float y, float width, float height) { }

    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    protected virtual void OnAnchor() { }
    protected virtual void OnStart() { }

    protected void Start()
    {
        OnStart();
        if (updateAnchors != AnchorUpdate.OnUpdate) UpdateAnchors();
    }

    protected void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
    }

    // The rectangle (left, bottom, right, top) that an anchor target spans, in this object's parent space.
    internal Vector4 TargetSides(Transform target)
    {
        Transform parent = transform.parent;
        Vector3 a, b;
        UIWidget w = target.GetComponent<UIWidget>();
        UIPanel p = w == null ? target.GetComponent<UIPanel>() : null;
        if (w != null)
        {
            Vector2 po = w.pivotOffset;
            a = new Vector3(-po.x * w.width, -po.y * w.height, 0f);
            b = new Vector3(a.x + w.width, a.y + w.height, 0f);
        }
        else if (p != null)
        {
            Vector4 cr = p.finalClipRegion;
            a = new Vector3(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f, 0f);
            b = new Vector3(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f, 0f);
        }
        else a = b = Vector3.zero;
        a = target.TransformPoint(a);
        b = target.TransformPoint(b);
        if (parent != null) { a = parent.InverseTransformPoint(a); b = parent.InverseTransformPoint(b); }
        return new Vector4(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
    }

    // Applies the anchors to a rectangle given as its sides in parent space; returns the new sides.
    internal Vector4 AnchorSides(Vector4 sides)
    {
        if (leftAnchor.target) { Vector4 t = TargetSides(leftAnchor.target); sides.x = Mathf.Lerp(t.x, t.z, leftAnchor.relative) + leftAnchor.absolute; }
        if (rightAnchor.target) { Vector4 t = TargetSides(rightAnchor.target); sides.z = Mathf.Lerp(t.x, t.z, rightAnchor.relative) + rightAnchor.absolute; }
        if (bottomAnchor.target) { Vector4 t = TargetSides(bottomAnchor.target); sides.y = Mathf.Lerp(t.y, t.w, bottomAnchor.relative) + bottomAnchor.absolute; }
        if (topAnchor.target) { Vector4 t = TargetSides(topAnchor.target); sides.w = Mathf.Lerp(t.y, t.w, topAnchor.relative) + topAnchor.absolute; }
        return sides;
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    protected Color mColor = Color.white;
    protected Pivot mPivot = Pivot.Center;
    protected int mWidth = 100;
    protected int mHeight = 100;
    protected int mDepth;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;
    public bool autoResizeBoxCollider;
    public UIGeometry geometry = new UIGeometry();

    public Color color
    {
        get => mColor;
        set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
    }

    public override float alpha
    {
        get => mColor.a;
        set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
    }

    public Pivot pivot
    {
        get => mPivot;
        set
        {
            if (mPivot == value) return;
            // The widget keeps its place on screen: its origin moves to the new pivot point.
            Vector2 before = pivotOffset;
            mPivot = value;
            Vector2 after = pivotOffset;
            Vector3 pos = transform.localPosition;
            Vector3 ls = transform.localScale;
            pos.x += (after.x - before.x) * mWidth * ls.x;
            pos.y += (after.y - before.y) * mHeight * ls.y;
            transform.localPosition = pos;
            MarkAsChanged();
        }
    }

    internal Vector2 pivotOffset => NGUIMath.GetPivotOffset(mPivot);

    public int width
    {
        get => mWidth;
        set
        {
            value = Mathf.Max(2, value);
            if (mWidth == value) return;
            mWidth = value;
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(2, Mathf.RoundToInt(mWidth / aspectRatio));
            OnSizeChanged();
        }
    }

    public int height
    {
        get => mHeight;
        set
        {
            value = Mathf.Max(2, value);
            if (mHeight == value) return;
            mHeight = value;
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(2, Mathf.RoundToInt(mHeight * aspectRatio));
            OnSizeChanged();
        }
    }

    public int depth
    {
        get => mDepth;
        set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } }
    }

    public Vector2 localSize => new Vector2(mWidth, mHeight);

    public virtual Texture mainTexture { get => null; set { } }
    public virtual Material material { get => null; set { } }

    void OnSizeChanged()
    {
        if (autoResizeBoxCollider) ResizeCollider();
        MarkAsChanged();
    }

    public virtual void MarkAsChanged() { }

    public void SetDirty() => MarkAsChanged();

    public bool UpdateVisibility(bool visibleByAlpha, bool visibleByPanel) => visibleByAlpha && visibleByPanel;

    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(2, w);
        mHeight = Mathf.Max(2, h);
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(2, Mathf.RoundToInt(mWidth / aspectRatio));
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(2, Mathf.RoundToInt(mHeight * aspectRatio));
        OnSizeChanged();
    }

    public override void SetRect(float x, float y, float width, float height)
    {
        Vector2 po = pivotOffset;
        float fx = Mathf.Lerp(x, x + width, po.x);
        float fy = Mathf.Lerp(y, y + height, po.y);
        int finalWidth = Mathf.FloorToInt(width + 0.5f);
        int finalHeight = Mathf.FloorToInt(height + 0.5f);
        if (po.x == 0.5f) finalWidth = (finalWidth >> 1) << 1;
        if (po.y == 0.5f) finalHeight = (finalHeight >> 1) << 1;
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos.x = Mathf.Floor(fx + 0.5f);
        pos.y = Mathf.Floor(fy + 0.5f);
        t.localPosition = pos;
        SetDimensions(finalWidth, finalHeight);
    }

    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        UpdateAnchors();
    }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        UpdateAnchors();
    }

    protected override void OnAnchor()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        Vector2 po = pivotOffset;
        Vector4 sides = new Vector4(pos.x - po.x * mWidth, pos.y - po.y * mHeight, 0f, 0f);
        sides.z = sides.x + mWidth;
        sides.w = sides.y + mHeight;
        sides = AnchorSides(sides);
        int w = Mathf.FloorToInt(sides.z - sides.x + 0.5f);
        int h = Mathf.FloorToInt(sides.w - sides.y + 0.5f);
        pos.x = Mathf.Lerp(sides.x, sides.z, po.x);
        pos.y = Mathf.Lerp(sides.y, sides.w, po.y);
        t.localPosition = pos;
        if (w != mWidth || h != mHeight) SetDimensions(w, h);
    }

    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        Vector3 ls = t.localScale;
        t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
    }

    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector2 po = pivotOffset;
        box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }
}

// Nothing is drawn, so a widget's geometry stays empty.
public class UIGeometry
{
    public BetterList<Vector3> verts = new BetterList<Vector3>();
}

public class BetterList<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i] { get => buffer[i]; set => buffer[i] = value; }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    protected float mFillAmount = 1f;
    protected Flip mFlip = Flip.Nothing;

    public Flip flip { get => mFlip; set { if (mFlip != value) { mFlip = value; MarkAsChanged(); } } }
    public float fillAmount
    {
        get => mFillAmount;
        set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } }
    }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
}

// Atlases hold no image here; their sprite list is empty unless code fills it.
public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    internal UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in spriteList)
            if (sd != null && sd.name == name) return sd;
        return null;
    }
}

public class UIFont : MonoBehaviour
{
}

public class UISprite : UIBasicSprite
{
    protected UIAtlas mAtlas;
    [SerializeField] protected string mSpriteName;

    public UIAtlas atlas
    {
        get => mAtlas;
        set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
    }

    public string spriteName
    {
        get => mSpriteName;
        set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
    }

    public UISpriteData GetAtlasSprite() => mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sd = GetAtlasSprite();
        if (sd == null) return;
        int w = sd.width, h = sd.height;
        if (w > 0 && h > 0) { mWidth = Mathf.Max(2, w); mHeight = Mathf.Max(2, h); MarkAsChanged(); }
    }
}

public class UI2DSprite : UIBasicSprite
{
    Sprite mSprite;

    public Sprite sprite2D
    {
        get => mSprite;
        set { if (mSprite != value) { mSprite = value; MarkAsChanged(); } }
    }

    public override Texture mainTexture { get => mSprite != null ? mSprite.texture : null; set { } }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mSprite == null) return;
        Rect r = mSprite.rect;
        int w = Mathf.RoundToInt(r.width), h = Mathf.RoundToInt(r.height);
        if (w > 0 && h > 0) { mWidth = Mathf.Max(2, w); mHeight = Mathf.Max(2, h); MarkAsChanged(); }
    }
}

public class UITexture : UIBasicSprite
{
    Texture mTexture;
    Material mMat;
    Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture
    {
        get => mTexture != null ? mTexture : mMat != null ? mMat.mainTexture : null;
        set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
    }

    public override Material material
    {
        get => mMat;
        set { if (mMat != value) { mMat = value; MarkAsChanged(); } }
    }

    public Rect uvRect
    {
        get => mRect;
        set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex == null) return;
        int w = Mathf.RoundToInt(tex.width * mRect.width), h = Mathf.RoundToInt(tex.height * mRect.height);
        if (w > 0 && h > 0) { mWidth = Mathf.Max(2, w); mHeight = Mathf.Max(2, h); MarkAsChanged(); }
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    protected string mText = "";
    protected int mPrintedSize;
    protected int mFontSize = 16;
    protected FontStyle mFontStyle = FontStyle.Normal;
    protected Font mTrueTypeFont;
    protected Overflow mOverflow = Overflow.ShrinkContent;
    protected NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    protected Effect mEffectStyle = Effect.None;
    protected int mSpacingY;
    protected bool mApplyGradient;
    Vector2 mCalculatedSize = Vector2.zero;
    bool mShouldBeProcessed = true;

    static readonly List<UILabel> mList = new List<UILabel>();

    // The game calls this after fonts may have been rebuilt: every enabled label lays its text out again.
    public static void RebuildTTF()
    {
        foreach (UILabel lbl in mList.ToArray()) if (lbl != null) lbl.ProcessAndRequest();
    }

    void OnEnable() { mList.Add(this); }
    void OnDisable() { mList.Remove(this); }

    public virtual string text
    {
        get => mText;
        set
        {
            if (mText == value) return;
            if (string.IsNullOrEmpty(value))
            {
                if (!string.IsNullOrEmpty(mText)) { mText = ""; MarkAsChanged(); ProcessAndRequest(); }
            }
            else if (mText != value)
            {
                mText = value;
                MarkAsChanged();
                ProcessAndRequest();
            }
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }

    public int fontSize
    {
        get => mFontSize;
        set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; MarkAsChanged(); ProcessAndRequest(); } }
    }

    public FontStyle fontStyle
    {
        get => mFontStyle;
        set { if (mFontStyle != value) { mFontStyle = value; MarkAsChanged(); ProcessAndRequest(); } }
    }

    public Font trueTypeFont
    {
        get => mTrueTypeFont;
        set { if (mTrueTypeFont != value) { mTrueTypeFont = value; MarkAsChanged(); ProcessAndRequest(); } }
    }

    public Overflow overflowMethod
    {
        get => mOverflow;
        set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); ProcessAndRequest(); } }
    }

    public NGUIText.Alignment alignment
    {
        get => mAlignment;
        set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } }
    }

    public Effect effectStyle
    {
        get => mEffectStyle;
        set { if (mEffectStyle != value) { mEffectStyle = value; MarkAsChanged(); } }
    }

    public int spacingY
    {
        get => mSpacingY;
        set { if (mSpacingY != value) { mSpacingY = value; MarkAsChanged(); ProcessAndRequest(); } }
    }

    public bool applyGradient
    {
        get => mApplyGradient;
        set { if (mApplyGradient != value) { mApplyGradient = value; MarkAsChanged(); } }
    }

    public Vector2 printedSize { get { if (mShouldBeProcessed) ProcessText(); return mCalculatedSize; } }

    protected override void OnStart()
    {
        base.OnStart();
        ProcessText();
    }

    public override void MarkAsChanged()
    {
        mShouldBeProcessed = true;
        base.MarkAsChanged();
    }

    public void ProcessAndRequest()
    {
        mShouldBeProcessed = true;
        ProcessText();
    }

    // Lays the text out with NGUIText's glyph estimate: wraps to the width (unless resizing freely),
    // shrinks the font for ShrinkContent and resizes the widget for ResizeFreely/ResizeHeight.
    void ProcessText()
    {
        mShouldBeProcessed = false;
        string plain = NGUIText.StripSymbols(mText);
        int size = mFontSize;
        List<string> lines;
        float w;
        while (true)
        {
            lines = NGUIText.WrapLines(plain, size, mOverflow == Overflow.ResizeFreely ? float.MaxValue : mWidth, out w);
            float h = lines.Count * (size + mSpacingY) - (lines.Count > 0 ? mSpacingY : 0);
            if (mOverflow != Overflow.ShrinkContent || size <= 1 || h <= mHeight) break;
            --size;
        }
        mPrintedSize = size;
        float printedHeight = lines.Count == 0 ? 0f : lines.Count * (size + mSpacingY) - mSpacingY;
        if (mOverflow == Overflow.ClampContent)
        {
            int maxLines = Mathf.Max(1, (mHeight + mSpacingY) / Mathf.Max(1, size + mSpacingY));
            if (lines.Count > maxLines) lines.RemoveRange(maxLines, lines.Count - maxLines);
            printedHeight = Mathf.Min(printedHeight, lines.Count * (size + mSpacingY) - mSpacingY);
        }
        mCalculatedSize = new Vector2(w, printedHeight);
        if (mOverflow == Overflow.ResizeFreely)
        {
            mWidth = Mathf.Max(2, Mathf.RoundToInt(w));
            mHeight = Mathf.Max(2, Mathf.RoundToInt(printedHeight));
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            mHeight = Mathf.Max(2, Mathf.RoundToInt(printedHeight));
        }
        NGUIText.fontSize = size;
    }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    public static Font dynamicFont;
    public static int fontSize = 16;

    static readonly Regex Symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisu]|/?sub|/?sup|/?url(?:=[^\]]*)?|/?c|/?t)\]");

    internal static string StripSymbols(string text) => string.IsNullOrEmpty(text) ? "" : Symbols.Replace(text, "");

    // No glyph data exists here: a full-width character is as wide as the font size, any other half as wide.
    internal static float CharWidth(int ch, int size)
    {
        if (ch == '\n' || ch == '\r') return 0f;
        bool wide = ch >= 0x1100 && (ch <= 0x115F || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3)
            || (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFF00 && ch <= 0xFF60) || (ch >= 0xFFE0 && ch <= 0xFFE6)
            || (ch >= 0x2000 && ch <= 0x200A) || ch >= 0xD800 && ch <= 0xDFFF);
        return wide ? size : size * 0.5f;
    }

    public static float GetGlyphWidth(int ch, int prev) => CharWidth(ch, fontSize);

    internal static List<string> WrapLines(string text, int size, float maxWidth, out float widest)
    {
        var lines = new List<string>();
        widest = 0f;
        if (string.IsNullOrEmpty(text)) return lines;
        foreach (string para in text.Replace("\\n", "\n").Split('\n'))
        {
            var line = new StringBuilder();
            float lw = 0f;
            foreach (char c in para)
            {
                float cw = CharWidth(c, size);
                if (lw + cw > maxWidth && line.Length > 0)
                {
                    lines.Add(line.ToString());
                    widest = Mathf.Max(widest, lw);
                    line.Clear();
                    lw = 0f;
                }
                line.Append(c);
                lw += cw;
            }
            lines.Add(line.ToString());
            widest = Mathf.Max(widest, lw);
        }
        return lines;
    }
}

public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;

    UISprite mSprite;
    List<string> mNames = new List<string>();
    float mDelta;
    int mIndex;

    void Start()
    {
        mSprite = GetComponent<UISprite>();
        mNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
            foreach (UISpriteData sd in mSprite.atlas.spriteList)
                if (sd != null) mNames.Add(sd.name);
        mNames.Sort(string.CompareOrdinal);
    }

    void Update()
    {
        if (mNames.Count < 2 || framesPerSecond <= 0) return;
        mDelta += Time.unscaledDeltaTime;
        float rate = 1f / framesPerSecond;
        while (rate < mDelta)
        {
            mDelta -= rate;
            if (++mIndex >= mNames.Count) mIndex = 0;
            mSprite.spriteName = mNames[mIndex];
        }
    }
}
