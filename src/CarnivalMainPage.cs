/*
 * Carnival event landing page: it shows a sorted quest list, a few starred shop items picked at
 * random, the player's event currency and a countdown to the end of the event. Awake loads the
 * artwork and leaves the component disabled. The loading coroutine builds the quest cell pool and
 * then calls Setup, which fills every section and turns on the once-per-second countdown in
 * Update. Quest claims and mini shop purchases both call back into QuestUpdate, MiniShopUpdate and
 * CurrencyUpdate, and all event data is read through CarnivalManager.instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;


public class CarnivalMainPage : PageControllerBase {

	/// <summary>
	/// Parallel lists: entry i of displayShopItem is shown by entry i of displayShopItemCell. They
	/// are filled once and reused on every later refresh.
	/// </summary>
	List<ShopItemData> displayShopItem = new List<ShopItemData>();
	List<ShopItemCell> displayShopItemCell = new List<ShopItemCell>();

	public UIScrollModule questScrollModule;
	public UIGrid miniShopGrid;

	public GameObject miniShopCellPrefab;

	public UILabel remainTimeLabel;
	public UILabel dateLabel;
	public UILabel currencyLabel;
	public UI2DSprite currencyIcon;

	public GameObject prefabShopPage;

	public ImageFromFile	banner;
	public ImageFromFile bottomBg;

	/// <summary>
	/// Seconds gathered since the last countdown refresh. Update resets it to zero after each
	/// refresh.
	/// </summary>
	float time;

	#region override

	public override void pageSignature() {
		signature = PageSignature.CarnivalMainPage;
	}

	public override void Awake(){
		base.Awake();

		title = Localization.Get("Carnival");
		banner.LoadTex(CarnivalManager.instance.setting.bannerUrl);
		bottomBg.LoadTex(CarnivalManager.instance.setting.backgroundUrl);
	    currencyIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.Instance.dict_GameCurrencySetting[CarnivalManager.instance.setting.currencyId].iconPath, true);
		// Keeps Update from running until Setup has filled the labels.
		enabled = false;
	}

	protected override IEnumerator loading() {
		// The pool must exist before Setup, because QuestUpdate passes the sorted quests to
		// questScrollModule.
		yield return StartCoroutine(questScrollModule.initPool(7,UpdateQuestCell,1,2));
		Setup();
	}

	void Update() {
		time += Time.deltaTime;
		if (time > 1.0f) {
			RemainTimeUpdate();
			time = 0;
		}
	}
    #endregion

    #region Initial Setup

    public void Setup() {
		QuestUpdate();
		MiniShopUpdate ();
		CurrencyUpdate ();
		// Enabled before RemainTimeUpdate so that an event that has already ended turns the
		// countdown straight back off.
		enabled = true;
		RemainTimeUpdate();
		UpdateDateLabel();
		Utility.ResetRenderOrder (transform.Find ("Panel").gameObject);
	}

    public override void TitleBarAfterIn()
    {
        base.TitleBarAfterIn();

        // Clears earlier listeners so that reopening the page never adds a second rules popup to
        // the button.
        NavBar.Instance.navTitleBar.instructionBtn.onClick.RemoveAllListeners();
        NavBar.Instance.navTitleBar.instructionBtn.onClick.AddListener(() => {
            RulePopUp();
        });

        NavBar.Instance.navTitleBar.instructionBtn.SetActive(true);
    }

    public override void didAppear() {
		base.didAppear();

		// Quest progress can change while the page is away, so the list is fetched again and
		// sorted when the reply arrives.
		ManagerQuest.Instance.UpdateEventQuestData (() => {
			Utility.hideHalfLoadingIndicator();
			QuestUpdate();
		});

	}

	public override void WillBeBack(){
		base.WillBeBack();

		// If the event has closed while another page was on top, the player goes back to the main
		// page and no refresh runs.
		if (!CarnivalManager.instance.IsOpen()){
			MainSceneController.Instance.OnClick_PageMain();
			return;
		}

		MiniShopUpdate();
		CurrencyUpdate();
	}

	#endregion

	#region Top Section

	void CurrencyUpdate() {
		currencyLabel.text = CarnivalManager.instance.currency.ToString();
	}

	void RemainTimeUpdate() {
        // When the event is no longer open, zero seconds is used, which leads to the time-up
        // branch below.
        long seconds = CarnivalManager.instance.IsOpen() ? (long)CarnivalManager.instance.setting.timeSlot.GetRemainTime().TotalSeconds : 0;

        if (seconds > 0) {
            remainTimeLabel.text = Localization.Get("SecretShopRemindTime") + Utility.TimeLeftString(seconds);
        }
        else {
            remainTimeLabel.text = Localization.Get("Timeup");
            // Turning the component off stops Update, so the label stays at the time-up text.
            enabled = false;
        }
	}

	public void UpdateDateLabel() {
		dateLabel.text = Utility.TimeSlotString(CarnivalManager.instance.setting.timeSlot.from) + "-" + Utility.TimeSlotString(CarnivalManager.instance.setting.timeSlot.to);
	}

	#endregion

	#region mini shop

	void MiniShopUpdate() {
		// CarnivalManager holds only one purchase callback. Setting it here takes it back from the
		// shop page, which sets its own callback.
		CarnivalManager.instance.successPurchaseCallBack = () => {
			MiniShopUpdate();
			CurrencyUpdate();
		};
		// Cells are built only on the first call. Later calls refresh the existing cells in place,
		// so the random pick stays the same for the life of the page.
		if(displayShopItemCell.Count == 0){
			List<CarnivalShopItem> original = new List<CarnivalShopItem>();

			foreach (var item in CarnivalManager.instance.GetShopDict()) {
				if (item.Value.starred == 1)
				{
					original.Add(item.Value);
				}
			}

			int count = original.Count;
			// Draws without repeats: each pick is removed from original. For example, with 6
			// starred items and displayShopItemAmount 4, the loop stops after the fourth cell is
			// added. With 3 starred items, all 3 are shown in random order.
			for (int i = 0; i < count; ++i) {
				int random_number = UnityEngine.Random.Range(0, original.Count);
				CarnivalShopItem selected_reward = original[random_number];
				displayShopItem.Add(new ShopItemData(selected_reward));

				ShopItemCell cell = Instantiate(miniShopCellPrefab, miniShopGrid.transform).GetComponent<ShopItemCell>();
				cell.SetData(displayShopItem[i]);
				displayShopItemCell.Add(cell);

				cell.onClickCallBack = CarnivalManager.instance.OnProductClicked;

				if (displayShopItem.Count == CarnivalManager.instance.displayShopItemAmount) {
					break;
				}
				// Runs after the break check, so the final pick is never removed. That list is not
				// used again.
				original.RemoveAt(random_number);
			}

		} else {
			for(int i = 0; i < displayShopItemCell.Count; i++){
				// Reads the remaining amount again from the item's purchase record so that
				// sold-out counts show after a purchase.
				displayShopItem[i].currentAmount = (displayShopItem[i].oriDataObject as CarnivalShopItem).currentAmmount;
				displayShopItemCell[i].SetData(displayShopItem[i]);
			}
		}
        miniShopGrid.Reposition();
	}

	void UpdateMiniShopCell(GameObject go, object data) {
		var cell = go.GetComponent<ShopItemCell>();
		cell.SetData(data as ShopItemData);
		cell.onClickCallBack = CarnivalManager.instance.OnProductClicked;
	}

	#endregion

	#region Quest

	public void SwitchShopPage()
	{
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		CarnivalShopPage shopPage = Instantiate(prefabShopPage).GetComponent<CarnivalShopPage>();
		// SetupShop also sets the shop page as the purchase callback target until this page's
		// MiniShopUpdate runs again.
		shopPage.SetupShop(CarnivalManager.instance.shopRecordNode);
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(shopPage);
	}

	int SortQuestData(object a, object b) {
		EventQuestSetting quest1 = (EventQuestSetting)a;
		EventQuestSetting quest2 = (EventQuestSetting)b;

		// Collected quests are treated as -1. Sorting is then by status value from highest to
		// lowest, so collected quests fall below every status with a value above -1. Ties are
		// sorted by ascending id.
		QuestStatus status1 = quest1.Status == QuestStatus.Collected ? (QuestStatus)(-1) : quest1.Status;
		QuestStatus status2 = quest2.Status == QuestStatus.Collected ? (QuestStatus)(-1) : quest2.Status;

		if (status1 == status2)
			return quest1.id.CompareTo(quest2.id);
		return status2.CompareTo(status1);
	}

	void QuestUpdate(){
		List<object> result = new List<object>();
		foreach (var quest in QuestEventHelper.GetQuestList(CarnivalManager.instance.setting)) {
			result.Add(quest);
		}
		result.Sort (SortQuestData);
		questScrollModule.SetDataList (result);
	}

	void UpdateQuestCell(GameObject go, object data) {
		// After a claim, the quest list, the currency and the mini shop are refreshed, because the
		// reward may change all three.
		go.GetComponent<CarnivalQuestCell> ().Setup (data as EventQuestSetting, () => {
			QuestUpdate();
			CurrencyUpdate();
			MiniShopUpdate();
		});
	}

	#endregion

	public void RulePopUp() {
		Utility.ShowScrollAlertMessageBox(Localization.Get("Carnival"),
			Localization.Get("carnivalInstruction")
			, "",null, NGUIText.Alignment.Left, false);
	}

}
