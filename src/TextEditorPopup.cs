/*
 * Popup for editing one text value. Input is filtered as it is typed, and confirming passes the
 * text plus OnClose to OnTextUpdated, so the popup closes only if that handler calls the callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class TextEditorPopup : PopupPageContainer
{
	public delegate void OnTextUpdatedDelegate(string text, Action successCallBack);

	public UILabel _closeLabel;

	public UILabel _confirmLabel;

	public UIInput _input;

	public UIScrollView view;

	public UIScrollBar bar;

	public int defaultTextLimit = 255;

	public bool checkInput = true;

	public OnTextUpdatedDelegate OnTextUpdated;

	private string lastInputValue = "";

	protected override void Awake()
	{
		base.Awake();
		Utility.AddRenderOrder(base.gameObject, 1000);
		_closeLabel.text = Localization.Get("cancel");
		_confirmLabel.text = Localization.Get("confirm");
		destroyAfterClose = true;
	}

	private IEnumerator Start()
	{
		bar.value = 0.0001f;
		base.Start();
		yield return new WaitForEndOfFrame();
		view.movement = UIScrollView.Movement.Vertical;
		bar.value = 0f;
		_input.isSelected = true;
	}

	public void SetDefaultText(string text)
	{
		// Records the default as the last accepted value, so the first change check compares
		// against it.
		lastInputValue = (_input.value = text);
	}

	public void OnConfirm()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		if (OnTextUpdated != null)
		{
			OnTextUpdated(_input.value, OnClose);
		}
	}

	public void onInputFieldChanged()
	{
		// Runs when the text differs from the last accepted value or is empty. The filtered result
		// is stored in both places, so a later change event that carries that same value is
		// skipped.
		if (!(lastInputValue == _input.value) || _input.value == string.Empty)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
			_input.value = (lastInputValue = Config.MessageRule(_input.value, defaultTextLimit));
		}
	}
}
