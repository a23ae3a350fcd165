using System.Collections;
using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;

/// <summary>
/// Main page of the running Mora (finger-guessing) event: the wine the player brings (an index
/// into the event's wine list, watched by the wine cells), the match played with it, energy
/// refills with the event item or gems (the energy held shown), and the way to the shop.
/// </summary>
public class EventMoraMainPage : PageControllerBase
{
    public EventMoraSetting eventMoraSetting;

    /// <summary>Index in eventMoraSetting.wineDataList of the chosen wine.</summary>
    public ReactiveProperty<int> displayChooseWine = new ReactiveProperty<int>(0);

    public ImageFromFile chosenWineTexture;
    public UILabel chosenWinePowerLabel;
    public UILabel energyLabel;

    public override void pageSignature()
    {
        signature = PageSignature.EventMoraMainPage;
    }

    public override void Awake()
    {
        base.Awake();
        eventMoraSetting = EventMoraManager.CurrentEventSetting();
        displayChooseWine.Subscribe(ShowChosenWine).AddTo(this);
        EventMoraManager.Instance.Energy.Subscribe(energy => energyLabel.text = energy.ToString()).AddTo(this);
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

    /// <summary>
    /// Plays a match with the chosen wine. The server answers the player's record and the rewards
    /// won, which are shown; its error (as the refills have it, the expired event its own message)
    /// is shown instead.
    /// </summary>
    public void OnClickStartGame()
    {
        if (eventMoraSetting == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        Hashtable param = new Hashtable();
        param.Add("event_id", eventMoraSetting.eventId);
        param.Add("item_id", eventMoraSetting.wineDataList[displayChooseWine.Value].itemId);
        APIRequest request = new APIRequest(APIPath.DualMora, NetworkHandler.HTTP_METHOD_POST, param);
        request.dontShowError = true;
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode response)
        {
            EventMoraManager.Instance.UpdateUserEventData(response["pet_event_user"]);
            Utility.ShowRewardListPopup(response["rewards"].Childs.Select(x => new RewardData(x)).ToArray());
        }, delegate(WWW www, APIError apiError)
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), apiError.code == APIErrorCode._OPENING_TIME_EXPIRED ? Localization.Get("11024_OPENING_TIME_EXPIRED") : apiError.message, "");
        });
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
