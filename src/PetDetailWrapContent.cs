/*
 * Sets up the wrap content at startup. It removes child objects named "GlyphEffect", then sorts
 * and positions the remaining children. Finally it hooks the scroll panel's clip movement so the
 * children keep wrapping as the view scrolls.
 */
using UnityEngine;

public class PetDetailWrapContent : UIWrapContent
{
	private void Start()
	{
		Transform trans = base.transform;
		int childCount = base.transform.childCount;
		int i = 0;
		int num = childCount;
		while (i < num)
		{
			Transform child = base.transform.GetChild(i);
			if (child.name != "GlyphEffect")
			{
				child.SetParent(trans);
			}
			if (child.name == "GlyphEffect")
			{
				NGUITools.Destroy(child.gameObject);
			}
			i++;
		}
		mTrans = trans;
		SortBasedOnScrollMovement();
		WrapContent();
		if (mScroll != null)
		{
			mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
		}
		// Clearing this marks the first layout pass as done.
		mFirstTime = false;
	}
}
