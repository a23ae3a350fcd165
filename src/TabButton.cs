/*
 * Shows a tab's selected state by rewriting its button's normal sprite name, and forwards clicks
 * to OnTabButtonClick, which TabBar assigns.
 */
using UnityEngine;

public class TabButton : MonoBehaviour
{
	public delegate void OnTabButtonClickDelegate(TabButton sender);

	public OnTabButtonClickDelegate OnTabButtonClick;

	public UIButton Button;

	public UILabel TitleLabel;

	private bool _isOn;

	public bool On
	{
		get
		{
			return _isOn;
		}
		set
		{
			_isOn = value;
			if (Button != null)
			{
				// Everything from the last "0" onward is replaced with "02" when on or "01" when
				// off, so "tab01" becomes "tab02"; a name with no "0" makes Substring throw.
				int num = Button.normalSprite.LastIndexOf("0");
				string text = Button.normalSprite.Substring(0, num);
				if (_isOn)
				{
					Button.normalSprite = text + "02";
				}
				else
				{
					Button.normalSprite = text + "01";
				}
			}
		}
	}

	private void Start()
	{
		Button.gameObject.AddComponent<UIEventTrigger>().onClick.Add(new EventDelegate(ButtonDiClick));
	}

	public void ButtonDiClick()
	{
		if (OnTabButtonClick != null)
		{
			OnTabButtonClick(this);
		}
	}
}
