using UniRx;
using UnityEngine;

/// <summary>
/// Main page of the running Mora (finger-guessing) event: the wine the player brings (an index
/// into the event's wine list, watched by the wine cells), energy refills with the event item or
/// gems, and the way to the shop.
/// </summary>
public class EventMoraMainPage : PageControllerBase
{
    public EventMoraSetting eventMoraSetting;

    /// <summary>Index in eventMoraSetting.wineDataList of the chosen wine.</summary>
    public ReactiveProperty<int> displayChooseWine = new ReactiveProperty<int>(0);

    public ImageFromFile chosenWineTexture;
    public UILabel chosenWinePowerLabel;

    public override void pageSignature()
    {
        signature = PageSignature.EventMoraMainPage;
    }

    public override void Awake()
    {
        base.Awake();
        eventMoraSetting = EventMoraManager.CurrentEventSetting();
        displayChooseWine.Subscribe(ShowChosenWine).AddTo(this);
    }

    void ShowChosenWine(int index)
    {
        if (eventMoraSetting == null || index < 0 || index >= eventMoraSetting.wineDataList.Count)
        {
            return;
        }
        WineSetting wine = eventMoraSetting.wineDataList[index];
        ItemData item;
        if (ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(wine.itemId, out item) && item != null)
        {
            chosenWineTexture.LoadTex(string.Concat("/pet_event/Event_", eventMoraSetting.eventId, item.ItemIconPath));
        }
        chosenWinePowerLabel.text = "+" + wine.expGain;
    }

    public void OnClickChooseWine()
    {
        if (eventMoraSetting == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        EventMoraChooseWinePopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Event/EventMora/EventMoraChooseWinePopup") as GameObject).GetComponent<EventMoraChooseWinePopup>();
        popup.Setup(this);
    }

    /// <summary>Refill energy with the event item; without one in stock the shop opens instead.</summary>
    public void OnClickUseItem()
    {
        if (eventMoraSetting == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (!MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(eventMoraSetting.eventItem.AssetId) || MainGameController.RunningGame.playerInfo.itemDict[eventMoraSetting.eventItem.AssetId].ItemQTY <= 0)
        {
            OnClickShopButton();
            return;
        }
        OpenUseItemPopup(RewardType.Item);
    }

    public void OnClickUseGem()
    {
        if (eventMoraSetting == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        OpenUseItemPopup(RewardType.Gem);
    }

    void OpenUseItemPopup(RewardType type)
    {
        // Set before the popup's Start, which reads it.
        EventMoraUseItemPopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Event/EventMora/EventMoraUseItemPopup") as GameObject).GetComponent<EventMoraUseItemPopup>();
        popup.rewardType = type;
    }

    public void OnClickShopButton()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.OnClick_PageShop();
        }
    }
}
