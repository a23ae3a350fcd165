/*
 * Shows one selectable wine in the choose-wine popup with its icon, owned count and power gain,
 * and mirrors the page's current choice. Setup subscribes to the page's selected index to show a
 * tick on the chosen wine and the choose button on the others. OnClickChoose selects this wine if
 * it can be used, or closes the popup and opens the shop.
 */
using System;
using UniRx;
using UnityEngine;

public class EventMoraWineCell : MonoBehaviour
{
	public ImageFromFile WineTexture;

	public UILabel WineCount;

	public UILabel WinePowerValue;

	public WineSetting cellItem;

	public GameObject tickGo;

	public GameObject chooseBtn;

	private EventMoraMainPage page;

	private WineSetting item;

	private EventMoraChooseWinePopup winePopup;

	public void Setup(WineSetting m_item, EventMoraMainPage m_page, EventMoraChooseWinePopup m_winePopup)
	{
		winePopup = m_winePopup;
		page = m_page;
		item = m_item;
		// Count text starts red for none owned and turns blue when the wine is unlimited or some
		// are owned.
		WineCount.color = new Color(234f / 255f, 82f / 255f, 87f / 255f);
		WineTexture.LoadTex(string.Concat("/pet_event/Event_", page.eventMoraSetting.eventId, ServerSettingManager.Instance.dict_AllItemBaseInfo[m_item.itemId].ItemIconPath));
		string text = "0";
		if (m_item.wineSort == 1)
		{
			WineCount.color = new Color(0f, 73f / 255f, 134f / 255f);
			text = Localization.Get("EventMora_Wine_Infinity");
		}
		else if (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(m_item.itemId) && MainGameController.RunningGame.playerInfo.itemDict[m_item.itemId].ItemQTY > 0)
		{
			WineCount.color = new Color(0f, 73f / 255f, 134f / 255f);
			// Counts above 9999 are shown as "9999+".
			text = ((MainGameController.RunningGame.playerInfo.itemDict[m_item.itemId].ItemQTY <= 9999) ? MainGameController.RunningGame.playerInfo.itemDict[m_item.itemId].ItemQTY.ToString() : "9999+");
		}
		WineCount.text = Localization.Format("EventMora_ChooseWine_WineCount_Format", text);
		WinePowerValue.text = "+" + m_item.expGain;
		cellItem = m_item;
		page.displayChooseWine.Subscribe(delegate(int valueChange)
		{
			tickGo.SetActive(page.eventMoraSetting.wineDataList[valueChange].itemId == cellItem.itemId);
			chooseBtn.SetActive(page.eventMoraSetting.wineDataList[valueChange].itemId != cellItem.itemId);
		}).AddTo(this);
	}

	public void OnClickChoose()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		// A wine can be chosen when it is owned or when its wineSort is 1, which Setup shows as
		// unlimited.
		if (MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(item.itemId) && MainGameController.RunningGame.playerInfo.itemDict[item.itemId].ItemQTY > 0 || item.wineSort == 1)
		{
			// The choice is stored as the wine's index in wineDataList, the index the subscription
			// above looks up.
			page.displayChooseWine.Value = page.eventMoraSetting.wineDataList.IndexOf(cellItem);
			return;
		}
		// The shop opens from the close callback, after the popup has closed.
		winePopup.onCloseDelegate = delegate
		{
			page.OnClickShopButton();
		};
		winePopup.OnClose();
	}
}
