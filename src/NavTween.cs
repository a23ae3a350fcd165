/*
 * Base for navigation bars that move between a hidden point posA and a shown point posB. Visible
 * picks an animated or instant move. Forward and Backward run per-frame tweens and resume from the
 * bar's current position using InLerp, so a reversal mid-slide continues smoothly. Subclasses set
 * posA/posB and may override Position and InLerp.
 */
using UnityEngine;
using System.Collections;

public abstract class NavTween : MonoBehaviour
{
	[Header ("In / Out")]
	public AnimationCurve curve = AnimationCurve.Linear(0,0,1,1);
	/// <summary>
	/// Set as soon as a tween starts, then again when it finishes.
	/// </summary>
	public bool isShown = false;

	[Range(0, 1)]
	public float percent = 0f;

	/// <summary>
	/// Hidden endpoint (t = 0); posB is the shown endpoint (t = 1).
	/// </summary>
	protected Vector3 posA = Vector3.zero;
	protected Vector3 posB = Vector3.zero;

	private Coroutine tweenRoutine;
	private Coroutine stepRoutine;

	public virtual Vector3 Position
	{
		get {return transform.position;}
		set {transform.position = value;}
	}

	/// <summary>
	/// Used to back-date each tween's start; the end time in Forward and Backward is based on
	/// Config.navUpDownDuration.
	/// </summary>
	public virtual float TweenDuration {get{return Config.navUpDownDuration;}}

	public virtual void Visible(bool show, bool withTween = true)
	{
		if(withTween)
		{
			// Both coroutines are stopped, because stopping the outer one does not stop the inner
			// step.
			if(tweenRoutine != null) StopCoroutine(tweenRoutine);
			if(stepRoutine != null) StopCoroutine(stepRoutine);
			if(show) tweenRoutine = StartCoroutine(MoveIn());
		   	else tweenRoutine = StartCoroutine(MoveOut());
			isShown = show;
		}
		else
		{
			if(show) DirectMoveIn();
			else DirectMoveOut();
		}
	}
		
	protected IEnumerator Forward()
	{
		float lerp = InLerp();
		// Back-dating the start by the fraction already covered resumes mid-tween; e.g. at 0.5
		// with a duration of 0.3, it starts 0.15 seconds ago.
		float start = Time.time - (TweenDuration * lerp);
		float end = start + Config.navUpDownDuration;
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		while(Time.time.CompareTo(end) < 0) {
			lerp = Mathf.Clamp01(Mathf.InverseLerp(start, end, Time.time));
			// The linear time fraction is shaped by the curve before positioning.
			lerp = curve.Evaluate(lerp);
			Lerp(lerp);
			yield return eof;
		}
		// Snaps exactly to the end point, since the last frame may stop short.
		Lerp(1); // end
	}

	protected virtual IEnumerator Backward()
	{
		// The fraction already travelled from posB back toward posA.
		float lerp = 1-InLerp();
		float start = Time.time - (TweenDuration * lerp);
		float end = start + Config.navUpDownDuration;
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		while(Time.time.CompareTo(end) < 0) {
			// Runs the time fraction from 1 down to 0.
			lerp = 1 - Mathf.Clamp01(Mathf.InverseLerp(start, end, Time.time));
			lerp = curve.Evaluate(lerp);
			Lerp(lerp);
			yield return eof;
		}
		Lerp(0); // end
	}


	// ------- MOVE -------

	public virtual void DirectMoveIn()
	{
		this.Position = posB;
		isShown = true;
	}
	
	public virtual void DirectMoveOut()
	{
		this.Position = posA;
		isShown = false;
	}

	public virtual IEnumerator MoveIn()
	{
		// The step is kept in stepRoutine so Visible can stop it.
		stepRoutine = StartCoroutine(Forward());
		yield return stepRoutine;
		isShown = true;
	}
	
	public virtual IEnumerator MoveOut()
	{
		stepRoutine = StartCoroutine(Backward());
		yield return stepRoutine;
		isShown = false;
	}

	public virtual float InLerp()
	{
		float pos = this.Position.y;
		float A = posA.y;
		float B = posB.y;
		// Uses y only; Unity's InverseLerp returns 0 when A and B have equal y.
		return Mathf.InverseLerp(A, B, pos);
	}

	public virtual void Lerp(float t)
	{
		percent = t;
		// Unclamped, so curve values outside 0..1 overshoot the endpoints.
		Position = Vector3.LerpUnclamped(posA, posB, percent);
	}
}
