/*
 * A chat button that slides horizontally between fixed local positions (posUpIn/posUpOut on the
 * upper row, posDnIn/posDnOut on the lower row). NavTweenSlide chooses which pair to animate
 * between.
 */
using UnityEngine;

public class NavChatButton : NavTweenSlide
{
	public UIWidget widget;

	public override void SetDock(bool onBottom = false)
	{
		Transform bottomRight = MainSceneController.Instance.ScreenAnchor.BottomRight.transform;
		Vector3 position = base.transform.position;
		posUpIn = new Vector3(435f, -200f, 0f);
		posUpOut = new Vector3(320f, -200f, 0f);
		posDnIn = new Vector3(435f, -533f, 0f);
		posDnOut = new Vector3(320f, -533f, 0f);
		base.transform.position = position;
		// posA and posB are seeded with the upper pair only while they are still zero, so later
		// docks keep whatever pair the last move chose.
		if (posA == Vector3.zero)
		{
			posA = posUpIn;
		}
		if (posB == Vector3.zero)
		{
			posB = posUpOut;
		}
		isOnScreenBottom = onBottom;
	}
}
