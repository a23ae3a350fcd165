/*
 * A two-state toggle built from NGUI widgets. SetOn swaps the on and off labels, then either
 * tweens the thumb to its mirrored x while fading the on-sprite, or jumps there at once.
 * OnSwitchStatus is the click entry: it flips the state and then notifies OnValueChanged. Setting
 * On or calling SetOn directly does not notify.
 */
using UnityEngine;

public class SwitchButton : MonoBehaviour
{
    public delegate void OnValueChangedDelegate(SwitchButton sender);

    /// <summary>
    /// Starts true, and each change mirrors the thumb's current x, so the widgets must be laid out
    /// in the on pose to stay in step with this flag.
    /// </summary>
    private bool _on = true;

    [SerializeField]
    private UISprite _thumb;

    [SerializeField]
    private UISprite _onSprite;

    [SerializeField]
    private UILabel _labelOn;

    [SerializeField]
    private UILabel _labelOff;

    public OnValueChangedDelegate OnValueChanged;

    public bool On
    {
        get
        {
            return _on;
        }
        set
        {
            SetOn(value);
        }
    }

    public string OnText
    {
        get
        {
            return _labelOn.text;
        }
        set
        {
            _labelOn.text = value;
        }
    }

    public string OffText
    {
        get
        {
            return _labelOff.text;
        }
        set
        {
            _labelOff.text = value;
        }
    }

    public void OnSwitchStatus()
    {
        On = !On;
        if (OnValueChanged != null)
        {
            OnValueChanged(this);
        }
    }

    /// <summary>
    /// Does nothing when value equals the current state, so repeated calls cannot mirror the thumb
    /// twice. The labels switch instantly in both branches; only the thumb and the on-sprite
    /// animate. Example: a thumb at x = 40 that is turned off moves to x = -40.
    /// </summary>
    public void SetOn(bool value, bool animation = true)
    {
        if (_on != value)
        {
            _on = value;
            if (_on)
            {
                _labelOff.alpha = 0f;
                _labelOn.alpha = 1f;
                if (animation)
                {
                    startOnAnimation();
                    return;
                }
                _onSprite.alpha = 1f;
                _thumb.transform.localPosition = new Vector3(0f - _thumb.transform.localPosition.x, _thumb.transform.localPosition.y, _thumb.transform.localPosition.z);
            }
            else
            {
                _labelOff.alpha = 1f;
                _labelOn.alpha = 0f;
                if (animation)
                {
                    startOffAnimation();
                    return;
                }
                _onSprite.alpha = 0f;
                _thumb.transform.localPosition = new Vector3(0f - _thumb.transform.localPosition.x, _thumb.transform.localPosition.y, _thumb.transform.localPosition.z);
            }
        }
    }

    private void startOnAnimation()
    {
        // Disables the button for the 0.2 s tween so that a click mid-animation cannot mirror a
        // half-moved thumb; animationEnd re-enables it once the fade reports finished.
        GetComponent<UIButton>().isEnabled = false;
        CommonMethod.moveTo(_thumb.gameObject, new Vector3(0f - _thumb.transform.localPosition.x, _thumb.transform.localPosition.y, _thumb.transform.localPosition.z), 0.2f, 0f, UITweener.Style.Once, UITweener.Method.Linear);
        CommonMethod.faldInOut(_onSprite.gameObject, 1f, 0.2f).AddOnFinished(animationEnd);
    }

    private void startOffAnimation()
    {
        GetComponent<UIButton>().isEnabled = false;
        CommonMethod.moveTo(_thumb.gameObject, new Vector3(0f - _thumb.transform.localPosition.x, _thumb.transform.localPosition.y, _thumb.transform.localPosition.z), 0.2f, 0f, UITweener.Style.Once, UITweener.Method.Linear);
        CommonMethod.faldInOut(_onSprite.gameObject, 0f, 0.2f).AddOnFinished(animationEnd);
    }

    private void animationEnd()
    {
        GetComponent<UIButton>().isEnabled = true;
    }
}
