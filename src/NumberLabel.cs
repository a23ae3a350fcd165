using UnityEngine;

/// <summary>A label that shows a whole number and counts up or down to a new value over a short time.</summary>
public class NumberLabel : MonoBehaviour
{
    public UILabel label;
    public float duration = 0.5f;

    private long _shown;
    private long _from;
    private long _target;
    private float _elapsed = -1f;

    private UILabel Label
    {
        get
        {
            if (label == null)
                label = GetComponent<UILabel>();
            return label;
        }
    }

    /// <summary>Shows value at once.</summary>
    public void Set(long value)
    {
        _shown = _from = _target = value;
        _elapsed = -1f;
        Show(value);
    }

    /// <summary>Counts from the value shown now to value.</summary>
    public void SetNumberTo(long value)
    {
        if (value == _shown)
        {
            Set(value);
            return;
        }
        _from = _shown;
        _target = value;
        _elapsed = 0f;
    }

    private void Update()
    {
        if (_elapsed < 0f)
            return;
        _elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
        _shown = _from + (long)((_target - _from) * t);
        if (t >= 1f)
        {
            _shown = _target;
            _elapsed = -1f;
        }
        Show(_shown);
    }

    private void Show(long value)
    {
        if (Label != null)
            Label.text = value.ToString();
    }
}
