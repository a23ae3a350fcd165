/*
 * Shows, in a pooled scroll view, the events whose server-time window contains the current moment,
 * sorted by highest id first, and manages a background texture across the page lifecycle. Awake
 * sets the title, starts the pool's initialization coroutine with OnCellUpdate as the per-cell
 * binder, and fills the list, which didAppear fills again. willAppear and WillBeBack load the
 * background and didDisappear unloads it, while OnDestroy destroys any textures held in
 * bannerDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EventHolidayPage : PageControllerBase
{
    /*
	 *	Variables
	 */
    #region variables
	List<object> eventList = new List<object> (); // list of active event settings

	public Dictionary<string, SimpleJSON.JSONNode> chapterJson = new Dictionary<string, SimpleJSON.JSONNode> ();
	public Dictionary<string, Texture2D> bannerDict = new Dictionary<string, Texture2D> ();

    public ImageFromFile bgLoader;

    public GameObject prefabEventCell;

    public UIScrollView scrollView;
    public UIScrollModule scrollModule;
    public Transform grid;
    #endregion    

    /*
	 *	Graphic
	 */
    public override void pageSignature ()
    {
        signature = PageSignature.FriendSelectionPage;
        return;
    }

    public static bool isRedirent = false;

    protected void Awake ()
    {
        base.Awake ();
        title = Localization.Get ("redirect_pet_event");
        StartCoroutine(scrollModule.initPool(3, OnCellUpdate, 1, 2));
        ShowEventList();
    }

    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();

        // Clearing listeners first keeps repeated title-bar entries from stacking duplicate
        // handlers on the shared information button.
        NavBar.Instance.navTitleBar.informationBtn.onClick.RemoveAllListeners();
        NavBar.Instance.navTitleBar.informationBtn.SetActive(true);
        NavBar.Instance.navTitleBar.informationBtn.onClick.AddListener(
            () => {
                Utility.ShowScrollAlertMessageBox(Localization.Get("redirect_pet_event"),Localization.Get("pet_event_page_intro"),"",null, NGUIText.Alignment.Left, false);
            }
        );
    }

    /// <summary>
    /// Called by the scroll pool for each cell it fills; data must be an EventSetting, or the cast
    /// throws.
    /// </summary>
    void OnCellUpdate(GameObject go, object data)
    {
        var setting = (EventSetting)data;
        go.GetComponent<EventHolidayCell>().SetData(setting);
    }
    /*
	 *	Destroy
	 */
    void OnDestroy ()
    {
		// Unload any textures we loaded into bannerDict
		foreach (KeyValuePair<string,Texture2D> t in bannerDict)
		{
			if (t.Value != null)
			{
				// Destroy releases the texture asset itself; clearing the dictionary alone would
				// only drop the references.
				Destroy(t.Value);
			}
		}
		bannerDict.Clear();
    }

    void ShowEventList()
    {
        new WaitForEndOfFrame();
        PlayerData p = MainGameController.RunningGame.playerInfo;
        foreach (var item in EventManager.Instance.EventSettings)
        {
            var eventSetting = item.Value;
            // Both bounds are strict, so an event is left out at exactly its start or end second.
            if (GameTime.Instance.ServerUnixForCountDown > eventSetting.startTime && GameTime.Instance.ServerUnixForCountDown < eventSetting.endTime)
            {
                eventList.AddUnqiue(eventSetting);
            }
        }
        // Comparing s2 to s1 sorts by descending id, e.g. ids 3, 7, 5 become 7, 5, 3.
        eventList.Sort((s1, s2) => ((EventSetting)s2).id.CompareTo(((EventSetting)s1).id));
        scrollModule.SetDataList(eventList);
    }

    /*
	 *	Override
	 */
    public override IEnumerator willAppear ()
    {
        bgLoader.LoadTex ();
        return base.willAppear ();
    }

    public override void didDisappear ()
    {
        base.didDisappear ();
        bgLoader.Unload ();
    }
    public override void didAppear ()
    {
        base.didAppear ();
        ShowEventList();
    }

    public override void WillBeBack ()
    {
        base.WillBeBack ();
        // Loads only when no texture is held, so returning to the page does not reload an existing
        // background.
        if (bgLoader.tex == null) {
            bgLoader.LoadTex ();
        }
    }

}
