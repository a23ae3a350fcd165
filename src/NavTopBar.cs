/*
 * A top status bar showing the player's name, gold, gems, AP, level and VIP tier. It slides down
 * from 150 units above the top-centre anchor. Refresh copies PlayerData into the labels and opens
 * a rank-up page when the level has risen since the last refresh. Pressing the AP bar starts a
 * one-second UniRx timer and a coroutine that shows a countdown tooltip, and releasing disposes
 * both. The click handlers open the AP, gold and gem purchase flows or the VIP popup. The AP
 * countdown field is shared by the tooltip timer and the purchase-dialog timer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;

public class NavTopBar: NavTween
{
	[Header("Components")]
	public UIWidget 	widget;
	public UILabel		playerName;
	public UILabel		coins;
	public UILabel		gems;
	public UILabel		ap;
	public UILabel		rank;
	public UIProgressBar	apBar;
	public UISprite		expBar;
	public UILabel          vip;
	public UIWidget          rankWidget;
	public ImageFromFile		leadLoader;

	public Vector2 mousePosition = Vector2.zero;

	public Vector2 currentInputPos = Vector2.zero;
	public float pressTime = 0f;
	/// <summary>
	/// Whole-second gap computed on press; both AP timers subtract it from the countdown on each
	/// tick.
	/// </summary>
	private int deltaSecond = 0;
	
	private Coroutine toolTipsCoroutine = null;
	
	/// <summary>
	/// Non-null while the tooltip countdown runs; OnPressRefillAP checks it so repeated presses
	/// don't stack timers.
	/// </summary>
	private IDisposable popupTimer=null;
	private IDisposable purchaseDialogTimer = null;
	/// <summary>
	/// Countdown in seconds shared by the tooltip and the AP purchase dialog timers; it is seeded
	/// when the tooltip opens.
	/// </summary>
	private int toolTipAPRemainTime = 0;
	private float lastShowToolTipTime = 0;
	
	/// <summary>
	/// Previous stats kept from the last Refresh. A level of 0 means no refresh has happened yet,
	/// and RankUp receives these values to show before/after numbers.
	/// </summary>
	public int oldLevel;
	public int oldAP;
	public int oldCurrentAP;
	public int oldFD;

	public bool	disableClick = false;

	/// <summary>
	/// One-shot flag: when set, the next ShowLevelUp is skipped and the flag is cleared.
	/// </summary>
	public bool expeditonLevelUp = false;

	public override void Visible(bool show, bool withTween = true)
	{
		Transform topCenter = MainSceneController.Instance.ScreenAnchor.TopCenter.transform;
		
		// posB (shown) is the anchor itself and posA (hidden) is 150 units above it, recomputed on
		// every call so it tracks the anchor.
		posB = topCenter.position;
		posA = topCenter.TransformPoint(topCenter.localPosition + new Vector3(0f, 150f, 0f));
		
		base.Visible(show, withTween);
	}
	
	public void Refresh()
	{
		// Unity's overloaded == reports a destroyed component as null, so a late timer callback
		// does nothing after the bar is gone.
		if (this == null) {
			return;
		}

		PlayerData playerData = MainGameController.RunningGame.playerInfo;

		// Skipped on the first refresh, when oldLevel is 0, so loading a game never triggers a
		// rank-up page.
		if (oldLevel != 0) 
		{
			if (playerData.Level > oldLevel) 
			{
				ShowLevelUp ();
			}
		}
		// Stored after ShowLevelUp has used the previous values.
		oldLevel 		= playerData.Level;
		oldAP			= playerData.APMaxLimit;
		oldCurrentAP	= playerData.APAmount;
		oldFD			= playerData.FriendLimit;

		playerName.text = playerData.PlayerName;
		// Each call adds another subscription that keeps the coin label live; all of them are
		// disposed when this GameObject is destroyed.
		playerData.Gold.Subscribe (x => 
		{
			coins.text = x.ToString ("N0");
		}).AddTo(this);
		gems.text		= playerData.GemsAmount.ToString ("N0");
		
		// Over-cap AP is tinted with an NGUI colour tag, e.g. 120 of 100 gives
		// "[00ff00]120[-]/100".
		if (playerData.APAmount > playerData.APMaxLimit) 
		{
			ap.text = "[00ff00]" + playerData.APAmount + "[-]" + "/" + playerData.APMaxLimit; 
		}
		else 
		{
			ap.text = playerData.APAmount + "[-]" + "/" + playerData.APMaxLimit; 
		}
		rank.text 		= "Lv." + playerData.Level.ToString();
		// One bar step per AP point; the fill is the ratio clamped to 0..1, so over-cap AP shows a
		// full bar.
		apBar.numberOfSteps = playerData.APMaxLimit;
		apBar.value = Mathf.Clamp01((float)playerData.APAmount / (float)playerData.APMaxLimit);

		// The progression level is shown one lower, so level 1 displays "VIP0".
		vip.text 		= "VIP" + (playerData.progressionLevel - 1);
	}
	
	public void ShowLevelUp(){
		// Also returns when no MainSceneController exists, e.g. outside the main scene.
		if(MainSceneController.Instance == null || expeditonLevelUp){
			expeditonLevelUp = false;
			return;
		}
		// The page is placed beside this bar under the same parent, at local z -100 and unit
		// scale.
		GameObject rankUPPage = Instantiate(Resources.Load("Prefabs/Other/MenuRankUp") as GameObject) as GameObject;
		rankUPPage.transform.parent = this.gameObject.transform.parent;
		rankUPPage.transform.localPosition = new Vector3(0f, 0f, -100f);
		rankUPPage.transform.localScale = Vector3.one;
		rankUPPage.GetComponent<RankUp>().SetUp(oldLevel, oldAP, oldCurrentAP, oldFD);

		SoundManger.PlaySound(SoundManger.SoundEffectType.battle_acc_rank_up);
	}
	
	[ContextMenu("Show Profile")]
	public void OnClick_Bar()
	{
		// Ignored while a story sequence is showing.
		if(StoryPlayer.isShow == true)
			return;
		
		if(!disableClick)
		{
			MainSceneController.Instance.ShowProfile();
		}
	}

	IEnumerator showToolTip(){
		// Delays the check by a frame so the press state is read after the press event.
		yield return new WaitForSeconds(0f);
		
		this.enabled = true;
		
		bool stillPress = true;
		
        // The tooltip is only shown if the left button is still held.
        if(Input.GetMouseButton(0))
			stillPress = true;
		else
			stillPress = false;

		// When not held, the position is pushed far away so the distance test below also fails.
		currentInputPos = stillPress ? (Vector2)Input.mousePosition : new Vector2(10000f, 10000f);
		
		// The pointer must stay within 30 pixels of where the press began.
		stillPress &= Vector2.Distance(mousePosition, currentInputPos) <= 30f;
		int remainTime = GetRecoverAPTimeInSec();
		
		
		string str = GetFormatRecoverAPTime(remainTime);

		if(stillPress)
		{
			// Seeds the shared countdown that popupTimer then decrements each second.
			lastShowToolTipTime = RealTime.time;
			toolTipAPRemainTime = GetRecoverAPTimeInSec();
			int widthOfToolTip = 200;
			int heightOfToolTip = 80;
			// Anchored to the AP bar widget and given a fixed 200x80 size.
			ToolTip tip = ToolTip.showToolTip(
				apBar.GetComponent<UIWidget>(),
				UICamera.currentTouch,
				Localization.Get("FullRecover"),
				-1,
				str,
				widthOfToolTip,
				NGUIText.Alignment.Center,
				0.4f);
			tip.toolTipWidget.width= widthOfToolTip;
			tip.toolTipWidget.height = heightOfToolTip;
		}
	}

	public void OnPressRefillAP()
	{
		// deltaSecond is the whole-second difference between now and pressTime, taken modulo 60.
		pressTime = RealTime.time;
		deltaSecond = ((int)RealTime.time - (int)pressTime) % 60;
		mousePosition = Input.mousePosition;
		if(popupTimer == null)
		{
			// First tick after one second, then every second until OnReleaseRefillAP disposes it.
			popupTimer= Observable.Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1)).Subscribe(t =>
			{
				// Floors at 0 before subtracting deltaSecond; e.g. 3 counts down 2, 1, 0 when
				// deltaSecond is 0.
				toolTipAPRemainTime = Mathf.Max(toolTipAPRemainTime - 1, 0) - deltaSecond;
				
				
				// Only updates while a shared tooltip with a message label exists.
				if(ToolTip.sharedToolTip != null && ToolTip.sharedToolTip.lb_message != null)
				{
					ToolTip.sharedToolTip.lb_message.text = GetFormatRecoverAPTime(toolTipAPRemainTime);
					if(toolTipAPRemainTime <= 0)
					{
						// When the countdown ends, AP is raised to at least the cap locally and
						// the bar is redrawn.
						MainGameController.RunningGame.playerInfo.APAmount = Mathf.Max(MainGameController.RunningGame.playerInfo.APAmount, MainGameController.RunningGame.playerInfo.APMaxLimit);
						Refresh();
					}
				}
			});
		}
		toolTipsCoroutine = StartCoroutine(showToolTip());
	}
	
	public void OnReleaseRefillAP()
	{
		if(popupTimer != null)
		{
			popupTimer.Dispose();
			// Cleared so the next press creates a fresh timer.
			popupTimer = null;
		}
		if(toolTipsCoroutine != null)
		{
			StopCoroutine(toolTipsCoroutine);
		}
		// Hides the tooltip whether or not it was ever shown.
		ToolTip.hiddenToolTip();
	}
	
	/// <summary>
	/// Seconds until AP is full: missing AP divided by the regen unit, times the regen time, minus
	/// the time since the last regen, floored at 0.
	/// </summary>
	public int GetRecoverAPTimeInSec()
	{
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		long currentDateInSec = GameTime.Instance.ServerUnixForCountDown;
		// Over-cap AP counts as nothing missing.
		int missAPAmount = playerData.APMaxLimit - playerData.APAmount;
		
		if (missAPAmount < 0) 
		{
			missAPAmount = 0;
		}
		
		// E.g. 10 missing, unit 1, time 300 gives 3000 seconds.
		int recoverAPTotalSec 	= Mathf.CeilToInt (missAPAmount / ServerSettingManager.Instance.APRegenUnit
		                                       * ServerSettingManager.Instance.APRegenTime);
		// Convert.ToInt32 throws OverflowException if the gap does not fit in an int.
		int spentTimeSinceLastRecoverAP = Convert.ToInt32(currentDateInSec - playerData.APLastTime);
		
		recoverAPTotalSec 		= recoverAPTotalSec - spentTimeSinceLastRecoverAP;
		// Continuing the example, 1000 seconds elapsed leaves 2000; anything elapsed beyond the
		// total gives 0.
		recoverAPTotalSec 		= Mathf.Max (0, recoverAPTotalSec);
		
		int timeInSec = recoverAPTotalSec;
		
		return timeInSec;
	}
	
	public string GetFormatRecoverAPTime(int timeInSec)
	{
		TimeSpan ts = TimeSpan.FromSeconds(timeInSec);
		
		// Formatting is delegated to Utility.
		return Utility.GetLansaviaTimerFormat(timeInSec);
	}
	
	public void OnClick_RefillAP() 
	{
		// Ignored while a story sequence is showing.
		if(StoryPlayer.isShow == true)
			return;
		
		ProgressionSetting currentMenuProgression = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();

		UIAlert alert = null;
		// There are three outcomes: purchases left today opens the AP purchase dialog, the top VIP
		// tier shows a plain notice, and otherwise a notice offers the VIP popup.
		if(MainGameController.RunningGame.playerInfo.dailyAPPurchaseTimes < currentMenuProgression.APPurchaseLimit )
		{
			// Both callbacks dispose the label timer and clear alert. The timer closure shares the
			// captured alert variable, so it stops updating too.
			alert = Utility.showAPPurchaseDialog( 100, delegate{
				
				if(purchaseDialogTimer != null)
				{
					purchaseDialogTimer.Dispose();
					purchaseDialogTimer = null;
				}
				alert = null;
			}, delegate {
				
				if(purchaseDialogTimer != null)
				{
					purchaseDialogTimer.Dispose();
					purchaseDialogTimer = null;
				}
				alert = null;
				
				
			}, currentMenuProgression);
			
			// Refreshes the dialog's countdown every second while the dialog is open.
			if(purchaseDialogTimer == null)
			{
				purchaseDialogTimer= Observable.Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1)).Subscribe(t=>{
					
					if(alert != null)
					{
						toolTipAPRemainTime = Mathf.Max(toolTipAPRemainTime - 1, 0) - deltaSecond;
						// Searches only active labels for the one named "Message2".
						foreach(UILabel label in alert.GetComponentsInChildren<UILabel>(false))
						{
							if(label.name.Equals("Message2"))
							{
								int remainTime = GetRecoverAPTimeInSec();
								
								string nextTimeStr = GetFormatRecoverAPTime(remainTime);
								
								label.text = Localization.Get("FullRecover") + " : " + nextTimeStr;
							}
						}
					}
				});
			}
		}
		else if (MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count) 
		{
			// The progression level has reached the number of progression settings, so no higher
			// VIP tier exists.
			alert = Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("outOfPurchaseChances_VIPMax"), null, null, true, true);
		}
		else
		{
			// Confirming here opens the VIP progression popup.
			alert = Utility.ShowConfirmVIPDialog(Localization.Get("notice"), Localization.Get("outOfPurchaseChances"),
				delegate{
					OnVIPButtonClick();
				}, null
			);
		}
		
		// Fills the countdown label right away, without waiting for the first timer tick.
		if(alert != null)
		{
			// Includes inactive labels, because the label is activated here.
			foreach (UILabel label in alert.GetComponentsInChildren<UILabel>(true))
			{
				if (label.name.Equals("Message2"))
				{
					int remainTime = GetRecoverAPTimeInSec();
					string nextTimeStr = GetFormatRecoverAPTime(remainTime);
					label.text = Localization.Get("FullRecover") + " : " + nextTimeStr;
					label.alignment = NGUIText.Alignment.Center;
					label.gameObject.SetActive(true);
					// Stops after the first matching label.
					return;
				}
			}
		}
		
	}

	[ContextMenu("Buy Gems")]
	public void OnClick_BuyGems()
	{
		if(StoryPlayer.isShow == true)
			return;
		
		// Stops here if CloseSetting returns false.
		if(!MainSceneController.Instance.CloseSetting()){
			return;
		} // 設定中はボタン Disable  UIOption.cs OnClickに書いてないから
		if(!disableClick)
		{
			// Navigates to the shop first; the check below reads currentPage again, so the same
			// click can continue if the switch took effect.
			if(MainSceneController.Instance.currentPage != MenuPageEnum.Shop)
			{
				MainSceneController.Instance.OnClick_PageShop();
			}
			if(MainSceneController.Instance.currentPage == MenuPageEnum.Shop && ShopController.instance != null)
			{
				// If the shop object is inactive in the hierarchy, the back button's onClick
				// delegates run first, then the gem shop is opened.
				if(ShopController.instance.gameObject.activeInHierarchy)
				{
					ShopController.instance.MoveToGemShop();
				}
				else
				{
					foreach(EventDelegate eventDelegate in NavBar.Instance.navBackButton.eventTrigger.onClick)
					{
						eventDelegate.Execute();
					}
					ShopController.instance.MoveToGemShop();
				}
			}
		}
	}

	[ContextMenu ("Buy Coins")]
	public void OnClick_BuyCoins() 
	{
		if(StoryPlayer.isShow == true)
			return;
		
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		
		// Uses the tier for the current purchase count, capped at the last tier; e.g. with 3 tiers
		// and 5 purchases the index is 2.
		int index = Mathf.Min(playerData.purchaseGoldCount.Value, ServerSettingManager.Instance.purchaseGoldSetting.Length - 1);
		GoldPurchaseSetting	goldSetting = ServerSettingManager.Instance.purchaseGoldSetting[ index ];
		
		// The dialog shows only the first cost and reward entries, but every cost entry is sent to
		// the server.
		RewardData	cost 	= goldSetting.cost[0];
		RewardData 	reward 	= goldSetting.rewards[0];

		ProgressionSetting currentMenuProgression = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();
		
		// When today's gold purchases are used up, a VIP notice is shown just as in the AP flow,
		// and no purchase dialog opens.
		if( playerData.purchaseGoldCount.Value >= currentMenuProgression.goldPurchaseLimit )
		{
			if (MainGameController.RunningGame.playerInfo.progressionLevel >= ServerSettingManager.Instance.dict_ProgressionSetting.Count) 
			{
				Utility.ShowConfirmDialog(Localization.Get("notice"), Localization.Get("outOfPurchaseChances_VIPMax"), null, null, true, true);
			}
			else
			{
				Utility.ShowConfirmVIPDialog(Localization.Get("notice"), Localization.Get("outOfPurchaseChances"),
					delegate{
						OnVIPButtonClick();
					}, null
				);
			}
			
			
			return;
		}
		
		Utility.ShowConfirmPurchaseDialog(Localization.Get("PurchaseGold"), 
		                                  Localization.Format("purchaseGoldConfimMsg", reward.Value), 
		                                  cost.RewardType, cost.Value, "",
		delegate{
			
			Hashtable hashtable = new Hashtable ();
			
			
			// Sends each cost entry's raw JSON as the "cost" array.
			JSONArray jaCost = new JSONArray ();
			foreach(RewardData rd in goldSetting.cost)
			{
				jaCost.Add(rd.rawData);
			}
			
			hashtable.Add("cost", jaCost) ;
			
			// POSTs the purchase; on success the loading indicator is hidden and the gem spend is
			// logged, with nothing else updated here.
			APIRequest request = new APIRequest (APIPath.PurchaseGold, NetworkHandler.HTTP_METHOD_POST, hashtable) ;
			
			Utility.showLoadingIndicator(false, 0.5f);
			
			APIRequester.Instance.SendAPIRequestWithResponse (request,
			                                                  delegate(SimpleJSON.JSONNode responseJSONNode){
				
				Utility.hideHalfLoadingIndicator();
				
				UserActivityStream.Instance.UseGemOnFeature("GoldCoin", cost.Value);
			},  delegate(WWW www, APIError apiError){
				// On failure the purchase is logged and the indicator is hidden.
				Utility.Trace("Gold Purchase fail!!!!!");
				Utility.hideHalfLoadingIndicator();
				
			});
			
		}, null, 
		                                  true, 
		                                  "(" + Localization.Get("purchaseChances") + " " + 
		                                  		(currentMenuProgression.goldPurchaseLimit - playerData.purchaseGoldCount.Value) + "/" + 
		                                  		currentMenuProgression.goldPurchaseLimit + ")"
		);
	}
	
	/// <summary>
	/// Loads the leader pet icon: the explicit leader if set, otherwise the first pet of the first
	/// battle team.
	/// </summary>
	public void RefreshLeader(bool forceUpdate=false)
	{
		PlayerData playerData = MainGameController.RunningGame.playerInfo;
		string leaderId = string.Empty;
		if(playerData.LeaderPetData != null)
			leaderId = playerData.LeaderPetData.pet_id;

		// Used only when no leader id was found and the first team has at least one pet.
		if(string.IsNullOrEmpty(leaderId) && playerData.battleTeams.Count > 0 && playerData.battleTeams[0].PetList.Count > 0)
			leaderId = playerData.battleTeams[0].PetList[0].pet_id;

		// An id of 12 gives "/pets/Pet12/12_Icon.png".
		leadLoader.LoadTex(string.Format("/pets/Pet{0}/{0}_Icon.png", leaderId));
	}

	/// <summary>
	/// The last progression record received from the server, passed to both VIP popups.
	/// </summary>
	private JSONNode _progressionRecord;
	public void OnVIPButtonClick()
	{
		// GETs the user's progression record, then opens the progression bar and the detail popup.
		APIRequest request = new APIRequest (APIPath.GetUserProgressionRecord, NetworkHandler.HTTP_METHOD_GET, null);
		
		Utility.showLoadingIndicator(false, 0.5f);
		
		APIRequester.Instance.SendAPIRequestWithResponse (request,
			delegate(SimpleJSON.JSONNode responseJSONNode){
			
			Utility.hideHalfLoadingIndicator();
				
			_progressionRecord = responseJSONNode;
			GameObject progressBar = CommonMethod.ShowPopUpPage(Resources.Load ("Prefabs/VIP/ProgressionBar") as GameObject, false);
				progressBar.GetComponent<ProgressionBar> ().SetData (_progressionRecord);
				GameObject progress = CommonMethod.ShowPopUpPage (Resources.Load ("Prefabs/VIP/ProgressionDetailPopup") as GameObject, false);
				progress.GetComponent<ProgressionDetailPopupPage> ().SetData (_progressionRecord);
				// The bar is reparented under the detail popup at local y 417, so the two appear
				// as one page.
				progressBar.transform.parent = progress.transform;
				progressBar.transform.localPosition = new Vector3 (0f, 417f, 0f);
				// Both get their render order raised by 200 so they draw above the pages already
				// open.
				Utility.AddRenderOrder (progressBar.gameObject, 200, true);
				Utility.AddRenderOrder (progress.gameObject, 200, true);
				
	
			
		},  delegate(WWW www, APIError apiError){
			
			// On failure the indicator is hidden and no popup opens.
			Utility.hideHalfLoadingIndicator();
		});
	}
}
