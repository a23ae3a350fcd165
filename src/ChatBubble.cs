/*
 * Pops a message bubble up with a quick overshoot in scale, holds it for about three seconds, then
 * fades and collapses it. Each new message cancels any running animation and starts again from
 * zero scale.
 */
using System.Collections;
using UnityEngine;

public class ChatBubble : MonoBehaviour
{
	//調整彈出來的泡泡
	//初始可以是隱藏狀態
	//用 tween 調整大小,每次出現都從 0 開始放大(泡泡會固定其中一端)

	public UIWidget widget; //設定透明度

	public UILabel message; //要顯示的訊息

	public UISprite bubble;

	private readonly Vector3 v0 = new Vector3(0f, 0f, 1f);
	private readonly Vector3 v1 = new Vector3(0.8f, 1.2f, 1f);
	private readonly WaitForSeconds w015 = new WaitForSeconds(0.15f);
	private readonly WaitForSeconds w305 = new WaitForSeconds(3.05f);
	private readonly WaitForSeconds w050 = new WaitForSeconds(0.5f);

	private void Awake()
	{
		//初始
		transform.localScale = v0;
		widget.alpha = 1;
	}

	public void saySomthing(string msg, int size = 22, int depth = 0)
	{
		message.fontSize = size;
		// Spacing depths by ten keeps bubbles from mixing their layers. For example, depth 3 puts
		// the bubble at 30 and its text at 31, just above it.
		message.depth = bubble.depth = (depth * 10);
		message.depth += 1;

		// Stopping coroutines and tweeners lets a new message cut into a pop-up or fade that is
		// still running.
		StopAllCoroutines();
		UITweener[] tweeners = gameObject.GetComponents<UITweener>();
		for (int i = 0; i < tweeners.Length; i++)
		{
			tweeners[i].enabled = false;
		}
		StartCoroutine(showMessageAnimation(msg));
	}

	protected virtual IEnumerator showMessageAnimation(string msg)
	{
        this.widget.alpha = 1;
        this.message.text = msg;
		this.transform.localScale = this.v0;

		// Grows past full size for 0.15 s, then settles to one, which gives the pop.
		CommonMethod.scaleTo(this.gameObject, this.v1, 0.15f);
		yield return this.w015;

		CommonMethod.scaleTo(this.gameObject, Vector3.one, 0.05f);
		yield return this.w305;

		this.hiddenBubble();
	}

	public void hiddenBubble()
	{
		MessagerControllerPanel.depthcount--;
		
		StopAllCoroutines();
		StartCoroutine(hiddenMessageAnimation());
	}

	protected virtual IEnumerator hiddenMessageAnimation()
	{
		CommonMethod.faldInOut(this.gameObject, 0, 0.5f);
		yield return this.w050;
		this.transform.localScale = this.v0;
	}
}
