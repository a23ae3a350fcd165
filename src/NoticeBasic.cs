/*
 * Gives every notice a delayed fade-out. FadeOut starts a coroutine that waits, then runs FadeTo
 * to animate the widget's alpha from its current value to 0, shaped by fadeoutCurve, and clears coFade when it is
 * done.
 */
using System.Collections;
using UnityEngine;

public abstract class NoticeBasic : MonoBehaviour {
    public UIWidget widget;
    public AnimationCurve fadeoutCurve;
    protected bool used;
    private Coroutine coFade;

    public void FadeOut(float delay = 5.0f, float dur = 0.5f) {
        if (coFade != null) StopCoroutine(coFade);
        coFade = StartCoroutine(FadeAfter(delay, dur));
    }

    IEnumerator FadeAfter(float delay, float dur) {
        yield return new WaitForSeconds(delay);
        // A note that is already fully transparent is left as it is.
        if (widget.alpha > 0) {
            yield return FadeTo(widget.alpha, 0, dur);
        }
        coFade = null;
    }

    /// <summary>
    /// Eases alpha from a to b over dur seconds of game time, then sets it to exactly b, so the
    /// fade always ends on the target value.
    /// </summary>
    public IEnumerator FadeTo(float a, float b, float dur = 0.5f) {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        float s = Time.time;
        float e = s + dur;
        widget.alpha = a;

        while (Time.time.CompareTo(e) < 0) {
            float c = Mathf.InverseLerp(s, e, Time.time);
            c = fadeoutCurve.Evaluate(c);
            widget.alpha = Mathf.Lerp(a, b, c);
            yield return eof;
        }
        widget.alpha = b;
    }
}
