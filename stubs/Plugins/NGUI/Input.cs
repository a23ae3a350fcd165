// Stand-in for NGUI's interactive controls (UIButtonColor, UIButton, UIButtonScale, UIToggle, UIInput, UIProgressBar, UISlider, UIScrollBar, UIPopupList): real state and callbacks, no touch input.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hover and press messages go unhandled here, unlike in NGUI, so the state changes only through
/// SetState, isEnabled and defaultColor.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    protected Color mDefaultColor = Color.white;
    protected bool mInitDone;
    protected UIWidget mWidget;
    protected State mState = State.Normal;

    public Color defaultColor
    {
        get { if (!mInitDone) OnInit(); return mDefaultColor; }
        set
        {
            if (!mInitDone) OnInit();
            mDefaultColor = value;
            State st = mState;
            mState = State.Disabled;
            SetState(st, false);
        }
    }

    public virtual bool isEnabled { get => enabled; set => enabled = value; }

    protected virtual void Awake() { if (!mInitDone) OnInit(); }

    /// <summary>
    /// With no widget the color stays white here; NGUI's UIButtonColor then takes a Renderer's
    /// material color or a Light's color.
    /// </summary>
    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        // A button's look is its sprite where it has one (the widget NGUI finds first on a real button).
        mWidget = (UIWidget)tweenTarget.GetComponent<UISprite>() ?? tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mDefaultColor = mWidget.color;
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        if (mState != state)
        {
            mState = state;
            UpdateColor(instant);
        }
    }

    void UpdateColor(bool instant)
    {
        if (tweenTarget == null || mWidget == null) return;
        Color c = mState == State.Hover ? hover : mState == State.Pressed ? pressed : mState == State.Disabled ? disabledColor : mDefaultColor;
        TweenColor tc = TweenColor.Begin(tweenTarget, instant ? 0f : duration, c);
        if (instant && tc != null) { tc.value = tc.to; tc.enabled = false; }
    }
}

public class UIButton : UIButtonColor
{
    static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    protected string mNormalSprite;
    protected UISprite mSprite;

    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
                foreach (UIButton btn in GetComponents<UIButton>()) btn.SetState(value ? State.Normal : State.Disabled, false);
            }
            else enabled = value;
        }
    }

    public string normalSprite
    {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set
        {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mSprite != null && (mState == State.Normal || string.IsNullOrEmpty(mSprite.spriteName))) mSprite.spriteName = value;
            else if (mState == State.Normal) SetSprite(value);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null) mNormalSprite = mSprite.spriteName;
    }

    void OnEnable()
    {
        if (!mInitDone) OnInit();
        SetState(isEnabled ? State.Normal : State.Disabled, true);
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }

    // No hover, pressed or disabled sprite names are set here, so only the normal sprite is ever shown.
    public override void SetState(State state, bool immediate)
    {
        base.SetState(state, immediate);
        if (state == State.Normal || state == State.Hover) SetSprite(mNormalSprite);
    }

    void SetSprite(string sp)
    {
        if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp) mSprite.spriteName = sp;
    }
}

/// <summary>
/// Empty in this stub; NGUI's UIButtonScale scales its tween target on hover and press, so this one
/// changes nothing.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}

/// <summary>
/// No sprite or animation shows the state here, unlike NGUI's UIToggle with its active sprite; only
/// value and onChange report it.
/// </summary>
public class UIToggle : MonoBehaviour
{
    static List<UIToggle> list = new List<UIToggle>();
    static UIToggle current;

    public int group;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive = true;
    bool mStarted;

    public bool value
    {
        get => mStarted ? mIsActive : startsActive;
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value) Set(value);
        }
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive, false);
    }

    void OnClick() { if (enabled) value = !value; }

    void Set(bool state, bool notify = true)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            return;
        }
        if (mIsActive == state) return;
        if (group != 0 && state)
        {
            foreach (UIToggle cb in list.ToArray())
                if (cb != this && cb.group == group) cb.Set(false);
        }
        mIsActive = state;
        if (notify && current == null)
        {
            UIToggle tog = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = tog;
        }
    }
}

public class UIInput : MonoBehaviour
{
    static UIInput current;
    static UIInput selection;

    UILabel mLabel;
    /// <summary>The input's text label; when none was set, the one on the input or below it (a placeholder input gets one).</summary>
    public UILabel label
    {
        get { if (mLabel == null) mLabel = GetComponentInChildren<UILabel>(); return mLabel; }
        set => mLabel = value;
    }
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    protected string mValue = "";
    protected string mDefaultText = "";
    protected Color mDefaultColor = Color.white;
    bool mDoInit = true;

    public string defaultText
    {
        get { if (mDoInit) Init(); return mDefaultText; }
        set { if (mDoInit) Init(); mDefaultText = value; UpdateLabel(); }
    }

    public string value
    {
        get { if (mDoInit) Init(); return mValue; }
        set => Set(value);
    }

    /// <summary>
    /// Selecting only records this input here; NGUI's UIInput also takes UICamera's selection and
    /// reads typed text.
    /// </summary>
    public bool isSelected
    {
        get => selection == this;
        set { if (value) selection = this; else if (selection == this) selection = null; }
    }

    protected void Init()
    {
        if (!mDoInit || label == null) return;
        mDoInit = false;
        mDefaultText = label.text;
        mDefaultColor = label.color;
    }

    void Set(string value, bool notify = true)
    {
        if (mDoInit) Init();
        if (value == null) value = "";
        if (value == mValue) return;
        mValue = value;
        UpdateLabel();
        if (notify) ExecuteOnChange();
    }

    void ExecuteOnChange()
    {
        if (current == null && EventDelegate.IsValid(onChange))
        {
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }

    public void Submit()
    {
        if (!NGUITools.GetActive(this)) return;
        if (current == null)
        {
            current = this;
            EventDelegate.Execute(onSubmit);
            current = null;
        }
    }

    void UpdateLabel()
    {
        if (label == null) return;
        if (mDoInit) Init();
        if (string.IsNullOrEmpty(mValue))
        {
            label.text = mDefaultText;
            label.color = mDefaultColor;
        }
        else label.text = mValue;
    }
}

public class UIProgressBar : MonoBehaviour
{
    static UIProgressBar current;

    public Transform thumb;
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    /// <summary>
    /// Nothing is drawn: NGUI's UIProgressBar also resizes its foreground widget and moves the
    /// thumb; this one only stores the value and calls onChange.
    /// </summary>
    public float value
    {
        get => numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue;
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            float before = this.value;
            mValue = val;
            if (before != this.value && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
            {
                UIProgressBar old = current;
                current = this;
                EventDelegate.Execute(onChange);
                current = old;
            }
        }
    }

    protected void Start()
    {
        if (current != null) return;
        current = this;
        EventDelegate.Execute(onChange);
        current = null;
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}

/// <summary>
/// No popup opens here: NGUI's UIPopupList shows its items when clicked, while this one only keeps
/// the list and the chosen value.
/// </summary>
public class UIPopupList : MonoBehaviour
{
    static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string mSelectedItem;

    public string value
    {
        get => mSelectedItem;
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (mSelectedItem == null || current != null) return;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }

    public void Clear() { items.Clear(); }

    public void AddItem(string text) { items.Add(text); }
}
