/*
 * Runs the tower map page: it lays out room backgrounds and icons for the current difficulty,
 * scrolls to the player's current floor, and sets up the shared NavBar's title and restart button.
 * testShow builds the map. The lifecycle overrides adjust the NavBar on each entry and exit, and
 * they resume a pending restore, which may open the shop. ResetTowerBattle checks the reset
 * allowance and price before it passes a confirmed restart to PVPTowerManager. The shop is opened
 * through WaitShopPageSetup, so it appears only after its data request has finished.
 */
using UnityEngine;
using System.Collections;
using GameEngine_Pet;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class PVPTowerPage : PageControllerBase
{	
	public UIGrid sactionGrid;
	public GameObject iconGroup;
	public UITexture background;
	
	public UIScrollView scrollView;
	public UIScrollBar scrollBar;

	public UITexture[] towerBG;
	public UITexture[] towerHardBG;

	public PVPTowerRoomIcon iconPrefab;

	public UISprite roadDock;
	
	public PVPTowerShopPage pvpTowerShopPrefab;
    public ImageFromFile BG;

	/// <summary>
	/// Number of rooms one background image covers; testShow divides the enemy count by it to
	/// decide how many backgrounds to spawn.
	/// </summary>
	private int iconPerMap = 5;
	private int heightPerIcon = 120;
	public int[] iconPositionXs = new int[4]{-220, 0, 220, 0};

	public PVPTowerRoomIcon[] icons;
	
	public void testShow(int enemySize)
	{
		NavBar.Instance.navTitleBar.rightBtn.btnLabel.text = Localization.Get("PVPTower_Restart");
		NavBar.Instance.navTitleBar.rightBtn.onClick.RemoveAllListeners();
		NavBar.Instance.navTitleBar.rightBtn.onClick.AddListener(ResetTowerBattle);

		Title = Localization.Get("PVPTower_Title_" + ((int)PVPTowerManager.instance.difficulty));
		UITexture[] usingBG = towerBG;
		if(PVPTowerManager.instance.difficulty == PVPTowerDifficulty.Hard)
		{
			usingBG = towerHardBG;
		}

		//spawn how many background and how many icons

		//spwan icons, spwan bg
		int spwanBGs = Mathf.Max(2, Mathf.CeilToInt((float)enemySize / iconPerMap));

		for (int i = 0; i < spwanBGs; i++)
		{
			// Backgrounds cycle through the chosen array, so with two textures the third
			// background reuses the first.
			GameObject spwanedObj = (Instantiate(usingBG[i % usingBG.Length],sactionGrid.transform) as UITexture).gameObject;
			var image = spwanedObj.GetComponent<ImageFromFile>();
			image.Unload();
			image.LoadTex();
		}

		// Icons come from the serialized array, not from enemySize. Each one gets its position as
		// index before SetupIcon, which reads battleList[index], so the array must not be longer
		// than battleList.
		for (int iconID = 0; iconID < icons.Length; iconID++)
		{
			PVPTowerRoomIcon icon = icons[iconID];
			icon.index = iconID;

			icon.SetupIcon();
		}


		//set slider in position

		float sliderValue = Mathf.Lerp(1f, 0f, (float) PVPTowerManager.instance.currentLevel / (PVPTowerManager.instance.battleList.Count - 1));
		StartCoroutine(setScrollbar(sliderValue));
	}
	public IEnumerator setScrollbar(float value)
	{
		// Waits until the end of the frame so the backgrounds and icons spawned by testShow exist
		// before the value is set.
		yield return new WaitForEndOfFrame();

		// The callback ignores its progress argument and assigns the same value each time
		// Utility.Timer invokes it over 0.5 seconds.
		yield return Utility.Timer(0.5f, (t) =>
		{
			scrollBar.value = value;
		}, true);
	}
  	public void SetEenermies()
  	{

  	}


	public override void didAppear()
	{
		NavBar.Instance.navBackButton.Visible(true, true);

		// A pending restore aimed at this page ends here. One aimed at the shop opens the shop
		// instead, and the shop's own didAppear ends it.
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PVP_Tower)
		{
			MainGameController.RunningGame.RestorePageActionEnd();
		}
		else if(MainGameController.RunningGame.RestorePageAction.PageId ==RestorePageId.PVP_Tower_Shop)
		{
			SwitchToShopPage();
		}
	}

	public override IEnumerator willAppear()
	{

        if (BG != null)
        {
            BG.Unload();
            switch (PVPTowerManager.instance.difficulty)
            {
                case PVPTowerDifficulty.Normal:
                    BG.LoadTex("/menu/BG_Tower_01.png");
                    break;
                case PVPTowerDifficulty.Hard:
                    BG.LoadTex("/menu/BG_Tower_02.jpg");
                    break;
            }
        }



		return base.willAppear();
	}

	public override void pageSignature()
	{
		signature = PageSignature.PVPTower;
	}

	public override void TitleBarBeforeIn()
	{
		base.TitleBarBeforeIn();

		var _ntb = NavBar.Instance.navTitleBar;
		NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._0HiddenAllFunButton,null,  Localization.Get("ruleDescription"),true);
		// Listeners are cleared before new ones are added, so repeated entries do not stack
		// handlers on the shared NavBar buttons.
		_ntb.instructionBtn.onClick.RemoveAllListeners();
		_ntb.instructionBtn.onClick.AddListener (PVPTowerManager.instance.ShowGamePlay);
		_ntb.instructionBtn.SetActive(true);

		_ntb.sortBtn.button.gameObject.SetActive(false);
		NavBar.Instance.navTitleBar.rightBtn.btnLabel.text = Localization.Get("PVPTower_Restart");
		NavBar.Instance.navTitleBar.rightBtn.onClick.RemoveAllListeners();
		NavBar.Instance.navTitleBar.rightBtn.onClick.AddListener(ResetTowerBattle);
	}

	public override void TitleBarAfterIn ()
	{
		base.TitleBarAfterIn ();
		NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(true);
	}

	public override void TitleBarAfterOut ()
	{
		base.TitleBarAfterOut ();
		// The restart button belongs to the shared NavBar, so it is hidden on leaving to keep it
		// off other pages.
		NavBar.Instance.navTitleBar.rightBtn.button.gameObject.SetActive(false);
	}

	public override void didDisappear()
	{
		base.didDisappear();
	}

	private void OnDestory()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Unity calls OnDestroy; it forwards to OnDestory, which asks Unity to unload assets that are
	/// no longer referenced.
	/// </summary>
	private void OnDestroy()
	{
		OnDestory();
	}

	public override void Start()
	{
		base.Start();
		startupTitleUIMode = NavBar.TtileBarUIMode._0HiddenAllFunButton;
	}

	public override void WillBeBack()
	{
		base.WillBeBack();

		NavBar.Instance.ShowChatButton(true, true);
		NavBar.Instance.navTitleBar.sortBtn.button.gameObject.SetActive(false);
	}

	public void ResetTowerBattle()
	{
		ProgressionSetting _config = MainGameController.RunningGame.playerInfo.GetCurrentProgressionSetting();
		// Once resetCount reaches the limit from the player's progression setting, only a VIP
		// dialog is offered and no reset takes place.
		if(_config.pvpTowerResetLimit <= PVPTowerManager.instance.resetCount)
		{
			Utility.ShowConfirmVIPDialog(
				Localization.Get("notice"),
				Localization.Get("outOfPurchaseChances"),
				() => {
					NavBar.Instance.navTopBar.OnVIPButtonClick();
				}
			);
			return;
		}
		else
		{
			// The price index is clamped to the last entry: with three prices and resetCount 5,
			// index 2 is used.
			int currentIdx = Mathf.Min(PVPTowerManager.instance.resetCount, ServerSettingManager.Instance.pvpTowerResetCost.Length - 1);
			int cost = ServerSettingManager.Instance.pvpTowerResetCost[currentIdx];

			string msg2 = Converter.ColorString(Localization.Get("PVPTower_Reset_msg1"),EColor.LIGHT_RED);
			// A different warning is shown once the player has cleared at least one floor.
			if(PVPTowerManager.instance.currentLevel > 0)
			{
				msg2 = Converter.ColorString(Localization.Get("PVPTower_Reset_msg2"),EColor.LIGHT_RED);
			}

			// The confirmed purchase passes the same cost to PVPTowerManager. The trailing label
			// shows the resets left out of the limit, so limit 3 with resetCount 1 reads 2/3.
			Utility.ShowConfirmPurchaseDialog(
				Localization.Get("PVPTower_Free_Restart"),
				msg2,
				RewardType.Gem,
				cost,
				"",
				() => {
					PVPTowerManager.instance.ResetTowerBattle(cost);
				},null, true,
				"("+ Localization.Get("purchaseChances") +" " + (_config.pvpTowerResetLimit - PVPTowerManager.instance.resetCount) +
				"/" + _config.pvpTowerResetLimit + ")"
			);
		}
	}

	//-================= Store Related =================
	public void SwitchToShopPage()
	{
		StartCoroutine(WaitShopPageSetup());
	}

	private IEnumerator WaitShopPageSetup()
	{
		PVPTowerShopPage shopPageObj = Instantiate(pvpTowerShopPrefab);
		// The shop page is pushed only after SetupPage finishes, and SetupPage includes waiting
		// for its data request.
		yield return StartCoroutine(shopPageObj.SetupPage());
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer (shopPageObj);
		yield return null;
	}
}
