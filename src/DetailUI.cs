using System.Collections;
using UnityEngine;

/// <summary>
/// Base of a detail page's panels that slide in and out: ShowUI and HideUI put a panel at once in
/// its shown or hidden place; SlideIn and SlideOut move it there over 0.3 s through Lerp, which a
/// panel overrides to place itself at t (0 = start, 1 = end of the move).
/// </summary>
public class DetailUI : MonoBehaviour
{
    /// <summary>True once the panel is shown or sliding in, false once hidden or sliding out.</summary>
    public bool isShown { get; private set; }

    Coroutine moving;

    public virtual void ShowUI()
    {
        StopMove();
        isShown = true;
    }

    public virtual void HideUI()
    {
        StopMove();
        isShown = false;
    }

    public void SlideIn(float dur = 0.3f, float delay = 0)
    {
        StartMove(true, dur, delay);
    }

    public void SlideOut(float dur = 0.3f, float delay = 0)
    {
        StartMove(false, dur, delay);
    }

    void StartMove(bool forward, float dur, float delay)
    {
        StopMove();
        isShown = forward;
        if (!gameObject.activeInHierarchy)
        {
            Lerp(forward, 1f);
            return;
        }
        moving = StartCoroutine(Move(forward, dur, delay));
    }

    void StopMove()
    {
        if (moving != null)
        {
            StopCoroutine(moving);
            moving = null;
        }
    }

    /// <summary>Waits delay, then calls Lerp with t rising from 0 to 1 over dur seconds.</summary>
    protected virtual IEnumerator Move(bool forward, float dur = 0.3f, float delay = 0)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        float elapsed = 0f;
        while (elapsed < dur)
        {
            Lerp(forward, elapsed / dur);
            yield return null;
            elapsed += Time.deltaTime;
        }
        Lerp(forward, 1f);
        moving = null;
    }

    protected virtual void Lerp(bool forward, float t)
    {
    }
}
