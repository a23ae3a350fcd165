/*
 * Drives the banner for one gacha machine. SetupBanner loads that machine's settings and fills in
 * the ticket counts, cost buttons, time-period label and guarantee progress bar. It also
 * subscribes to the ticket toggles and to the machine's guarantee points. The free, single and ten
 * buttons check the player's assets and ask for confirmation, then OnConfirmSummonClick posts a
 * summon request that GetSummonParam builds from drawType and the toggle states. A successful
 * response opens or reuses the result page, logs pet summons, updates the guarantee record and
 * invokes the callback given to SetupBanner. Subscriptions collect in one CompositeDisposable,
 * which is cleared when the machine changes and when the component is destroyed.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Linq;
using UniRx;
using System.Collections.Generic;
using System;

public class GachaBanner : MonoBehaviour
{
	public ImageFromFile banner;
	public GachaCost btnOne;
	public UILabel btnOneDesc;
	public GachaCost btnTen;
	public UILabel btnTenDesc;
	public UILabel timePeriodLabel;
	public UILabel progressLabel;
	public UISlider progressBar;
	public GameObject topBar;

	/// <summary>
	/// Seconds until the next free draw, recomputed on every timer tick as NextFreeDraw minus the
	/// server time.
	/// </summary>
	private int _countdownRemainTime;
	private WaitForSeconds _countDownDelay;
	private IEnumerator ICountdown;
	/// <summary>
	/// The one-second countdown subscription, held separately so StartCountDown can dispose a
	/// running timer before starting another, and updateCountDownText can stop it once a free draw
	/// is available.
	/// </summary>
	private IDisposable CountDownDisposable;

	/// <summary>
	/// Starts at the int default of 0; SetupBanner runs its full setup only when the requested id
	/// differs from this value.
	/// </summary>
	private int _currentMachineID;
	/// <summary>
	/// Settings of the current machine, null until SetupBanner has loaded them; UpdateDrawButtons
	/// and StartCountDown check for null before using it.
	/// </summary>
	private DataDrawMachine _currentMachineData;

	private JSONNode _nodeData;

	/// <summary>
	/// Invoked after a successful draw once the results are shown; every SetupBanner call replaces
	/// it, even when the machine is unchanged.
	/// </summary>
	private System.Action drawSuccessCallback;
	/// <summary>
	/// Holds the guarantee-point and toggle subscriptions, the countdown timer and guarantee-claim
	/// subscriptions, so one Clear releases them all.
	/// </summary>
	private CompositeDisposable disposables = new CompositeDisposable();

	public UIToggleModule UseSingleTicket;
	public AssetIconModule SingleTicketIcon;
	public UIToggleModule UseTenTicket;
	public AssetIconModule TenTicketIcon;
	public UILabel SingleTicketQTY;
	public UILabel TenTicketQTY;

	public UIButton FreeGachaBtn;
	public UIButton GachaOneBtn;
	public UIButton GachaTenBtn;
	public UILabel FreeDrawCountDownLabel;
	/// <summary>
	/// A new copy of the player's PetIdMap is taken just before each summon request and passed to
	/// the result page when that page is created.
	/// </summary>
	public Dictionary<string, string> petMap;
	public UIButton GachaInfo;

	/// <summary>
	/// Created by GoToGachaResultPage on the first successful draw and reused for later draws.
	/// </summary>
	private GachaResultPage resultPage;

	/// <summary>
	/// Chooses the "type" and "cost_type" values that GetSummonParam sends.
	/// </summary>
	public enum DrawType
	{
		DrawTypeSingle = 0,
		DrawTypeTen = 1,
		DrawTypeFree = 2
	}
	/// <summary>
	/// Set by the click handlers before the confirm dialog opens and read by GetSummonParam only
	/// when the request is sent.
	/// </summary>
	public DrawType drawType = DrawType.DrawTypeSingle;

	/// <summary>
	/// The null checks let a prefab leave out any of the three buttons.
	/// </summary>
	public void Awake()
	{
		if (FreeGachaBtn != null)
		{
			FreeGachaBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(GachaFreeClicked)));
		}
		if (GachaOneBtn != null)
		{
			GachaOneBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(GachaOneClicked)));
		}
		if (GachaTenBtn != null)
		{
			GachaTenBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(GachaTenClicked)));
		}
	}
	/// <summary>
	/// During the intro conversation, draw-pet and skill-book tutorial steps, removes the dialog's
	/// cancel button. If the confirm button's parent has both a UIGrid and a UITable, both are
	/// removed and the button is moved to the parent's origin, so no layout component repositions
	/// it. The tutorial finger then points at the confirm button.
	/// </summary>
	void CheckTutorialOn(UIAlert alert)
	{
		var step = TutorialManager.CurrentTutorial.CurrentTutorialStep();
		PagesManager pm = MainGameController.RunningGame.pageManager;

		if (step == TutorialStepID.IntroConversation || step == TutorialStepID.DrawPet || step == TutorialStepID.CircularBuySkillBook)
		{
			if (alert != null && alert.buttonCancel != null && alert.buttonConfirm != null)
			{
				Destroy(alert.buttonCancel.gameObject);
				
				UIGrid g = alert.buttonConfirm.transform.parent.GetComponent<UIGrid>();
				UITable t = alert.buttonConfirm.transform.parent.GetComponent<UITable>();
				
				if (g != null && t != null)
				{
					Debug.Log("reset");

					Destroy (g);
					Destroy (t);
					alert.buttonConfirm.transform.localPosition = Vector3.zero;
				}
			}
			pm.TutorialControl.ShowFingerOnTarget(alert.buttonConfirm.GetComponent<UIWidget>());
		}
	}

	/// <summary>
	/// Ticket counts are updated first because UpdateTicketCount may switch a toggle off, which
	/// changes the cost that UpdateDrawButtons shows.
	/// </summary>
	public void Refresh()
	{
		UpdateTicketCount ();
		UpdateDrawButtons ();	
	}

	/// <summary>
	/// "type" is "ten" only for ten draws; free and single draws both send "once". cost_type is 0
	/// for the regular cost, 1 for the ticket cost and 2 for a free draw with an empty cost.
	/// Example: a single draw with the ticket toggle on sends id, "once", cost_type 1 and
	/// SingleExtraCost.rawData.
	/// </summary>
	private Hashtable GetSummonParam()
	{
		string typeOnce = "once";
		string typeTen = "ten";

		Hashtable i_oParam = new Hashtable();
		i_oParam.Add ("id", _currentMachineID);

		if (drawType == DrawType.DrawTypeTen) {			
			i_oParam.Add("type", typeTen);
		}
		else {
			i_oParam.Add("type", typeOnce);
		}

		switch (drawType)
		{
			case DrawType.DrawTypeFree:
				i_oParam.Add("cost_type", 2);
				i_oParam.Add ("cost", "");
				break;
			case DrawType.DrawTypeSingle:
			{				
				if (UseSingleTicket.State.Value)
				{
					i_oParam.Add("cost_type", 1);
					i_oParam.Add ("cost", _currentMachineData.SingleExtraCost.rawData);
				} 
				else 
				{
					i_oParam.Add("cost_type", 0);
					i_oParam.Add ("cost", _currentMachineData.SingleCost.rawData);
				}
				break;
			}
			case DrawType.DrawTypeTen:
			{	
				if (UseTenTicket.State.Value)
				{
					i_oParam.Add("cost_type", 1);
					i_oParam.Add ("cost", _currentMachineData.MultiExtraCost.rawData);
				} 
				else 
				{
					i_oParam.Add("cost_type", 0);
					i_oParam.Add ("cost", _currentMachineData.MultiCost.rawData);
				}
				break;
			}
		}		

		return i_oParam;
	}

	/// <summary>
	/// Builds the result page once, shows the rewards, and then updates every piece of state that
	/// depends on the draw.
	/// </summary>
	private void GoToGachaResultPage(JSONNode node)
	{
		if (resultPage == null)
		{
			GameObject uiNewSummon = Instantiate(Resources.Load("Prefabs/PageControllers/SummonPage/New Summn/NewSummonEffect/GachaResultPage") as GameObject) as GameObject;
			resultPage = uiNewSummon.GetComponent<GachaResultPage>();
			resultPage.currentGachaBanner = this;
			resultPage.petMap = petMap;
			MainGameController.RunningGame.pageManager.PushNewNavPageLayer(resultPage);
		}


		// Each entry of the response's "rewards" array becomes a RewardData, in server order.
		var rewardList = node["rewards"].AsArray.Childs.Select(x => new RewardData(x)).ToList();

		resultPage.ShowRewards(rewardList);

		// Only pet rewards are reported to the activity stream, each with the source "Gacha".
		rewardList.ForEach(r => {
			if (r.RewardType == RewardType.Pet)
			{
				UserActivityStream.Instance.SummonPet("Gacha", r.AssetId);
			}
		});


		// Setting the record's point pushes the new value to the progress-bar subscription made in
		// SetupBanner.
		if (node["guarantee_record"] != null)
		{
			GachaManager.Instance.GetRecordOf(_currentMachineID).Update(node["guarantee_record"]);
		}

		if (drawSuccessCallback != null)
		{
			drawSuccessCallback.Invoke();
		}

		// Hides the indicator that onSuccessDrawCallback showed.
		Utility.hideHalfLoadingIndicator();
	}
	
	/// <summary>
	/// Shows a loading indicator, restarts the main scene's free-draw countdown and switches the
	/// nav bar to full screen before the result page appears.
	/// </summary>
	private void onSuccessDrawCallback(JSONNode node)
	{
		Utility.showLoadingIndicator(false, 0.5f);

		if (MainSceneController.Instance != null)
		{
			MainSceneController.Instance.CountDownFreeDraw();
		}

		NavBar.Instance.SetUIMode(NavBar.NavBarMode._6FullScreen);
		GoToGachaResultPage(node);
	}

	/// <summary>
	/// UpdateDrawButtons runs only after the wait; the player-update callback uses a one-second
	/// delay.
	/// </summary>
	private IEnumerator DelayUpdateDrawButtons(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		UpdateDrawButtons ();
	}

	/// <summary>
	/// Cancel callback of the confirm dialog; it resumes the SSR effect that the click handlers
	/// paused with ShowSSREffect(false).
	/// </summary>
	public void OnConfirmSummonCancle ()
	{
		if (resultPage != null)
			resultPage.ShowSSREffect (true);
	}
	
	/// <summary>
	/// Blocks the back button, snapshots the pet map and sends the request with three callbacks:
	/// success, error and player update. An expired opening time shows a notice that, on
	/// confirmation, switches back to the summon page; any other error shows the server's message.
	/// </summary>
	public void OnConfirmSummonClick()
	{	
		Debug.Log ("lock back btn");
		MainSceneController.Instance.blockBackButton = true;

		PlayerData i_oPlayerData = MainGameController.RunningGame.playerInfo;
		petMap = new Dictionary<string, string>(i_oPlayerData.PetIdMap);
		SoundManger.PlaySound (SoundManger.SoundEffectType.btn_confirm);
		Utility.showLoadingIndicator(false, 0.5f);		

		APIRequest request = new APIRequest(APIPath.SummonPet, NetworkHandler.HTTP_METHOD_POST, GetSummonParam());
		// Errors are suppressed here because the error callback shows its own alert.
		request.dontShowError = true;

		APIRequester.Instance.SendAPIRequestWithResponse(request, 
			(JSONNode responseJSONNode) => {
				onSuccessDrawCallback(responseJSONNode);
			}, 
			(WWW www, APIError apiError) => {
				if (apiError.code == APIErrorCode._OPENING_TIME_EXPIRED) 
				{
					Utility.ShowAlertMessageBox(
						Localization.Get("notice"), Localization.Get("11024_OPENING_TIME_EXPIRED"), "",
						() => {
							MainSceneController.Instance.SwitchRootView(() => {
								MainSceneController.Instance.OnClick_PageSummon();
							});
						});
				} 
				else 
				{
					Utility.ShowAlertMessageBox(
					Localization.Get("notice"), apiError.message, "");
				}

				Utility.hideHalfLoadingIndicator();
			},
			(JSONNode updatedObj) => {
				Utility.hideHalfLoadingIndicator();

				// The "item" count is written only when the player already has an entry for that
				// item id.
				if (updatedObj["item"] != null && MainGameController.RunningGame.playerInfo.itemDict.ContainsKey("4001006"))
				{
					MainGameController.RunningGame.playerInfo.itemDict["4001006"].ItemQTY = updatedObj ["item"].AsInt;
				}

				// Ticket counts refresh at once, while the draw buttons refresh a second later
				// through the coroutine.
				UpdateTicketCount();
				StartCoroutine(DelayUpdateDrawButtons(1));
			});

		// Tutorial steps advance as soon as the request is sent, without waiting for the response.
		UpdateTutorial ();
	}

	/// <summary>
	/// IntroConversation advances through DrawPet to PetSummon in two calls, PetSummon advances to
	/// PetSummon2, and every other step is left as it is.
	/// </summary>
	void UpdateTutorial ()		//負責處理所有教學的狀態
	{
		TutorialStepID currentTutorial = TutorialManager.CurrentTutorial.CurrentTutorialStep();
		switch (currentTutorial) 
		{
			case TutorialStepID.IntroConversation:
				TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.DrawPet);
				TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.PetSummon);
				break;
			
			case TutorialStepID.PetSummon:
				TutorialManager.CurrentTutorial.UpdateTutorialStep(TutorialStepID.PetSummon2);
				break;
		}
	}

	/// <summary>
	/// The single-draw ticket is the extra-cost asset when one is configured, otherwise the regular
	/// cost asset. A missing item counts as 0. Setting a toggle to false fires its SetupBanner
	/// subscription, which then shows the regular cost. Without a ten-draw extra cost, the label
	/// shows the count of the MultiCost asset and the toggle is not touched.
	/// </summary>
	private void UpdateTicketCount()
	{
		var p = MainGameController.RunningGame.playerInfo;

		var singleTicketId = _currentMachineData.SingleExtraCost == null ? 
			_currentMachineData.SingleCost.AssetId : _currentMachineData.SingleExtraCost.AssetId;
		var previousSingleCount = p.itemDict.ContainsKey(singleTicketId) ? p.itemDict[singleTicketId].ItemQTY : 0;

		SingleTicketQTY.text = (p.itemDict.ContainsKey(singleTicketId) ? p.itemDict[singleTicketId].ItemQTY : 0).ToString();
		if (previousSingleCount <= 0)
		{
			UseSingleTicket.State.Value = false;
		}

		if (_currentMachineData.MultiExtraCost != null)
		{
			var multiTicketId = _currentMachineData.MultiExtraCost.AssetId;
			var previousMultiCount = p.itemDict.ContainsKey(multiTicketId) ? p.itemDict[multiTicketId].ItemQTY : 0;
			if (previousMultiCount <= 0)
			{
				UseTenTicket.State.Value = false;
			}
			TenTicketQTY.text = (p.itemDict.ContainsKey(multiTicketId) ? p.itemDict[multiTicketId].ItemQTY : 0).ToString();
		}
		else
		{
			var multiTicketId = _currentMachineData.MultiCost.AssetId;
			TenTicketQTY.text = (p.itemDict.ContainsKey(multiTicketId) ? p.itemDict[multiTicketId].ItemQTY : 0).ToString();
		}
	}

	/// <summary>
	/// The free button replaces the single button only when both the machine and the player allow a
	/// free draw. Otherwise the countdown starts and the single button shows the cost picked by the
	/// toggle. The ten button's cost updates only when CanMultiDraw is true.
	/// </summary>
	private void UpdateDrawButtons()
	{
		if (_currentMachineData == null)
			return;
		
		if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw) {
			FreeGachaBtn.gameObject.SetActive(true);
			GachaOneBtn.gameObject.SetActive(false);

		} else {            
			StartCountDown();
			GachaOneBtn.gameObject.SetActive(true);
			FreeGachaBtn.gameObject.SetActive(false);

			if (UseSingleTicket.State.Value)
			{
				btnOne.ShowCost(_currentMachineData.SingleExtraCost);
			}
			else
			{
				btnOne.ShowCost(_currentMachineData.SingleCost);
			}
		}

		if (_currentMachineData.CanMultiDraw)
		{
			if (UseTenTicket.State.Value)
			{
				btnTen.ShowCost(_currentMachineData.MultiExtraCost);
			}
			else
			{
				btnTen.ShowCost(_currentMachineData.MultiCost);
			}
		}
	}

	public int GetCurrentMachineId()
	{
		return _currentMachineID;
	}

	public void SetupBanner(int machineId, System.Action drawCallback)
	{
		// When the machine changes, clearing disposes every subscription added with AddTo,
		// including the countdown timer.
		// With an unchanged machineId, only the callback and the info button are then refreshed.
		if (_currentMachineID != machineId)
			disposables.Clear ();
		drawSuccessCallback = drawCallback;

		if (_currentMachineID != machineId)
		{
			_currentMachineID = machineId;

			// An id missing from the settings falls back to the key that FirstKey(0) returns.
			if (!ServerSettingManager.Instance.dict_GachaSettings.ContainsKey(_currentMachineID)) {
				_currentMachineID = ServerSettingManager.Instance.dict_GachaSettings.FirstKey(0);
			}

			_currentMachineData = ServerSettingManager.Instance.dict_GachaSettings[_currentMachineID];

			// The period label shows only when the next period is recurring and inTime(0) holds
			// for it.
			if (_currentMachineData.timeslot != null)
			{
				PlayerData.Timeslot.Period p = _currentMachineData.timeslot.GetNext();
				if(p.type==PlayerData.Timeslot.Type.Recurring && p.inTime(0))
				{
					timePeriodLabel.parent.gameObject.SetActive (true);
					timePeriodLabel.text = Utility.TimeSlotString(p.from) + " - " + Utility.TimeSlotString(p.to);
				}
				else
				{
					timePeriodLabel.parent.gameObject.SetActive (false);
				}
			}
			else
			{
				this.timePeriodLabel.parent.gameObject.SetActive(false);
			}

			UpdateTicketCount();
			UpdateDrawButtons();


			var record = GachaManager.Instance.GetRecordOf(_currentMachineID);
			// A requirement of 0 hides the bar. Otherwise each point value fills it; for a
			// requirement of 100, 30 points give 0.3 and "30/100", while 150 points clamp to 1 and
			// give "150/100".
			if (_currentMachineData.guaranteePointRequire == 0)
			{
				topBar.SetActive(false);
			}
			else
			{
				topBar.SetActive(true);
				record.point.Subscribe(x => {
					progressBar.value = Mathf.Clamp01((x / (float)_currentMachineData.guaranteePointRequire));
					progressLabel.text = x + "/" + _currentMachineData.guaranteePointRequire;
				}).AddTo(disposables);
			}

			// A ReactiveProperty sends its current value to a new subscriber, so the button shows
			// a cost right away. Turning a toggle on without enough tickets sets it back to false,
			// which runs this handler again and shows the regular cost.
			UseSingleTicket.State.Subscribe(useTicket =>
			{
				if (useTicket && _currentMachineData.SingleExtraCost != null)
				{
					if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(_currentMachineData.SingleExtraCost))
					{
						btnOne.ShowCost(_currentMachineData.SingleExtraCost);
					}
					else
					{
						UseSingleTicket.State.Value = false;
					}
				}
				else
				{
					btnOne.ShowCost(_currentMachineData.SingleCost);
				}
			}).AddTo (disposables);

			UseTenTicket.State.Subscribe(useTicket =>
			{
				if (useTicket && _currentMachineData.MultiExtraCost != null)
				{
					if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(_currentMachineData.MultiExtraCost))
					{
						btnTen.ShowCost(_currentMachineData.MultiExtraCost);
					}
					else
					{
						UseTenTicket.State.Value = false;
					}
				}
				else
				{
					btnTen.ShowCost(_currentMachineData.MultiCost);
				}
			}).AddTo (disposables);

			// A toggle is visible only when its extra cost exists, and it is switched on at setup
			// when the player can already pay that ticket cost.
			UseSingleTicket.gameObject.SetActive (_currentMachineData.SingleExtraCost != null);
			SingleTicketIcon.SetAsset(_currentMachineData.SingleCost.RewardType, _currentMachineData.SingleCost.AssetId);

			if (_currentMachineData.SingleExtraCost != null)
			{
				SingleTicketIcon.SetAsset(_currentMachineData.SingleExtraCost.RewardType, _currentMachineData.SingleExtraCost.AssetId);

				if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(_currentMachineData.SingleExtraCost)){
					UseSingleTicket.State.Value = true;
				}
			}
			else 
			{
				SingleTicketIcon.SetAsset(_currentMachineData.SingleCost.RewardType, _currentMachineData.SingleCost.AssetId);
			}

			UseTenTicket.gameObject.SetActive (_currentMachineData.MultiExtraCost != null);
			if (_currentMachineData.MultiExtraCost != null) 
			{
				TenTicketIcon.SetAsset(_currentMachineData.MultiExtraCost.RewardType, _currentMachineData.MultiExtraCost.AssetId);

				if (MainGameController.RunningGame.playerInfo.HasEnoughAsset(_currentMachineData.MultiExtraCost)){
					UseTenTicket.State.Value = true;
				}
			}
			else 
			{
				TenTicketIcon.SetAsset(_currentMachineData.MultiCost.RewardType, _currentMachineData.MultiCost.AssetId);
			}
		}

		// Runs on every call, even for an unchanged machine. An empty result or the key itself is
		// treated as having no rate text, which hides the info button.
		string localKey = "gacha_rate_info_" + _currentMachineData.MachineID;
		string ruleContent = Localization.Get(localKey);
		if (GachaInfo != null) 
		{
			if (string.IsNullOrEmpty (ruleContent) || ruleContent == localKey) {
				GachaInfo.gameObject.SetActive (false);
			} 
			else 
			{			
				GachaInfo.gameObject.SetActive (true);
			}
		}
	}
	/// <summary>
	/// Returns early when CheckNewDayRelogin returns true, and sends without a confirm dialog only
	/// when both free-draw flags are true.
	/// </summary>
	public void GachaFreeClicked()
	{
		if (MainSceneController.Instance.CheckNewDayRelogin ())
			return;

		drawType = DrawType.DrawTypeFree;
		
		if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw) {
			OnConfirmSummonClick ();
		} 
	}

	/// <summary>
	/// A free draw takes priority: it clears btnOne's asset type, switches drawType to free and
	/// sends with no confirmation. Otherwise the cost follows the ticket toggle. With too few
	/// assets, only the gem dialog offers the gem shop; the gold and ticket dialogs just inform.
	/// With enough assets, the SSR effect is paused and a purchase confirmation is shown, adjusted
	/// for the tutorial.
	/// </summary>
	public void GachaOneClicked()
	{
		if (MainSceneController.Instance.CheckNewDayRelogin ())
			return;

		drawType = DrawType.DrawTypeSingle;
		
		// 免費召喚
		if (_currentMachineData.CanFreeDraw && MainGameController.RunningGame.playerInfo.CanFreeDraw) 
		{
			btnOne.AssetType = RewardType.NONE;
			drawType = DrawType.DrawTypeFree;
			OnConfirmSummonClick ();
		}
		else
		{
			RewardData data;
			if (UseSingleTicket.State.Value)
			{
				data = _currentMachineData.SingleExtraCost;
			}
			else
			{
				data = _currentMachineData.SingleCost;
			}

			if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(data))
			{
				if (data.RewardType == RewardType.Gold)
				{
					Utility.ShowConfirmDialog(Localization.Get ("CoinNoEnoughTitle"),Localization.Get("CoinNoEnoughMessage"),
						() => { 
						});
				}
				else if (data.RewardType == RewardType.Gem)
				{
					Utility.ShowConfirmDialog(Localization.Get ("GemNoEnoughTitle"),Localization.Get("GemNoEnoughAndAskMessage"),
						() => {
						Utility.ShowGemShopDialog();
					}, null, true);
				}
				else if (data.RewardType == RewardType.Item)
				{
					Utility.ShowConfirmDialog(Localization.Get ("popup_no_ticket"),Localization.Get("TicketNoEnoughAndAskMessage"),
						() => { 
						});
				}
			}
			else 
			{
				if (resultPage != null)
					resultPage.ShowSSREffect (false);

				var alert = Utility.ShowConfirmPurchaseDialog (Localization.Get ("popup_summon_confirm"), Localization.Get ("summon"),
					data.RewardType, 
					data.Value, 
					data.AssetId, 
					OnConfirmSummonClick ,
					OnConfirmSummonCancle);
				CheckTutorialOn (alert);
			}
		}

	}

	/// <summary>
	/// Works like the single draw but has no free path and no tutorial adjustment; drawType is set
	/// only after the asset check passes.
	/// </summary>
	public void GachaTenClicked()
	{
		if (MainSceneController.Instance.CheckNewDayRelogin ())
			return;

		RewardData data;
		if (UseTenTicket.State.Value)
		{
			data = _currentMachineData.MultiExtraCost;
		}
		else
		{
			data = _currentMachineData.MultiCost;
		}

		if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(data))
		{
			if (data.RewardType == RewardType.Gold)
			{
				Utility.ShowConfirmDialog(Localization.Get ("CoinNoEnoughTitle"),Localization.Get("CoinNoEnoughMessage"),
					() => { 
				});
			}
			else if (data.RewardType == RewardType.Gem)
			{
				Utility.ShowConfirmDialog(Localization.Get ("GemNoEnoughTitle"),Localization.Get("GemNoEnoughAndAskMessage"),
					() => {
					Utility.ShowGemShopDialog();
				}, null, true);
			}
			else if (data.RewardType == RewardType.Item)
			{
				Utility.ShowConfirmDialog(Localization.Get ("popup_no_ticket"), Localization.Get("TicketNoEnoughAndAskMessage"), () => { 
				});
			}
		}
		else 
		{
			drawType = DrawType.DrawTypeTen;

			if (resultPage != null)
				resultPage.ShowSSREffect (false);

			Utility.ShowConfirmPurchaseDialog(Localization.Get ("popup_summon_confirm"), Localization.Get ("summon"),
				data.RewardType, 
				data.Value, 
				data.AssetId, 
				OnConfirmSummonClick ,
				OnConfirmSummonCancle);
		}
	}

	/// <summary>
	/// Shows the rate text for the machine's MachineID in a scrolling box.
	/// </summary>
	public void OpenGachaInfo()
	{
		string ruleContent = Localization.Get("gacha_rate_info_" + _currentMachineData.MachineID);
		Utility.ShowScrollAlertMessageBox (Localization.Get ("summonContent"), ruleContent, "");
	}

	/// <summary>
	/// On a VIP-only machine whose progression setting disables the guarantee reward, shows the VIP
	/// notice. With too few points, shows the currency notice. Otherwise it claims the reward;
	/// CatchIgnore drops a failed claim without any message, and a success opens the reward list
	/// popup.
	/// </summary>
	public void OnTrestureBoxClicked()
	{
		var progression = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();
		if (_currentMachineData.guaranteeRewardVipOnly && progression.gachaponGuaranteeRewardEnabled == 0)
		{
			Utility.ShowScrollAlertMessageBox(Localization.Get("guaranteeReward_vip"), Localization.Get("guaranteeRewardDescription" + _currentMachineID), "");
			return;
		}
		
		var record = GachaManager.Instance.GetRecordOf(_currentMachineID);
		if (record.point.Value < _currentMachineData.guaranteePointRequire)
		{
			Utility.ShowScrollAlertMessageBox(Localization.Get("guaranteeReward_currency"), Localization.Get("guaranteeRewardDescription" + _currentMachineID), "");
			return;
		}

		GachaManager.Instance.ClaimGuaranteeReward(_currentMachineID)
			.CatchIgnore()
			.Subscribe(rewards => Utility.ShowRewardListPopup(rewards))
			.AddTo(disposables);
	}

	/// <summary>
	/// Hides the label when the machine has no free draw. Otherwise it replaces any running timer
	/// with one that ticks at once and then every second.
	/// </summary>
	public void StartCountDown()
	{
	    if (_currentMachineData == null || !_currentMachineData.CanFreeDraw)
        {
            FreeDrawCountDownLabel.enabled = false;
            return;
        }

	    if (CountDownDisposable != null)
	    {
	        CountDownDisposable.Dispose();
	        CountDownDisposable = null;
	    }

	    CountDownDisposable = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1)).Subscribe(s=>updateCountDownText()).AddTo(disposables);
	}

	void updateCountDownText()
	{
		PlayerData data = MainGameController.RunningGame.playerInfo;

	    if (data.CanFreeDraw)
	    {
	        FreeDrawCountDownLabel.enabled = false;

	        if (CountDownDisposable != null)
	        {
	            CountDownDisposable.Dispose();
	            CountDownDisposable = null;
	        }
	        UpdateDrawButtons();
	    }
	    else
        {
            if (!FreeDrawCountDownLabel.isActiveAndEnabled)
            {
                FreeDrawCountDownLabel.enabled = true;
            }

			_countdownRemainTime = (int)(data.NextFreeDraw - GameTime.Instance.ServerUnixForCountDown);

            TimeSpan t = TimeSpan.FromSeconds( _countdownRemainTime ); 
            FreeDrawCountDownLabel.text = Localization.Get("FreeDrawCount").Replace("@time", Utility.GetLansaviaTimerFormat( t )); 
        }
	}

	/// <summary>
	/// Clearing here ends the subscriptions to GachaManager records and the ticket toggles when the
	/// banner goes away.
	/// </summary>
	void OnDestroy()
	{
		if (disposables != null)
		{
			disposables.Clear();
		}
	}
}
