/*
 * Shows incoming friend requests. OnEnable loads the list only while the static
 * RELOAD_REQUEST_LIST flag is set, and it hides the nav bar's new-request icon. A failed request
 * sets the flag again, so the next showing retries. The response registers each requester, stores
 * the first entry's create time and sorts by LastLoginTime, newest first. It then fills the scroll
 * module, or shows a no-request label and clears the grid when the list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class FdReuestPanel : FdListBase
{
	public override void Awake()
	{
		base.Awake();
		// Set before the base Start reads it, so this list pools 8 cells.
		this._displayCells = 8;
	}

	public override void Start()
	{
		base.Start();
	}

	public void RefreshList()
	{
		if (FdReuestPanel.RELOAD_REQUEST_LIST)
		{
			this.loadFdList();
			FdReuestPanel.RELOAD_REQUEST_LIST = false;
		}
	}

	private void OnEnable()
	{
		this.RefreshList();
		NavBar.Instance.NewFdRequestIcon.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		NavBar.Instance.NewFdRequestIcon.gameObject.SetActive(false);
	}

	protected override void loadFdList()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		APIRequest request = new APIRequest(APIPath.FdRequestList, NetworkHandler.HTTP_METHOD_GET, null);
		APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
		{
			Utility.hideHalfLoadingIndicator();
			if (responseJSONNode["request_fd_list"] != null)
			{
				List<object> dataList = new List<object>();
				if (responseJSONNode["request_fd_list"].AsArray.Count > 0)
				{
					bool firstPend = true;
					foreach (JSONNode jsonnode in responseJSONNode["request_fd_list"].AsArray)
					{
						// Entries without leader_pet are skipped entirely and are not registered.
						if (jsonnode != null && jsonnode["leader_pet"] != null)
						{
							TeamateData userData = PlayerDataManager.Manager.AddPlayer(jsonnode);
							// Only the first usable entry sets the stored time. It is parsed as
							// local time in yyyy-MM-dd HH:mm:ss and falls back to the Unix epoch
							// when absent; PlayerPrefs keeps the raw string.
							if (firstPend)
							{
								firstPend = false;
								DateTime lastTime = new DateTime(1970, 1, 1, 0, 0, 0);
								string format = "yyyy-MM-dd HH:mm:ss";
								if (jsonnode["leader_pet"]["create_time"] != null)
								{
									lastTime = DateTime.SpecifyKind(DateTime.ParseExact(jsonnode["leader_pet"]["create_time"].Value, format, null), DateTimeKind.Local);
								}
								MainGameController.RunningGame.playerInfo.lastFdRequestTime = lastTime;
								PlayerPrefs.SetString("lastFdRequestTime", jsonnode["leader_pet"]["create_time"].Value);
								PlayerPrefs.Save();
							}
							if (userData.LeaderPetData != null)
							{
								dataList.Add(userData);
							}
						}
					}
					dataList = (from key in dataList
					orderby ((TeamateData)key).LastLoginTime descending
					select key).ToList<object>();
					// The coroutine starts only while the panel is active, because Unity cannot
					// run it on an inactive object.
					if (this.isActiveAndEnabled)
					{
						this.StartCoroutine(this.setupList(dataList));
					}
					if (this.lb_noRequest != null)
					{
						this.lb_noRequest.gameObject.SetActive(false);
					}
				}
				else
				{
					if (this.lb_noRequest == null)
					{
						this.lb_noRequest = NGUITools.AddWidget<UILabel>(this.gameObject);
					}
					this.lb_noRequest.gameObject.SetActive(true);
					this.lb_noRequest.applyGradient = false;
					this.lb_noRequest.effectStyle = UILabel.Effect.Outline;
					this.lb_noRequest.width = 450;
					this.lb_noRequest.height = 80;
					this.lb_noRequest.trueTypeFont = AssetsManager.GetFontFromCache("AdobeKaitiStd-Regular");
					this.lb_noRequest.fontSize = 30;
					this.lb_noRequest.text = Localization.Get("no_application");
					this._scrollModule.ClearGrid();
				}
			}
		}, delegate(WWW www, APIError apiError)
		{
			Utility.hideHalfLoadingIndicator();
			FdReuestPanel.RELOAD_REQUEST_LIST = true;
		}, null, 10f, false);
	}

	protected override void reloadFdListUI()
	{
		this.loadFdList();
		// A handled request also changes the friends list, so that panel is flagged for reload.
		FdListPanel.RELOAD_FRIEND_LIST = true;
	}

	private IEnumerator setupList(List<object> dataList)
	{
		// Dragging is turned off when four or fewer cells fit.
		this._scrollModule._scrollView.disableDragIfFits = (dataList.Count <= 4);
		this._scrollModule.SetDataList(dataList, false, 0);
		yield return new WaitForEndOfFrame();
		this._scrollModule.RefreshList();
		yield break;
	}

	public static bool RELOAD_REQUEST_LIST;

	public UILabel lb_noRequest;
}
