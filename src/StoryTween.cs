using System;
using UnityEngine;

/// <summary>
/// A story effect: after delay, StartTween runs once and Lerp is called with the progress
/// (0..1 forward, 1..0 backward) over duration seconds. An effect instance that a StoryRider rides
/// on (its carrier) destroys itself once it has finished and its rider has stepped off.
/// </summary>
public class StoryTween : MonoBehaviour
{
    public float delay = 0f;

    public float duration = 0.3f;

    public Action onFinished;

    protected StoryMessage message;

    /// <summary>The object riding on this effect, set by StoryRider.RideEffect.</summary>
    [NonSerialized]
    public StoryRider rider;

    protected bool forward = true;

    private bool playing;

    private bool started;

    private float startTime;

    public bool isPlaying
    {
        get { return playing; }
    }

    /// <summary>Seconds from a play call to the end of the effect.</summary>
    public float Length
    {
        get { return delay + duration; }
    }

    public virtual void SetMessage(StoryMessage msg)
    {
        message = msg;
    }

    public virtual void PlayForward()
    {
        Play(true);
    }

    public virtual void PlayBackward()
    {
        Play(false);
    }

    protected void Play(bool forward)
    {
        this.forward = forward;
        startTime = Time.time + delay;
        playing = true;
        started = false;
        enabled = true;
    }

    /// <summary>Jumps a playing effect to its end state at once.</summary>
    public virtual void QuickFinish()
    {
        if (!playing) return;
        if (!started)
        {
            started = true;
            StartTween(forward);
        }
        Lerp(forward ? 1f : 0f);
        Finish();
    }

    protected virtual void StartTween(bool forward)
    {
    }

    protected virtual void Lerp(float t)
    {
    }

    protected virtual void Finish()
    {
        playing = false;
        if (onFinished != null) onFinished();
    }

    protected virtual void Update()
    {
        if (playing)
        {
            if (Time.time < startTime) return;
            if (!started)
            {
                started = true;
                StartTween(forward);
            }
            float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startTime) / duration);
            Lerp(forward ? t : 1f - t);
            if (t >= 1f) Finish();
        }
        else if (rider != null && !rider.transform.IsChildOf(transform))
        {
            Destroy(gameObject);
        }
    }
}
