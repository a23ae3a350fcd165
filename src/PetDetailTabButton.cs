/*
 * A tab button that passes clicks to a delegate with itself as sender. It also carries a selection
 * flag and a content page.
 */
using UnityEngine;

public class PetDetailTabButton : MonoBehaviour
{
	public delegate void ClickDelegate(PetDetailTabButton sender);

	public UISprite myImage;

	public string normalName;

	public string selectedlName;

	public UIButton Button;

	public ClickDelegate btnClickedDelegate;

	protected bool isSelected;

	protected UIPanel contentPage;

	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
		set
		{
			isSelected = value;
		}
	}

	public UIPanel ContentPage
	{
		get
		{
			return contentPage;
		}
		set
		{
			// Once a page is stored, later assignments are ignored.
			if (contentPage == null)
			{
				contentPage = value;
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// The sender argument is unused; the delegate always receives this button.
	/// </summary>
	public void btn_ckicked(UISprite sender)
	{
		if (btnClickedDelegate != null)
		{
			btnClickedDelegate(this);
		}
	}
}
