using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The spirit (star-soul) exchange page. Pets and gods already at the star limit keep gaining
/// spirits that can no longer raise them; this page lists them (pet tab or god tab), each with its
/// spirits and their price, and recycles a character's spare spirits on the server
/// (pet/recycle_pet_spirit, pet_god/recycle_pet_god_spirit) into spirit points, taking the updated
/// user data from the answer. The pet tab shows a red dot when a pet has spirits to exchange. The
/// shop lists the gifts those points buy (pet/get_store_list, pet_god/get_store_list) and buys one
/// after a confirm that checks the points (pet/purchase_gift, pet_god/purchase_gift).
/// </summary>
public class SpiritRecyclePage : PageControllerBase
{
    private const string ICON_PREFAB = "Prefabs/Common/PetIconPrefab";

    [SerializeField] private UIGrid grid;
    [SerializeField] private GameObject petListPrompt;
    [SerializeField] private UILabel emptyLabel;
    [SerializeField] private ShopCellGroup shopGroup;
    [SerializeField] private UILabel pointLabel;

    private bool showGods;
    private readonly List<PetIconController_v2> icons = new List<PetIconController_v2>();
    private List<CharacterBaseInfo_v2> shown = new List<CharacterBaseInfo_v2>();

    public override void pageSignature()
    {
        signature = PageSignature.SpiritRecyclePage;
    }

    public void ShowPetListPrompt(bool show)
    {
        if (petListPrompt != null)
        {
            petListPrompt.SetActive(show);
        }
    }

    public override void didAppear()
    {
        base.didAppear();
        Refresh();
    }

    public void OnClick_PetTab()
    {
        showGods = false;
        Refresh();
    }

    public void OnClick_GodTab()
    {
        showGods = true;
        Refresh();
    }

    /// <summary>Owned characters at or above the star limit that still hold spirits.</summary>
    public List<CharacterBaseInfo_v2> Recyclable(bool gods)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        ServerSettingManager setting = ServerSettingManager.Instance;
        if (gods)
        {
            return player.GodPetList.Values.Where(g => g.starData.Id >= setting.god_star_limit && g.starSoul > 0).Cast<CharacterBaseInfo_v2>().ToList();
        }
        return player.PetList.Values.Where(p => p.starData.ID >= setting.pet_star_limit && p.starSoul > 0).Cast<CharacterBaseInfo_v2>().ToList();
    }

    public void Refresh()
    {
        shown = Recyclable(showGods);
        GameObject prefab = Resources.Load(ICON_PREFAB) as GameObject;
        while (icons.Count < shown.Count && prefab != null)
        {
            PetIconController_v2 icon = Instantiate(prefab, grid.transform).GetComponent<PetIconController_v2>();
            icon._iconClicked = OnIconClicked;
            icons.Add(icon);
        }
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].gameObject.SetActive(i < shown.Count);
            if (i < shown.Count)
            {
                icons[i].setupIcon(shown[i], PetIconController_v2.Mode.SpiritExchange);
            }
        }
        if (emptyLabel != null)
        {
            emptyLabel.gameObject.SetActive(shown.Count == 0);
        }
        if (!showGods)
        {
            ShowPetListPrompt(shown.Count > 0);
        }
        grid.Reposition();
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (pointLabel != null)
        {
            pointLabel.text = (showGods ? player.GodSpiritPoint : player.SpiritPoint).ToString();
        }
    }

    RewardType PointType
    {
        get { return showGods ? RewardType.GodSpiritPoint : RewardType.SpiritPoint; }
    }

    /// <summary>The gifts the spirit points of the shown tab buy.</summary>
    public void OnClick_Shop()
    {
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest request = new APIRequest(showGods ? APIPath.GetGodSpiritShopData : APIPath.GetSpiritShopData, NetworkHandler.HTTP_METHOD_GET, new Hashtable());
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            shopGroup.Setup(response["store_list"].Childs.Select(n => (object)new ShopItemData(n)).ToList(), OnGiftClicked);
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        });
    }

    void OnGiftClicked(ShopItemCell cell, ShopItemData gift)
    {
        Utility.ShowConfirmPurchaseDialog(Localization.Get("confirm"), Converter.GetAssetName(gift.rewardData.RewardType, gift.assetID), PointType, (int)gift.discountPrice, "", () => BuyGift(gift));
    }

    public void BuyGift(ShopItemData gift)
    {
        Hashtable args = new Hashtable();
        args.Add("gift_id", gift.itemId);
        Post(showGods ? APIPath.GodSpiritShopPurchaseGift : APIPath.SpiritShopPurchaseGift, args);
    }

    private void OnIconClicked(PetIconController_v2 icon)
    {
        int index = icons.IndexOf(icon);
        if (index < 0 || index >= shown.Count)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        Recycle(shown[index]);
    }

    public void Recycle(CharacterBaseInfo_v2 data)
    {
        Hashtable args = new Hashtable();
        string path;
        GodSerializedData god = data as GodSerializedData;
        if (god != null)
        {
            path = APIPath.RecycleGodSpirit;
            args.Add("pet_god_id", god.pet_id);
        }
        else
        {
            path = APIPath.RecyclePetSpirit;
            args.Add("pet_serial_id", ((PetSerializedData_v2)data).SerialId);
        }
        Post(path, args);
    }

    /// <summary>Sends a purchase or recycle; the answer's user (spirit points, pets) is taken in and the page redrawn.</summary>
    void Post(string path, Hashtable args)
    {
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequest request = new APIRequest(path, NetworkHandler.HTTP_METHOD_POST, args);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            MainGameController.RunningGame.playerInfo.UpdateData(response["user"]);
            Refresh();
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        });
    }
}
