/*
 * Fills one event banner cell: it loads the banner and lights one star per booster level. When the
 * localized side-story settings name this event with a future end time, it also shows a highlight
 * and a countdown that refreshes every second. Tapping the cell fetches the user's event data and
 * then opens the event page, or shows a not-open alert if that page rejects the id.
 */
using System;
using System.Collections;
using System.Globalization;
using SimpleJSON;
using UniRx;
using UnityEngine;

public class EventHolidayCell : MonoBehaviour
{
	public ImageFromFile BannerImage;

	public GameObject CurrentEventBg;

	public UILabel TimeRemainText;

	public UISprite[] Stars;

	private int eventId;

	private bool isPetEventClick;

	private string[] defaultStarNames;

	private IDisposable timer;

	public void SetData(EventSetting eventSetting)
	{
		eventId = eventSetting.id;
		// A cell can be filled more than once, so the previous countdown is disposed before a new
		// one can start.
		if (timer != null)
		{
			timer.Dispose();
			timer = null;
		}
		// Sprite names captured on the first call are the unlit star state, restored on every
		// later call before stars are lit again.
		if (defaultStarNames == null)
		{
			defaultStarNames = new string[Stars.Length];
			for (int j = 0; j < Stars.Length; j++)
			{
				defaultStarNames[j] = Stars[j].spriteName;
			}
		}
		for (int j = 0; j < Stars.Length; j++)
		{
			Stars[j].spriteName = defaultStarNames[j];
		}
		CurrentEventBg.SetActive(value: false);
		TimeRemainText.gameObject.SetActive(value: false);
		BannerImage.LoadTex($"/sidestory/event_{eventId}/Petevent_banner_{eventId}");
		for (int i = 0; i < EventManager.Instance.UserEventData[eventId].boosterLevel; i++)
		{
			Stars[i].spriteName = "UI_MapStar_02";
		}
		// Returns early if either localized side-story setting is empty.
		if (!(Localization.Get("side_story_event_id") != string.Empty) || !(Localization.Get("side_story_end_time") != string.Empty))
		{
			return;
		}
		DateTime end;
		if (!(Localization.Get("side_story_event_id") != eventId.ToString()))
		{
			string format = "yy-MM-dd-HH-mm";
			if (DateTime.TryParseExact(Localization.Get("side_story_end_time"), format, null, DateTimeStyles.None, out end))
			{
				// The end time is read as UTC+8 and shifted by the hour part of the local offset:
				// at +9 it moves 1 hour later, at -5 it moves 13 hours earlier.
				TimeSpan timeSpan = DateTime.Now - DateTime.UtcNow;
				int hours = timeSpan.Hours;
				if (hours >= 8)
				{
					end = end.AddHours(hours - 8);
				}
				else
				{
					end = end.Subtract(TimeSpan.FromHours(8 - hours));
				}
				Debug.Log(end);
				if (!((end - DateTime.Now).TotalSeconds <= 0.0))
				{
					CurrentEventBg.SetActive(value: true);
					TimeRemainText.gameObject.SetActive(value: true);
					// Fires at once and then every second; AddTo ties the subscription to this
					// component's lifetime.
					timer = Observable.Timer(TimeSpan.FromSeconds(0.0), TimeSpan.FromSeconds(1.0)).Subscribe(delegate
					{
						if ((end - DateTime.Now).TotalSeconds <= 0.0)
						{
							CurrentEventBg.SetActive(value: false);
							TimeRemainText.gameObject.SetActive(value: false);
						}
						else
						{
							TimeRemainText.text = Utility.GetLansaviaTimerFormat(end - DateTime.Now);
						}
					}).AddTo(this);
				}
			}
		}
	}

	public void OnClickEvent()
	{
		// isPetEventClick blocks repeated taps until the response callback clears it.
		if (!isPetEventClick)
		{
			Utility.showLoadingIndicator(false, 0.5f);
			isPetEventClick = true;
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			bool hadEnter = false;
			// The "PetEvent" preference holding this event's id marks an earlier entry; without
			// it, the info view opens after the page.
			hadEnter = (PlayerPrefs.HasKey("PetEvent") && PlayerPrefs.GetInt("PetEvent") == eventId);
			Hashtable param = new Hashtable
			{
				{ "eventId", eventId }
			};
			APIRequest.APICall(APIPath.GetUserEventData, NetworkHandler.HTTP_METHOD_GET, param, delegate(JSONNode response)
			{
				EventManager.Instance.UpdateUserEventData(eventId, response["pet_event_user"]);
				EventMainPage component = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/EventMainPage") as GameObject).GetComponent<EventMainPage>();
				if (component.SetData(eventId))
				{
					MainGameController.RunningGame.pageManager.PushNewNavPageLayer(component, base.transform);
					if (!hadEnter)
					{
						component.OnClickInfoButton();
					}
				}
				else
				{
					PopupAlert.ShowAlertMessage(Localization.Get("eventNotOpen"), 2f);
				}
				isPetEventClick = false;
				Utility.hideHalfLoadingIndicator();
			});
		}
	}
}
