using UnityEngine;

/// <summary>A progress bar (UIProgressBar/UISlider on the same object) that moves to a new value over a given time.</summary>
public class AnimatedProgressBar : MonoBehaviour
{
    public UIProgressBar bar;

    private float _value;
    private float _from;
    private float _to;
    private float _duration;
    private float _elapsed = -1f;

    private UIProgressBar Bar
    {
        get
        {
            if (bar == null)
                bar = GetComponent<UIProgressBar>();
            return bar;
        }
    }

    public float getProgress()
    {
        return _elapsed < 0f ? _value : _to;
    }

    /// <summary>Moves to value (0..1) in duration seconds; 0 sets it at once.</summary>
    public virtual void setProgress(float value, float duration)
    {
        value = Mathf.Clamp01(value);
        if (duration <= 0f)
        {
            _elapsed = -1f;
            Apply(value);
            return;
        }
        _from = _value;
        _to = value;
        _duration = duration;
        _elapsed = 0f;
    }

    private void Update()
    {
        if (_elapsed < 0f)
            return;
        _elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(_elapsed / _duration);
        Apply(Mathf.Lerp(_from, _to, t));
        if (t >= 1f)
            _elapsed = -1f;
    }

    private void Apply(float value)
    {
        _value = value;
        if (Bar != null)
            Bar.value = value;
    }
}
