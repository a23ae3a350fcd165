/*
 * Shows the player's friend list with friend-limit, give-AP and collect-AP controls. OnEnable sets
 * the static reload flag and restarts RefreshList, whose coroutine first reloads the
 * collectable-AP records and then, while the flag is set, requests the friend list. The response
 * passes through FrdListAPICallback into setupList, which rebuilds and sorts the scroll data,
 * recounts AP and picks the give or collect button. Counts taken in CountGiveGetAPCount are
 * compared again in OnDestroy for the activity report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class FdListPanel : FdListBase
{
	public override void Awake()
	{
		base.Awake();
		this.facebookShareBtn.gameObject.SetActive(false);
		EventDelegate.Set(this.giveAPAllBtn.onClick, new EventDelegate.Callback(this.GiveAPAll));
		EventDelegate.Set(this.collectAllAPBtn.onClick, new EventDelegate.Callback(this.CollectAllAP));
	}

	/// <summary>
	/// Snapshots how many friends can still receive AP and how many AP receive records exist.
	/// OnDestroy subtracts its own later counts from these two values.
	/// </summary>
	private void CountGiveGetAPCount()
	{
		List<TeamateData> valueList;
		this.canGiveAPCount = 0;
		if (PlayerDataManager.Manager.dataPlayerList != null)
		{
			valueList = PlayerDataManager.Manager.dataPlayerList.Values.ToList<TeamateData>();
			foreach (TeamateData value in valueList)
			{
				if (value.playerType == PlayerData.PlayerDataType.Friend && value.CanGiveAP)
				{
					this.canGiveAPCount++;
				}
			}
		}
		this.canGetAPCount = InfoManagerOf<FriendAPReceiveRecord>.instance.InfoMap.Count;
	}

	private void OnDestroy()
	{
		int num = 0;
		if (PlayerDataManager.Manager.dataPlayerList != null)
		{
			foreach (TeamateData value in PlayerDataManager.Manager.dataPlayerList.Values.ToList<TeamateData>())
			{
				if (value.playerType == PlayerData.PlayerDataType.Friend && value.CanGiveAP)
				{
					num++;
				}
			}
		}
		// This is the drop in givable friends since the snapshot, floored at zero: 6 counted in
		// setupList and 2 now gives 4.
		int giveRemain = Mathf.Max(0, this.canGiveAPCount - num);
		int num2 = InfoManagerOf<FriendAPReceiveRecord>.instance.InfoMap.Count;
		int collectRemain = Mathf.Max(0, this.canGetAPCount - num2);
		UserActivityStream.Instance.ViewFriendPage(MainGameController.RunningGame.playerInfo.CurrentFriendCount, collectRemain, giveRemain);
	}

	/// <summary>
	/// Unity does not run coroutines on an inactive object, so while the panel is hidden only the
	/// loading indicator is cleared.
	/// </summary>
	private void FrdListAPICallback(JSONNode responseJSONNode)
	{
		if (base.isActiveAndEnabled)
		{
			base.StartCoroutine(this.setupList(responseJSONNode));
		}
		else
		{
			Utility.hideHalfLoadingIndicator();
		}
	}

	private void UpdateFriendLimit(int fdCount, int fdLimit)
	{
		this._fdLimitLabel.text = fdCount + "/" + fdLimit;
		// The add-limit button hides only when the limit equals the server's friendLimit; any
		// other value keeps it visible.
		if (fdLimit == ServerSettingManager.Instance.friendLimit)
		{
			this.addFdLimitBtn.gameObject.SetActive(false);
		}
		else
		{
			this.addFdLimitBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Entries with chatSortTop sort first. Within the same group, LastLoginTime decides, and
	/// normalSort flips the direction: with it true, times 10 and 20 give -1 * -1 = 1, so the newer
	/// entry comes first.
	/// </summary>
	public int FriendSorting(object a, object b)
	{
		TeamateData s1 = a as TeamateData;
		TeamateData s2 = b as TeamateData;
		if (s1.chatSortTop == s2.chatSortTop)
		{
			return (FdListPanel.normalSort ? -1 : 1) * s1.LastLoginTime.CompareTo(s2.LastLoginTime);
		}
		if (s1.chatSortTop && !s2.chatSortTop)
		{
			return -1;
		}
		if (!s1.chatSortTop && s2.chatSortTop)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Without fd_list in the response, this only hides the indicator, recounts AP and updates the
	/// buttons.
	/// </summary>
	protected IEnumerator setupList(JSONNode responseJSONNode)
	{
		Utility.hideHalfLoadingIndicator();
		if (responseJSONNode["fd_list"] != null)
		{
			// FriendIDList is rebuilt from this response, so it is emptied first.
			MainGameController.RunningGame.playerInfo.FriendIDList.Clear();
			this.UpdateFriendLimit(MainGameController.RunningGame.playerInfo.CurrentFriendCount, MainGameController.RunningGame.playerInfo.FriendLimit);
			if (!(this._fdSelecionBasePerfab != null))
			{
				Utility.Trace(string.Concat(new object[]
				{
					"[Warnning] ",
					base.name,
					" -- Unity setup error {No fdSelecionBasePerfab}"
				}));
			}
			else
			{
				List<object> dataList = new List<object>();
				foreach (JSONNode jsonnode in responseJSONNode["fd_list"].AsArray)
				{
					// Every friend is registered and its ID recorded, but only those with
					// LeaderPetData become cells.
					TeamateData userData = PlayerDataManager.Manager.AddPlayer(jsonnode);
					if (userData.LeaderPetData != null)
					{
						dataList.Add(userData);
					}
					MainGameController.RunningGame.playerInfo.FriendIDList.Add(userData.UserID);
				}
				dataList.Sort(new Comparison<object>(this.FriendSorting));
				if (dataList.Count == 0)
				{
					// The no-friend label is created once on demand and reused on later empty
					// loads.
					if (this.lb_nofriend == null)
					{
						this.lb_nofriend = NGUITools.AddWidget<UILabel>(base.gameObject);
					}
					this.lb_nofriend.gameObject.SetActive(true);
					this.lb_nofriend.applyGradient = false;
					this.lb_nofriend.effectStyle = UILabel.Effect.Outline;
					this.lb_nofriend.width = 450;
					this.lb_nofriend.height = 80;
					this.lb_nofriend.trueTypeFont = AssetsManager.GetFontFromCache("AdobeKaitiStd-Regular");
					this.lb_nofriend.fontSize = 30;
					this.lb_nofriend.text = Localization.Get("no_friend");
				}
				else if (dataList.Count != 0 && this.lb_nofriend != null)
				{
					this.lb_nofriend.gameObject.SetActive(false);
				}
				// Dragging is turned off when three or fewer cells fit.
				this._scrollModule._scrollView.disableDragIfFits = (dataList.Count <= 3);
				// A full SetDataList runs on first load, when the module holds no data, or when
				// the friend count grew since the last setup; otherwise the existing cells are
				// refreshed in place. currentFriendCount keeps the count for the next comparison.
				if (this._scrollModule.dataList == null || this._scrollModule.dataList.Count == 0 || MainGameController.RunningGame.playerInfo.CurrentFriendCount > this.currentFriendCount)
				{
					this._scrollModule.SetDataList(dataList, false, 0);
				}
				else
				{
					this._scrollModule.RefreshDataList(dataList);
					this._scrollModule._listGrid.UpdateAllItems();
				}
				this.currentFriendCount = MainGameController.RunningGame.playerInfo.CurrentFriendCount;
				yield return new WaitForEndOfFrame();
			}
		}
		this.CountGiveGetAPCount();
		this.UpdateGiveAPAllButton();
		yield break;
	}

	/// <summary>
	/// Stops scanning at the first friend who can still receive AP and shows the enabled give-all
	/// button. Otherwise, any scanned player with a receive record under their UserID shows
	/// collect-all enabled. If neither applies, collect-all shows disabled. In each case exactly
	/// one of the two buttons is active.
	/// </summary>
	public void UpdateGiveAPAllButton()
	{
		bool givable = false;
		bool collectable = false;
		List<TeamateData> valueList = PlayerDataManager.Manager.dataPlayerList.Values.ToList<TeamateData>();
		using (List<TeamateData>.Enumerator enumerator = valueList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TeamateData team = enumerator.Current;
				if (team.playerType == PlayerData.PlayerDataType.Friend && team.CanGiveAP)
				{
					givable = true;
					break;
				}
				if (InfoManagerOf<FriendAPReceiveRecord>.instance.InfoMap.ContainsKey(team.UserID))
				{
					collectable = true;
				}
			}
		}
		if (givable)
		{
			this.giveAPAllBtn.gameObject.SetActive(true);
			this.collectAllAPBtn.gameObject.SetActive(false);
			this.giveAPAllBtn.isEnabled = true;
			this.giveAPAllBtn.SetState(UIButtonColor.State.Normal, false);
			return;
		}
		if (collectable)
		{
			this.giveAPAllBtn.gameObject.SetActive(false);
			this.collectAllAPBtn.gameObject.SetActive(true);
			this.collectAllAPBtn.isEnabled = true;
			this.collectAllAPBtn.SetState(UIButtonColor.State.Normal, false);
			return;
		}
		this.giveAPAllBtn.gameObject.SetActive(false);
		this.collectAllAPBtn.gameObject.SetActive(true);
		this.collectAllAPBtn.isEnabled = false;
		this.collectAllAPBtn.SetState(UIButtonColor.State.Disabled, false);
	}

	/// <summary>
	/// Replaces the receive records with the server's receive_record_lists, then polls once per
	/// frame until either callback clears wait. On failure the old records stay.
	/// </summary>
	private IEnumerator QueryAPGiftList()
	{
		bool wait = true;
		Utility.showLoadingIndicator(false, 0f);
		APIRequest.APICall(APIPath.QueryCollectableAP, NetworkHandler.HTTP_METHOD_GET, null, delegate(JSONNode response)
		{
			// Cleared first so that records the server no longer reports do not remain.
			InfoManagerOf<FriendAPReceiveRecord>.instance.Clear();
			InfoManagerOf<FriendAPReceiveRecord>.instance.AddOrUpdate(from kvp in response["receive_record_lists"].JSONDict
			select new FriendAPReceiveRecord(kvp.Value));
			wait = false;
			Utility.hideHalfLoadingIndicator();
		}, delegate()
		{
			wait = false;
			Utility.hideHalfLoadingIndicator();
		}, 10f, false, false, false, null);
		while (wait)
		{
			yield return this.eof;
		}
		yield break;
	}

	public void Start()
	{
		base.Start();
	}

	private void Update()
	{
	}

	public void RefreshList()
	{
		// At most one refresh runs at a time. DoRefreshList clears the handle when it ends.
		if (this.refreshListRoutine == null)
		{
			this.refreshListRoutine = base.StartCoroutine(this.DoRefreshList());
		}
	}

	private IEnumerator DoRefreshList()
	{
		// AP records are refreshed before the friend list is requested, so setupList's counts and
		// buttons use current data.
		yield return this.QueryAPGiftList();
		if (FdListPanel.RELOAD_FRIEND_LIST)
		{
			this.loadFdList();
			// The flag is cleared as soon as the asynchronous request is sent, not when its
			// response arrives.
			FdListPanel.RELOAD_FRIEND_LIST = false;
		}
		this.refreshListRoutine = null;
		yield break;
	}

	private void OnEnable()
	{
		FdListPanel.RELOAD_FRIEND_LIST = true;
		// RefreshList ignores calls while a refresh runs, so any pending refresh is stopped first.
		// The new refresh then starts with the reload flag set.
		if (this.refreshListRoutine != null)
		{
			base.StopCoroutine(this.refreshListRoutine);
			this.refreshListRoutine = null;
		}
		this.RefreshList();
		this.UpdateFriendLimit(MainGameController.RunningGame.playerInfo.CurrentFriendCount, MainGameController.RunningGame.playerInfo.FriendLimit);
	}

	protected override void loadFdList()
	{
		Utility.showLoadingIndicator(false, 0f);
		APIRequest.APICall(APIPath.AddedFdList, NetworkHandler.HTTP_METHOD_GET, null, new Action<JSONNode>(this.FrdListAPICallback), new Action(Utility.hideHalfLoadingIndicator), 10f, false, false, false, null);
	}

	/// <summary>
	/// Offers 5 more slots for 50 gems, the values of ADD_FRIEND_INCREASE_LIMIT and
	/// ADD_FRIEND_LIMIT_GEM_COST.
	/// </summary>
	public void OnIncreaseFrdLimitClick()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		Utility.ShowConfirmPurchaseDialog(Localization.Get("purchase"), Localization.Format("friendLimit", new object[]
		{
			5
		}), RewardType.Gem, 50, string.Empty, new System.Action(this.OnConfirmFrdLimitPurchase), null, true, "");
	}

	public void OnConfirmFrdLimitPurchase()
	{
		// Gems are checked locally first. Without enough, no request is sent and an alert appears
		// after 0.2 seconds. The post sends the cost and the current limit, and the modified-data
		// callback redraws the label from playerInfo.
		if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(RewardType.Gem, "", 50))
		{
			Utility.showLoadingIndicator(false, 0.5f);
			Hashtable dicParams = new Hashtable();
			dicParams.Add("gem_cost", 50);
			dicParams.Add("current_limit", MainGameController.RunningGame.playerInfo.FriendLimit);
			APIRequest request = new APIRequest(APIPath.AddFriendLimit, NetworkHandler.HTTP_METHOD_POST, dicParams);
			APIRequester.Instance.SendAPIRequestWithResponse(request, new APIRequester.OnAPISuccessResponse(this.AddFrdLimitCallback), delegate(WWW www, APIError apiError)
			{
				Utility.hideHalfLoadingIndicator();
			}, delegate(JSONNode modifedNode)
			{
				Utility.hideHalfLoadingIndicator();
				this.UpdateFriendLimit(MainGameController.RunningGame.playerInfo.CurrentFriendCount, MainGameController.RunningGame.playerInfo.FriendLimit);
			}, 10f, false);
			return;
		}
		base.StartCoroutine(Utility.ShowAlertMessageBoxAfterDelay(Localization.Get("notice"), Localization.Get("popup_no_gem"), null, 0.2f));
	}

	public void AddFrdLimitCallback(JSONNode responseNode)
	{
		// The server's fd_limit becomes the new limit; UpdateFriendLimit hides the button once it
		// reaches the server cap.
		MainGameController.RunningGame.playerInfo.FriendLimit = responseNode["fd_limit"].AsInt;
		this.UpdateFriendLimit(MainGameController.RunningGame.playerInfo.CurrentFriendCount, MainGameController.RunningGame.playerInfo.FriendLimit);
		Utility.hideHalfLoadingIndicator();
	}

	protected override void reloadFdListUI()
	{
		if (base.isActiveAndEnabled)
		{
			this.loadFdList();
			return;
		}
		// While hidden, the reload is postponed through the static flag that DoRefreshList checks.
		FdListPanel.RELOAD_FRIEND_LIST = true;
	}

	/// <summary>
	/// Gives AP to all eligible friends in one post, sending 30 per friend who can still receive.
	/// For example, 4 such friends send 120, and the same figure appears in the success alert. The
	/// success and modified-data callbacks both flag a reload and refresh the list.
	/// </summary>
	public void GiveAPAll()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		int giveableCount = 0;
		using (List<TeamateData>.Enumerator enumerator = PlayerDataManager.Manager.dataPlayerList.Values.ToList<TeamateData>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.playerType == PlayerData.PlayerDataType.Friend && enumerator.Current.CanGiveAP)
				{
					giveableCount++;
				}
			}
		}
		int giftCoin = giveableCount * 30;
		Hashtable dicParams = new Hashtable();
		dicParams.Add("target_coins", giftCoin);
		APIRequest request = new APIRequest(APIPath.GiveAllFriendAP, NetworkHandler.HTTP_METHOD_POST, dicParams);
		APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
		{
			FdListPanel.RELOAD_FRIEND_LIST = true;
			this.RefreshList();
			PopupAlert.ShowAlertMessage(Localization.Get("giftAP").Replace("@amount", giftCoin.ToString()), 2f, "08FC1C", 10002, false);
		}, delegate(WWW www, APIError apiError)
		{
			Utility.hideHalfLoadingIndicator();
		}, delegate(JSONNode modifiedDataNode)
		{
			Utility.hideHalfLoadingIndicator();
			FdListPanel.RELOAD_FRIEND_LIST = true;
			this.RefreshList();
		}, 10f, false);
	}

	public void CollectAllAP()
	{
		base.StartCoroutine(this.DoCollectAllAP());
	}

	/// <summary>
	/// Collects all pending AP in one request and shows the returned rewards. Local receive records
	/// are cleared only after success. After one more frame, ChangeSort flips the login-time order
	/// and the buttons are recomputed against the emptied records.
	/// </summary>
	public IEnumerator DoCollectAllAP()
	{
		WaitForEndOfFrame weof = new WaitForEndOfFrame();
		Utility.showLoadingIndicator(false, 0.5f);
		bool isWait = true;
		bool collectSuccess = false;
		APIRequest.APICall(APIPath.CollectAllAP, NetworkHandler.HTTP_METHOD_GET, null, delegate(JSONNode node)
		{
			Utility.hideHalfLoadingIndicator();
			Utility.ShowRewardListPopup((from x in node["rewards"].AsArray.Childs
			select new RewardData(x)).ToArray<RewardData>(), false, RewardType.NONE, 0, "");
			collectSuccess = true;
			isWait = false;
		}, delegate()
		{
			Utility.hideHalfLoadingIndicator();
			isWait = false;
		}, 10f, false, false, false, null);
		while (isWait)
		{
			yield return weof;
		}
		if (collectSuccess)
		{
			InfoManagerOf<FriendAPReceiveRecord>.instance.Clear();
			yield return weof;
			this.ChangeSort();
			this.UpdateGiveAPAllButton();
		}
		yield break;
	}

	/// <summary>
	/// Gives AP one friend at a time, waiting for each reply before the next, and counts only
	/// successes. The alert shows 30 per success, so 3 successes out of 5 attempts show 90.
	/// </summary>
	public IEnumerator StartGiveAPAll()
	{
		WaitForEndOfFrame weof = new WaitForEndOfFrame();
		int count = 0;
		Utility.showLoadingIndicator(false, 0.5f);
		foreach (TeamateData team in PlayerDataManager.Manager.dataPlayerList.Values.ToList<TeamateData>())
		{
			if (team.playerType == PlayerData.PlayerDataType.Friend && team.CanGiveAP)
			{
				bool isWait = true;
				Hashtable dicParams = new Hashtable();
				dicParams.Add("fd_user_id", team.UserID);
				APIRequest.APICall(APIPath.GiveFriendAP, NetworkHandler.HTTP_METHOD_POST, dicParams, delegate(JSONNode node)
				{
					isWait = false;
					int num = count;
					count = num + 1;
				}, delegate()
				{
					isWait = false;
				}, 10f, false, false, false, null);
				while (isWait)
				{
					yield return weof;
				}
			}
		}
		yield return weof;
		FdListPanel.RELOAD_FRIEND_LIST = true;
		this.RefreshList();
		Utility.hideHalfLoadingIndicator();
		PopupAlert.ShowAlertMessage(Localization.Get("giftAP").Replace("@amount", (30 * count).ToString()), 2f, "08FC1C", 10002, false);
		yield break;
	}

	protected override void FdCellUpdate(GameObject go, object data)
	{
		base.FdCellUpdate(go, data);
		FriendSelectionBase component = go.GetComponent<FriendSelectionBase>();
		// Giving AP from a single cell recomputes the give and collect buttons.
		component.giveAPCallBack = new Action(this.UpdateGiveAPAllButton);
	}

	/// <summary>
	/// normalSort is static, so the flipped direction is shared by all panels and persists after
	/// this one is destroyed. The scroll module's own list is sorted in place, then its cells are
	/// refreshed.
	/// </summary>
	public void ChangeSort()
	{
		FdListPanel.normalSort = !FdListPanel.normalSort;
		this._scrollModule.dataList.Sort(new Comparison<object>(this.FriendSorting));
		this._scrollModule.RefreshDataList(this._scrollModule.dataList);
	}

	/// <summary>
	/// Static, so other panels such as FdReuestPanel can request a reload of this list.
	/// </summary>
	public static bool RELOAD_FRIEND_LIST = false;

	public const int ADD_FRIEND_LIMIT_GEM_COST = 50;

	public const int ADD_FRIEND_INCREASE_LIMIT = 5;

	[SerializeField]
	private UILabel _fdLimitLabel;

	public UIButton facebookShareBtn;

	public UIButton giveAPAllBtn;

	public UIButton collectAllAPBtn;

	public UIButton addFdLimitBtn;

	public int currentFriendCount;

	private UILabel lb_nofriend;

	private int canGiveAPCount;

	private int canGetAPCount;

	private Coroutine refreshListRoutine;

	/// <summary>
	/// One cached yield instruction that QueryAPGiftList reuses on every frame it polls.
	/// </summary>
	private WaitForEndOfFrame eof = new WaitForEndOfFrame();

	public static bool normalSort = true;
}
