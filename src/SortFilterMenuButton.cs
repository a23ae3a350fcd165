/*
 * Opens the popup page set in connectPagePrefab with a button sound and passes its
 * PopupPageContainer to openSortFilter. With no prefab it only plays the blocked sound.
 */
using UnityEngine;
using DG.Tweening;

public class SortFilterMenuButton : MenuButton 
{
	public delegate void OnClickDelegate(PopupPageContainer popup);
	public OnClickDelegate openSortFilter;
	
    public UIWidget widget;
    public UILabel lb_text;
    public UISprite icon;

	void Start()
    {

    }

    void Update() {  }

	public void clicked()
	{
		if (connectPagePrefab != null) 
		{
			SoundManger.PlaySound (SoundManger.SoundEffectType.btn_nonFooter);
			GameObject newPopup = CommonMethod.ShowPopUpPage (connectPagePrefab, false);
			
			// The callback runs only when the new popup has a PopupPageContainer; otherwise the
			// popup is shown with no further setup.
			if (newPopup.GetComponent<PopupPageContainer> () != null) {
				PopupPageContainer popup = newPopup.GetComponent<PopupPageContainer> ();
				if (openSortFilter != null) { openSortFilter(popup); }
			}
		} 
		else {
			SoundManger.PlaySound (SoundManger.SoundEffectType.btn_blocked);
		}
	}
}
