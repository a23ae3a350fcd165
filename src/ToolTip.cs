/*
 * Shows one shared NGUI tooltip at a time next to a holder widget. showToolTip either builds the
 * panel from a prefab or reuses the live one, fills its labels, parks it off-screen and starts
 * resetTip. resetTip sizes and places the tip once layout is done, then fades it in through
 * openAnimation. The tip stays up until hiddenToolTip is called, or until AutoHidden sets a
 * deadline that Update checks each frame. closeAnimation fades the tip out, clears the static
 * reference and destroys the object, so the next call builds a fresh one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToolTip : MonoBehaviour {
	[SerializeField] private UISprite background;
	public UILabel lb_title;
	public UILabel lb_qty;
	public UILabel lb_message;
	
	
	public UIWidget toolTipWidget;
	public int defaultWidth = 410;
	protected const int defaultHeight = 150;
	protected const int defaultScreenOffect = 20;
	protected const int defaultTipOffect = 5;
	protected float popupDelay = 1f;
	protected Vector3 holderPos = Vector3.zero;
	protected int holderWidth = 100;
	protected int holderHeight = 100;
	
	
	protected UIWidget holder;
	private UIRoot mRoot;
	protected UICamera.MouseOrTouch currentTouch;
	
	/// <summary>
	/// The single live tooltip; showToolTip sets it and closeAnimation clears it.
	/// </summary>
	public static ToolTip sharedToolTip;
	
	/// <summary>
	/// Stays true while either animation runs, which keeps Update from starting a close in the
	/// middle of an animation.
	/// </summary>
	public bool isFading;
	public bool isShown;
	public float showStamp;
	/// <summary>
	/// Time.time at which Update starts closing; showToolTip sets it to positive infinity, so the
	/// tip stays until AutoHidden or hiddenToolTip is called.
	/// </summary>
	public float autoHide;

	void Awake()
	{

	}

	// Use this for initialization
	void Start () {
		if (mRoot == null)
		{
			// Needs holder to be assigned already; showToolTip assigns it before the first frame.
			mRoot = NGUITools.FindInParents<UIRoot>(holder.transform.parent);
		}
		StartCoroutine(resetTip());
	}
	
	// Update is called once per frame
	void Update () {
		if(isShown && !isFading)
		{
			if(Time.time.CompareTo(autoHide) >= 0)
			{
				isFading = true;
				StartCoroutine( closeAnimation() );
			}
		}
	}
	
	protected IEnumerator resetTip(float delaytime = 0.4f)
	{
		// Waits for the end of the frame so the labels report their laid-out heights before the
		// tip is sized.
		yield return new WaitForEndOfFrame();
        // Uses 98 of padding when a quantity line is shown and 60 otherwise; for example, title 30
        // and message 60 with no quantity give height 150, and the message sits at 150/2 - 60 =
        // 15.
        int hw = string.IsNullOrEmpty(lb_qty.text) ? 60 : 98;
        toolTipWidget.height = lb_title.height + lb_message.height + hw;
        lb_message.transform.localPosition = new Vector3(0, (toolTipWidget.height / 2) - hw, 0);
        holderWidth = holder.width;
		holderHeight = holder.height;
		
		Transform holderTrans = holder.transform;
		
		// Puts the tip above the holder, with the centres half of both heights apart; that
		// distance is scaled by 1/568 before it is added to the world position.
		transform.position = holderTrans.position + new Vector3(0f, (toolTipWidget.height + holder.height) / 2f / 568f, 0f);
		
		
		// Keeps both horizontal edges of the tip within ±300 local units.
		if (transform.localPosition.x + toolTipWidget.width / 2f > 300.0f)
			transform.localPosition = new Vector3( 300.0f - toolTipWidget.width / 2f, transform.localPosition.y, transform.localPosition.z );
		else if (transform.localPosition.x - toolTipWidget.width / 2f < -300.0f)
			transform.localPosition = new Vector3( -300.0f + toolTipWidget.width / 2f, transform.localPosition.y, transform.localPosition.z );
		
		// If the top would pass 540 local units, the tip moves to the same distance below the
		// holder instead.
		if (transform.localPosition.y + toolTipWidget.height / 2f > 540.0f)
			transform.position = new Vector3( transform.position.x, holderTrans.position.y - (toolTipWidget.height + holder.height) / 2f / 568f, transform.position.z );
		
		yield return StartCoroutine(openAnimation(delaytime));
	}
	
	
	public static ToolTip showToolTip(UIWidget holder, UICamera.MouseOrTouch currentTouch, string title = "", int qty = -1, string msg = "", int width = 410, NGUIText.Alignment alignment = NGUIText.Alignment.Left, float delaytime = 0.4f)
	{
		if(sharedToolTip == null)
		{
			GameObject prefab = Resources.Load("Prefabs/Common/ToolTipPanel") as GameObject;
			prefab = NGUITools.AddChild(UICamera.currentCamera.gameObject, prefab);
			sharedToolTip = prefab.GetComponent<ToolTip>();
		}
		else
		{
			// Cancels a pending close or open so the reused tip is not destroyed.
			sharedToolTip.StopAllCoroutines();
		}
		sharedToolTip.currentTouch = currentTouch;
		// Keeps the tip off-screen until resetTip places it.
		sharedToolTip.transform.localPosition = new Vector3(-3000f, -3000f, 0f);
		sharedToolTip.toolTipWidget.width = width;
		sharedToolTip.lb_message.text = msg;
		sharedToolTip.lb_title.text = title;
		sharedToolTip.lb_message.alignment = alignment;

        // -1 means no quantity; the empty label text then also selects the smaller padding in
        // resetTip.
        if (qty != -1)
        {
            sharedToolTip.lb_qty.text = string.Format(Localization.Get("reward_qty_format"), qty);
        }
        else
        {
            sharedToolTip.lb_qty.text = "";
        }

		sharedToolTip.holder = holder;
		sharedToolTip.showStamp = Time.time;
		sharedToolTip.autoHide = float.PositiveInfinity;
		sharedToolTip.StartCoroutine(sharedToolTip.resetTip(delaytime));
		return sharedToolTip;
	}
	
	public static void hiddenToolTip()
	{
		if(sharedToolTip != null)
		{
			// Stops any pending open or close so only one fade-out runs.
			sharedToolTip.StopAllCoroutines();
			sharedToolTip.StartCoroutine( sharedToolTip.closeAnimation() );
		}
	}
	
	protected IEnumerator openAnimation(float delaytime = 0.4f)
	{
		isFading = true;
		yield return new WaitForSeconds(delaytime);
		CommonMethod.faldInOut(toolTipWidget.gameObject, 1f, 0.15f, 0f, UITweener.Style.Once, UITweener.Method.Linear);
		isShown = true;
		isFading = false;
	}
	
	protected IEnumerator closeAnimation()
	{
		isFading = true;
		CommonMethod.faldInOut(toolTipWidget.gameObject, 0f, 0.15f, 0f, UITweener.Style.Once, UITweener.Method.Linear);
		yield return new WaitForSeconds(0.2f);
		isShown = false;
		isFading = false;
		
		// Clears the shared reference only while it still points at this instance.
		if(sharedToolTip != null && sharedToolTip.GetInstanceID() == GetInstanceID() )
		{
			sharedToolTip = null;
		}
		
		// The object goes 0.2 s after the fade-out wait above.
		Destroy(this.gameObject, 0.2f);
	}

	public void AutoHidden(float after = 1f)
	{
		autoHide = Time.time + after;
	}
}
