/*
 * A title bar that slides between two points offset from the screen's top-left anchor, high or low
 * depending on isOnScreenTop. On every Visible call it re-docks against the anchor's current
 * transform before NavTween runs the tween. Buttons are switched on at the start of a slide-in
 * from fully hidden and all switched off after a slide-out ends. Click handlers forward to each
 * button's UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;

public class NavTitleBar: NavTween
{
	/// <summary>
	/// Stored so Visible can re-dock at the same height each time it runs.
	/// </summary>
	public bool isOnScreenTop = false;
	
	// Refs
	public UIWidget widget;
	public UILabel	title;

	/// <summary>
	/// Serializable so each button's references, flag and event can be set in the Inspector.
	/// </summary>
	[System.Serializable] public class TitleButton{
		/// <summary>
		/// MoveIn reads this to decide whether the button appears.
		/// </summary>
		public bool shouldShow;
		public UIButton button;
		public UILabel btnLabel;
		public GameObject notice;
		public UnityEvent onClick;
		public void SetActive(bool active){button.gameObject.SetActive(active);}
		/// <summary>
		/// The notice object is optional, so a null reference is skipped.
		/// </summary>
		public void ShowNotice(bool show){if(notice != null)notice.SetActive(show);}
	}
	
	public TitleButton leftBtn;
	public TitleButton rightBtn;
	public TitleButton confirmBtn;
	public TitleButton sortBtn;
	public TitleButton searchBtn;

	public TitleButton instructionBtn;
	public TitleButton informationBtn;
	
	/// <summary>
	/// Only its label text is set here, by playSortFilter.
	/// </summary>
	public SortFilterMenuButton sortFilter;
	
	public override void Visible(bool show, bool withTween = true)
	{
		// Recomputes posA/posB from the anchor first, so the tween uses current screen positions.
		SetDock(isOnScreenTop);
		base.Visible(show, withTween);
	}

	public void SetDock(bool onTop = false)
	{
		Transform ltrt = MainSceneController.Instance.ScreenAnchor.TopLeft.transform;		
		isOnScreenTop = onTop;
		if (isOnScreenTop)
		{	
			// posA (hidden) and posB (shown) differ only by 263 in x, so the bar slides sideways;
			// the -40 or -130 offset sets its height.
			posA = ltrt.TransformPoint(ltrt.localPosition + new Vector3(0f, -40f, 0f));
			posB = ltrt.TransformPoint(ltrt.localPosition + new Vector3(263f,-40f, 0f));
		}
		else
		{
			posA = ltrt.TransformPoint(ltrt.localPosition + new Vector3(0f, -130f, 0f));
			posB = ltrt.TransformPoint(ltrt.localPosition + new Vector3(263f,-130f, 0f));
		}
	}
	
	public override IEnumerator MoveIn()
	{
		// Buttons are only reset when the bar starts from fully hidden, so a slide-in that
		// interrupts a slide-out keeps the current buttons.
		if (InLerp() == 0f) 
		{
			leftBtn.button.gameObject.SetActive(leftBtn.shouldShow);
			rightBtn.button.gameObject.SetActive(rightBtn.shouldShow);
			confirmBtn.button.gameObject.SetActive(confirmBtn.shouldShow);
			sortBtn.button.gameObject.SetActive(sortBtn.shouldShow);
			searchBtn.button.gameObject.SetActive(searchBtn.shouldShow);
		}
		yield return StartCoroutine(base.MoveIn());
	}
	
	public override IEnumerator MoveOut()
	{
		// Waits for the slide to finish so the buttons stay visible while the bar moves away.
		yield return StartCoroutine(base.MoveOut());
		
		leftBtn.button.gameObject.SetActive(false);
		rightBtn.button.gameObject.SetActive(false);
		confirmBtn.button.gameObject.SetActive(false);
		sortBtn.button.gameObject.SetActive(false);
		searchBtn.button.gameObject.SetActive(false);
		// These two use the TitleButton helper; MoveIn does not reactivate them, so something else
		// must turn them on again.
		instructionBtn.SetActive(false);
		informationBtn.SetActive(false);
	}
	
	public void SetTitle(string title)
	{
		this.title.text = title;
	}
	
	/// <summary>
	/// Sets the label, then yields once so callers can use it as a coroutine.
	/// </summary>
	public IEnumerator playSortFilter(string text, bool rewind = false){
		sortFilter.lb_text.text = text;
		
		yield return null;
	}
	
	public void OnClick_LeftBtn()
	{
		// Each handler raises the UnityEvent configured on its TitleButton.
		leftBtn.onClick.Invoke();
	}
	
	public void OnClick_RightBtn()
	{
		rightBtn.onClick.Invoke();
	}
	
	public void OnClick_ConfirmBtn()
	{
		confirmBtn.onClick.Invoke();
	}
	
	public void OnClick_SearchBtn()
	{
		searchBtn.onClick.Invoke();
	}
	
	public void OnClick_InstructionBtn()
	{
		instructionBtn.onClick.Invoke();
	}
	
	public void OnClick_InformationBtn()
	{
		informationBtn.onClick.Invoke();
	}
}
