/*
 * Slide variant of NavTween that works in local coordinates and uses the left/right duration. Each
 * move picks the upper or lower endpoint pair from isOnScreenBottom. SetDock, supplied by
 * subclasses, fills the four pair vectors. MoveVertical moves between the two shown points, and
 * InLerp tracks x when the endpoints share a y.
 */
using UnityEngine;
using System.Collections;

public abstract class NavTweenSlide : NavTween
{
	/// <summary>
	/// Chooses the lower pair (posDnIn/posDnOut) when true, otherwise the upper pair.
	/// </summary>
	public bool isOnScreenBottom = false;

	/// <summary>
	/// In each pair, the ...In point becomes posA (hidden) and the ...Out point becomes posB
	/// (shown).
	/// </summary>
	protected Vector3 posUpIn;
	protected Vector3 posUpOut;
	protected Vector3 posDnIn;
	protected Vector3 posDnOut;
	
	public abstract void SetDock(bool onBottom = false);
	
	public override Vector3 Position
	{
		get {return transform.localPosition;}
		set {transform.localPosition = value;}
	}

	public override float TweenDuration {
		get {
			return Config.navLeftRightDuration;
		}
	}

	/// <summary>
	/// Does nothing when already in the requested state; otherwise enables the component and
	/// refreshes the dock first.
	/// </summary>
	public override void Visible(bool show, bool withTween = true)
	{
		if(isShown != show)
		{
			this.enabled = true;
			SetDock(isOnScreenBottom);
			base.Visible(show, withTween);
		}
	}
	
	public override void DirectMoveIn()
	{
		// The same pair choice is repeated in each move, so a change to isOnScreenBottom takes
		// effect on the next move.
		if(isOnScreenBottom)
		{
			posA = posDnIn;
			posB = posDnOut;
		}
		else
		{
			posA = posUpIn;
			posB = posUpOut;
		}
		
		base.DirectMoveIn();
	}
	
	public override void DirectMoveOut()
	{
		if(isOnScreenBottom)
		{
			posA = posDnIn;
			posB = posDnOut;
		}
		else
		{
			posA = posUpIn;
			posB = posUpOut;
		}
		
		base.DirectMoveOut();
	}
	
	public override IEnumerator MoveIn()
	{
		if(isOnScreenBottom)
		{
			posA = posDnIn;
			posB = posDnOut;
		}
		else
		{
			posA = posUpIn;
			posB = posUpOut;
		}
		yield return StartCoroutine(base.MoveIn());
	}
	
	public override IEnumerator MoveOut()
	{
		if(isOnScreenBottom)
		{
			posA = posDnIn;
			posB = posDnOut;
		}
		else
		{
			posA = posUpIn;
			posB = posUpOut;
		}
		yield return StartCoroutine(base.MoveOut());
	}

	/// <summary>
	/// Moves between the upper and lower shown points: Forward moves down when isOnScreenBottom is
	/// true, and Backward moves up otherwise.
	/// </summary>
	public IEnumerator MoveVertical()
	{
		posA = posUpOut;
		posB = posDnOut;
		
		if(isOnScreenBottom)
		{
			yield return StartCoroutine(Forward());
		}
		else
		{
			yield return StartCoroutine(Backward());
		}
	}

	public override float InLerp()
	{
		// Equal y means a sideways slide, so x is tracked instead; e.g. x 377.5 between 435 and
		// 320 gives 0.5.
		if(posA.y.CompareTo(posB.y) == 0) // horizontal Movement
		{
			float pos = this.Position.x;
			float A = posA.x;
			float B = posB.x;
			return Mathf.InverseLerp(A, B, pos);
		}
		else
		{
			float pos = this.Position.y;
			float A = posA.y;
			float B = posB.y;
			return Mathf.InverseLerp(A, B, pos);
		}
	}

}
