using System;
using GameEngine_Pet;
using UniRx;
using UnityEngine;

/// <summary>
/// Main page of one pet (intimacy) event: its time left, the player's intimacy level and gift
/// count, the album of the pet's artworks, and the doors to the intimacy levels, the event shop and
/// the guide.
/// </summary>
public class EventMainPage : PageControllerBase
{
    public UILabel timeLeftLabel;
    public UILabel intimacyLevelLabel;
    public UILabel giftQtyLabel;
    public ImageFromFile bannerLoader;
    public UIGrid albumGrid;
    public GameObject albumBoxPrefab;

    int eventId = -1;
    IDisposable timer;

    public override void pageSignature()
    {
        signature = PageSignature.EventMainPage;
    }

    public override void Awake()
    {
        base.Awake();
        title = Localization.Get("redirect_pet_event");
    }

    /// <summary>
    /// False (and nothing shown) when the event has no setting or is not running now; both bounds
    /// are exclusive, as EventManager.CurrentEventId has them.
    /// </summary>
    public bool SetData(int eventId)
    {
        EventSetting setting;
        if (!EventManager.Instance.EventSettings.TryGetValue(eventId, out setting))
        {
            return false;
        }
        long now = GameTime.Instance.ServerUnixForCountDown;
        if (now <= setting.startTime || now >= setting.endTime)
        {
            return false;
        }
        this.eventId = eventId;
        if (bannerLoader != null)
        {
            bannerLoader.LoadTex(string.Format("/sidestory/event_{0}/Petevent_banner_{0}", eventId));
        }
        RefreshInfo();
        if (timer != null)
        {
            timer.Dispose();
        }
        timer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            long left = setting.endTime - GameTime.Instance.ServerUnixForCountDown;
            timeLeftLabel.text = left > 0 ? Localization.Get("endTime") + ": " + Utility.GetLansaviaTimerFormat((int)left) : Localization.Get("ended");
        });
        return true;
    }

    /// <summary>
    /// The intimacy level, gift count and album, read again after each popup closes.
    /// </summary>
    public void RefreshInfo()
    {
        PlayerEventData data;
        int level = EventManager.Instance.UserEventData.TryGetValue(eventId, out data) ? data.boosterLevel : 0;
        intimacyLevelLabel.text = "Lv." + level;
        giftQtyLabel.text = EventManager.Instance.PlayerGiftQty().ToString();
        ShowAlbum(level);
    }

    /// <summary>
    /// One album tile per intimacy level that unlocks an artwork of the event's pet; the artwork is
    /// claimed once the player's level reaches that level.
    /// </summary>
    void ShowAlbum(int level)
    {
        EventSetting setting;
        CharacterBaseInfo_v2 pet;
        if (!EventManager.Instance.EventSettings.TryGetValue(eventId, out setting) || !ServerSettingManager.Instance.dict_AllPetBaseInfo.TryGetValue(setting.petId, out pet))
        {
            return;
        }
        Utility.DestroyChildren(albumGrid.transform);
        foreach (IntimacyLevelSetting levelSetting in setting.intimacyLevelSetting)
        {
            if (string.IsNullOrEmpty(levelSetting.cgId))
            {
                continue;
            }
            GameObject box = Instantiate(albumBoxPrefab, albumGrid.transform);
            box.name = levelSetting.cgId;
            box.transform.localScale = Vector3.one;
            box.SetActive(true);
            box.GetComponent<EventAlbumBox>().Setup(pet, levelSetting.cgId, level >= levelSetting.level ? (EventAlbumBox.AlbumItemType)levelSetting.cgType : EventAlbumBox.AlbumItemType.UnClaimedCgOrSpine);
        }
        albumGrid.Reposition();
    }

    /// <summary>
    /// Shows the guide and remembers (PlayerPrefs "PetEvent") that this event's guide was seen.
    /// </summary>
    public void OnClickInfoButton()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        PlayerPrefs.SetInt("PetEvent", eventId);
        PlayerPrefs.Save();
        EventGuidePopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Event/EventGuidePopup") as GameObject).GetComponent<EventGuidePopup>();
        popup.eventId = eventId;
    }

    public void OnClickIntimacyButton()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        IntimacyLevelPopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Event/IntimacyLevelPopup") as GameObject).GetComponent<IntimacyLevelPopup>();
        // A popup closed for want of gifts leads on to the shop.
        popup.onCloseDelegate = delegate
        {
            RefreshInfo();
            if (popup.showShopPage)
            {
                OnClickShopButton();
            }
        };
    }

    public void OnClickShopButton()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        EventShopPopup popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Event/EventShopPopup") as GameObject).GetComponent<EventShopPopup>();
        popup.onCloseDelegate = RefreshInfo;
    }

    void OnDestroy()
    {
        if (timer != null)
        {
            timer.Dispose();
        }
    }
}
