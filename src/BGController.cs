/*
 * Crossfades and slowly zooms between two stacked UITexture backgrounds. changeBG sizes the
 * incoming texture to cover the panel, then fades the old layer out and the new one in; bgChanged
 * then swaps the two references, so currentBG always names the visible layer. resetController
 * returns both layers to normal scale and rewinds their tweens.
 */
using UnityEngine;

public class BGController : MonoBehaviour
{
	public UITexture currentBG;

	public UITexture tempBG;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void resetController()
	{
		currentBG.transform.localScale = new Vector3(1f, 1f, 1f);
		tempBG.transform.localScale = new Vector3(1f, 1f, 1f);
		// Stopping the tweens after the scale reset also rewinds each tweener to its start, so a
		// later tween begins from a known state.
		PauseAllTweens(currentBG.gameObject);
		PauseAllTweens(tempBG.gameObject);
	}

	protected void PauseAllTweens(UnityEngine.GameObject targetGameOBJ)
	{
		if (targetGameOBJ != null)
		{
			UITweener[] components = targetGameOBJ.GetComponents<UITweener>();
			foreach (UITweener obj in components)
			{
				obj.enabled = false;
				obj.ResetToBeginning();
			}
		}
	}

	public void storyStartAnimation()
	{
		currentBG.transform.localScale = new Vector3(1f, 1f, 1f);
		// Zooms slowly from 1 to 1.1 over 7 seconds, easing out.
		scaleTo(currentBG.gameObject, new Vector3(1.1f, 1.1f, 1f), 7f, UITweener.Method.EaseOut);
	}

	public void changeBG(Texture2D tex)
	{
		if (!(tex != null))
		{
			return;
		}
		// One step below currentBG and fully transparent, the new layer stays hidden until the
		// fades run.
		tempBG.depth = currentBG.depth - 1;
		tempBG.alpha = 0f;
		tempBG.mainTexture = tex;
		float width = tex.width;
		float height = tex.height;
		float panelWidth = GetComponent<UIPanel>().width;
		float panelHeight = GetComponent<UIPanel>().height;
		float targetWidth = panelWidth;
		float targetHeight = panelHeight;
		float panelAspect = panelWidth / panelHeight;
		float textureAspect = width / height;
		// Picks the size that covers the whole panel. For example, a 1000x500 panel (aspect 2) and
		// a 1600x600 texture (aspect 2.67) keep the height at 500, and the width becomes
		// 500*1600/600, truncated to 1333.
		if (panelAspect < textureAspect)
		{
			targetWidth = targetHeight * width / height;
		}
		else
		{
			targetHeight = targetWidth * height / width;
		}
		Utility.Trace("[BGController.changeBG()] originWidth:" + width + ", originHeight:" + height + ", targetWidth:" + targetWidth + ", targetHeight:" + targetHeight);
		tempBG.transform.localScale = new Vector3(1f, 1f, 1f);
		tempBG.height = (int)targetHeight;
		tempBG.width = (int)targetWidth;
		scaleTo(tempBG.gameObject, new Vector3(1.1f, 1.1f, 1f), 7f, UITweener.Method.EaseOut);
		// The old layer fades over 1s and the new one over 0.95s, so the swap in bgChanged runs
		// only after the new layer is fully opaque.
		fadeInOut(currentBG.gameObject, 0f, 1f, bgChanged);
		fadeInOut(tempBG.gameObject, 1f, 0.95f);
	}

	protected void bgChanged()
	{
		UITexture previousBG = currentBG;
		currentBG = tempBG;
		tempBG = previousBG;
		currentBG.depth = 2;
		tempBG.depth = 1;
	}

	protected void fadeInOut(UnityEngine.GameObject gameObject, float alpha, float duration, EventDelegate.Callback endEvent = null)
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, duration, alpha);
		// Set replaces the tween's finish list, so a callback left from an earlier fade on the
		// same object does not fire again.
		EventDelegate.Set(tweenAlpha.onFinished, endEvent);
	}

	protected void scaleTo(UnityEngine.GameObject gameObject, Vector3 scale, float duration, UITweener.Method tweenerMethod, EventDelegate.Callback endEvent = null)
	{
		TweenScale tweenScale = TweenScale.Begin(gameObject, duration, scale);
		tweenScale.method = tweenerMethod;
		EventDelegate.Set(tweenScale.onFinished, endEvent);
	}
}
