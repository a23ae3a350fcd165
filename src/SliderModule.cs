/*
 * Builds a horizontally scrolling, wrapping strip of image banners and reports which source image
 * is centered or clicked. SetUpBanner creates one SliderBanner per image path and repeats the
 * whole set until the strip is wide enough to fill the panel. Each copy gets its own running
 * index. Clicks, drag endings and the first centering all go through OnClickSliderModule. That
 * method centers the chosen copy and then reduces its index back to a position in imagePaths
 * before calling the selection callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class SliderBanner : MonoBehaviour
{
	public delegate bool HadNewNotificationDelegate (int selectedIndex);
	public delegate void OnClickSliderBannerDelegate (int selectedIndex);
	public OnClickSliderBannerDelegate OnClickSliderBanner;		
	public HadNewNotificationDelegate HadNewNotification;

	public ImageFromFile loader;
	public bool hasNotice = false;
	public int bannerIndex = 0;
	public int totalCount = 0;
	public GameObject noticeIcon;

	public UISprite image;
    public UILabel titleName;

	/// <summary>
	/// The click handler goes on the image's object, so clicks register on the sprite rather than
	/// on the banner root.
	/// </summary>
	void Start ()
	{
		image.gameObject.AddComponent<UIEventTrigger> ().onClick.Add (new EventDelegate (new EventDelegate.Callback (BannerOnClick)));
	}

	public void BannerOnClick ()
	{
		if (OnClickSliderBanner != null) {
			OnClickSliderBanner (bannerIndex);
		}
	}

	/// <summary>
	/// Asks the callback whether this banner's index has something new; with no callback the notice
	/// is cleared.
	/// </summary>
	public void UpdateNotification ()
	{
		int index = bannerIndex;

		if (HadNewNotification != null) {
			hasNotice = HadNewNotification (index);	
		} else {
			hasNotice = false;
		}

		if (noticeIcon != null) {
			noticeIcon.SetActive(hasNotice);
		}
	}
}

public class SliderModule : MonoBehaviour
{
	public delegate void OnSliderModuleSelectedDelegate (int selectedIndex);
	public OnSliderModuleSelectedDelegate OnSliderModuleSelected;		

	public List<string> imagePaths = new List<string> ();
	public List<SliderBanner> bannerList = new List<SliderBanner> ();

	public Transform gridTransform;
	public UIWrapContent gridWrapContent;
	
	public GameObject bannerPrefab;
	public GameObject selectLight;

	public UIPanel scrollViewPanel;
	public UIScrollView scrollView;
	public UIWrapContent wrapContent;
	public UICenterOnChild centerOnChild;

	/// <summary>
	/// Example of the repeat loop: with itemSize 200, two paths and a panel 500 wide, the first
	/// pass gives 2 banners (200 &lt; 500, so it repeats), and the second gives 4 (600 ≥ 500, so it
	/// stops). With no paths the loop adds nothing and ends.
	/// </summary>
	public void SetUpBanner (List<string> imagePaths, int imageWidth = 160, int imageHeight = 100, OnSliderModuleSelectedDelegate OnSliderModuleSelected = null, SliderBanner.HadNewNotificationDelegate HadNewNotification = null)
	{
		this.imagePaths = imagePaths;
		this.OnSliderModuleSelected = OnSliderModuleSelected;

		int index = 0;
		bannerList.Clear ();
		wrapContent.RemoveAllChild ();
		
		do {
			for (int i = 0; i < imagePaths.Count; i++) {
				GameObject newBanner = Instantiate (bannerPrefab, gridTransform);
				// Names follow creation order, such as "ABtn" for index 0 and "BBtn" for index 1,
				// so SortAlphabetically keeps the banners in that order.
				newBanner.name = string.Format ("{0}Btn", (char)(index + 65));

				UITexture itemImage = newBanner.GetComponent<UITexture> ();
				itemImage.width = imageWidth;
				itemImage.height = imageHeight;

				SliderBanner sliderBanner = newBanner.GetComponent<SliderBanner> ();
				sliderBanner.totalCount = imagePaths.Count;
				sliderBanner.bannerIndex = index;
				sliderBanner.loader.LoadTex (imagePaths [i]);
				sliderBanner.OnClickSliderBanner = OnClickSliderModule;
				sliderBanner.HadNewNotification = HadNewNotification;
				sliderBanner.UpdateNotification ();

				bannerList.Add (sliderBanner);
				index++;
			}
		} while(imagePaths.Count > 0 && gridWrapContent.itemSize * (bannerList.Count - 1) < scrollViewPanel.width);

		if (wrapContent != null) {
			wrapContent.SortAlphabetically ();
			wrapContent.WrapContent ();
		}

		if (scrollView != null) {
			scrollView.onDragStarted = new UIScrollView.OnDragNotification (StartDrag);
			scrollView.onMomentumMove = new UIScrollView.OnDragNotification (FinishDrag);
			scrollView.onDragFinished = new UIScrollView.OnDragNotification (FinishDrag);
			scrollView.onStoppedMoving = new UIScrollView.OnDragNotification (FinishDrag);
		}

		if (centerOnChild != null && bannerList.Count > 0) {
			centerOnChild.CenterOn (bannerList [0].transform);
			StartCoroutine (FirstLoad ());
		}
	}

	/// <summary>
	/// Waits a frame and tries again until the centering component reports a centered object, then
	/// selects that banner.
	/// </summary>
	public IEnumerator FirstLoad ()
	{
		yield return new WaitForSeconds (0);

		if (centerOnChild.centeredObject != null) {
			OnClickSliderModule (centerOnChild.centeredObject.GetComponent<SliderBanner> ().bannerIndex);
		} else {
			StartCoroutine (FirstLoad ());
		}
	}

	public void StartDrag ()
	{
		if (selectLight != null) {
			selectLight.SetActive (false);
		}
	}

	/// <summary>
	/// Runs for momentum moves, drag end and stop alike, so the centered banner is re-selected
	/// every time scrolling settles.
	/// </summary>
	public void FinishDrag ()
	{
		if (selectLight != null) {
			selectLight.SetActive (true);
		}

		if (centerOnChild != null) {
			OnClickSliderModule (centerOnChild.centeredObject.GetComponent<SliderBanner> ().bannerIndex);
		}
	}

	/// <summary>
	/// The centered copy is found by the full running index. Only the callback gets the reduced
	/// index. For example, with 3 paths, index 7 becomes 4 and then 1.
	/// </summary>
	public void OnClickSliderModule (int selectedIndex)
	{
		if (centerOnChild != null) {
			centerOnChild.CenterOn (bannerList [selectedIndex].transform);
		}

		if (OnSliderModuleSelected != null) {
			while (selectedIndex >= imagePaths.Count) {
				selectedIndex -= imagePaths.Count;
			}

			OnSliderModuleSelected (selectedIndex);
		}
	}
}
