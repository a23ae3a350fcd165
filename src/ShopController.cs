using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The shop root page from the bottom bar. It shows one of its tabs: the store (which restocks
/// hourly, see Utility.CheckStoreRefreshed), the gem shop or the packages. Kept for reuse when
/// another root page replaces it. The store tab lists the current store's items from the store
/// settings with what the player has left to buy (the store record), buys them for gold or gems
/// and restocks the store at once for its refresh cost; the gem tab lists the mall's gem items,
/// paid with real money through PayKit; the package tab shows a banner per package on sale.
/// Each tab's list sits in a ShopCellGroup (or, for packages, a UIGrid) under the tab's object.
/// </summary>
public class ShopController : PageControllerBase
{
    public enum Tab
    {
        Store,
        Gem,
        Package,
    }

    public static ShopController instance;

    public GameObject storeTab;
    public GameObject gemTab;
    public GameObject packageTab;

    public Tab currentTab = Tab.Store;
    /// <summary>The package list page that the package banners open.</summary>
    public GameObject packageListPagePrefab;
    /// <summary>The package detail popup last opened from a banner (set at run time, not in the prefab).</summary>
    [System.NonSerialized]
    public PackageDetailPopup packagePopup;
    /// <summary>The banner of one package in the package tab.</summary>
    public GameObject packageBannerPrefab;
    public UILabel refreshCostLabel;
    /// <summary>The store the store tab lists; the first store of the settings when empty.</summary>
    public string currentStoreId = "";

    /// <summary>How many of each store item (by id) were bought since its store's last restock.</summary>
    readonly Dictionary<string, int> storeBought = new Dictionary<string, int>();
    readonly List<PackageBanner> packageBanners = new List<PackageBanner>();

    public override void pageSignature()
    {
        signature = PageSignature.ShopPage;
    }

    public override void Awake()
    {
        instance = this;
        isRootPage = true;
        destroyWhenPop = false;
        startupUIMode = NavBar.NavBarMode._7HiddenTitleOnly;
        title = "shop";
        base.Awake();
        ShowTab(currentTab);
    }

    public override void didAppear()
    {
        base.didAppear();
        if (MainSceneController.Instance != null)
        {
            MainSceneController.Instance.currentPage = MenuPageEnum.Shop;
        }
        if (currentTab == Tab.Store)
        {
            Utility.MarkStoreSeen();
            if (NavBar.Instance != null)
            {
                NavBar.Instance.ShowStoreRefreshed();
            }
        }
    }

    public void ShowTab(Tab tab)
    {
        currentTab = tab;
        if (storeTab != null) storeTab.SetActive(tab == Tab.Store);
        if (gemTab != null) gemTab.SetActive(tab == Tab.Gem);
        if (packageTab != null) packageTab.SetActive(tab == Tab.Package);
        if (tab == Tab.Store && alreadyAppear)
        {
            Utility.MarkStoreSeen();
        }
        switch (tab)
        {
            case Tab.Store:
                LoadStore();
                break;
            case Tab.Gem:
                BuildGems();
                break;
            case Tab.Package:
                MainGameController.GetUserPackageRecord(BuildPackages, BuildPackages);
                break;
        }
    }

    #region Store
    StoreSetting CurrentStore
    {
        get
        {
            StoreSetting store;
            if (!ServerSettingManager.Instance.dict_StoreSetting.TryGetValue(currentStoreId, out store))
            {
                foreach (StoreSetting first in ServerSettingManager.Instance.dict_StoreSetting.Values)
                {
                    return first;
                }
            }
            return store;
        }
    }

    /// <summary>Lists the items of store storeId.</summary>
    public void ShowStore(string storeId)
    {
        currentStoreId = storeId;
        BuildStore();
    }

    /// <summary>Asks for the store record, then lists the current store.</summary>
    void LoadStore()
    {
        APIRequest.APICall(APIPath.GetStoreData, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), response =>
        {
            ReadStoreRecord(response);
            BuildStore();
        });
    }

    /// <summary>
    /// Takes an answer's store record ("records": store_id, item_id and the count bought since the
    /// store's last restock); the items of a store that the answer names but lists nothing of
    /// were restocked.
    /// </summary>
    void ReadStoreRecord(JSONNode response)
    {
        if (response == null || response["records"] == null)
        {
            return;
        }
        if (response["store_id"] != null)
        {
            foreach (StoreItemSetting item in ServerSettingManager.Instance.dict_StoreItemSetting.Values)
            {
                if (item.storeId == response["store_id"].Value) storeBought.Remove(item.id);
            }
        }
        else
        {
            storeBought.Clear();
        }
        foreach (JSONNode record in response["records"].Childs)
        {
            storeBought[record["item_id"].Value] = record["count"].AsInt;
        }
    }

    /// <summary>One cell per item of the current store, in id order, with its discount and what is left to buy.</summary>
    void BuildStore()
    {
        if (this == null || storeTab == null)
        {
            return;
        }
        StoreSetting store = CurrentStore;
        List<object> goods = new List<object>();
        if (store != null)
        {
            currentStoreId = store.id;
            Dictionary<string, StoreItemDiscountSetting> discounts;
            ServerSettingManager.Instance.dict_StoreDiscountSetting.TryGetValue(store.id, out discounts);
            List<StoreItemSetting> items = new List<StoreItemSetting>(ServerSettingManager.Instance.dict_StoreItemSetting.Values);
            items.Sort((a, b) => string.CompareOrdinal(a.id, b.id));
            foreach (StoreItemSetting item in items)
            {
                if (item.storeId != store.id)
                {
                    continue;
                }
                int bought;
                storeBought.TryGetValue(item.id, out bought);
                ShopItemData data = new ShopItemData(item, item.reward, ShopItemData.ItemPayment.None, item.cost, item.limit - bought, item.limit, "", "");
                StoreItemDiscountSetting discount;
                if (discounts != null && discounts.TryGetValue(item.id, out discount) && discount.discount > 0)
                {
                    data.discount = discount.discount;
                    data.discountPrice = Mathf.CeilToInt(item.cost * (100 - discount.discount) / 100f);
                }
                goods.Add(data);
            }
            if (refreshCostLabel != null)
            {
                refreshCostLabel.text = store.refreshCost.ToString();
            }
        }
        storeTab.GetComponentInChildren<ShopCellGroup>(true).Setup(goods, OnStoreItemClicked);
    }

    /// <summary>Chooses how many to buy (up to what is left and affordable), then buys them.</summary>
    void OnStoreItemClicked(ShopItemCell cell, ShopItemData data)
    {
        StoreItemSetting item = (StoreItemSetting)data.oriDataObject;
        if (data.currentAmount <= 0)
        {
            return;
        }
        RewardData product = new RewardData(item.reward.RewardType, item.reward.AssetId, item.reward.Value);
        Utility.ShowMultiPurchaseDialog(item.costType, (int)(data.discount > 0 ? data.discountPrice : data.price), product, data.currentAmount, amount =>
        {
            Hashtable paras = new Hashtable();
            paras.Add("store_id", item.storeId);
            paras.Add("item_id", item.id);
            paras.Add("amount", amount);
            APIRequest.APICall(APIPath.StorePurchaseItem, NetworkHandler.HTTP_METHOD_POST, paras, response =>
            {
                ReadStoreRecord(response);
                BuildStore();
                PopupAlert.ShowAlertMessage(Localization.Get("purchaseSuccess"), 1.5f, "FFFFFFFF", 10002, false);
            });
        });
    }

    /// <summary>Restocks the current store at once, for its refresh cost.</summary>
    public void OnClick_RefreshStore()
    {
        StoreSetting store = CurrentStore;
        if (store == null)
        {
            return;
        }
        Utility.ShowConfirmPurchaseDialog(Localization.Get("popup_purchase_confirm"), Localization.Get("storeRefreshConfirm"), store.refreshCostType, store.refreshCost, "", () =>
        {
            if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(store.refreshCostType, "", store.refreshCost))
            {
                Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("popup_no_" + store.refreshCostType.ToString().ToLower()));
                return;
            }
            Hashtable paras = new Hashtable();
            paras.Add("store_id", store.id);
            APIRequest.APICall(APIPath.StoreRefreshItem, NetworkHandler.HTTP_METHOD_POST, paras, response =>
            {
                ReadStoreRecord(response);
                BuildStore();
            });
        });
    }
    #endregion

    #region Gems and packages
    /// <summary>One cell per gem item of the mall, priced in real money.</summary>
    void BuildGems()
    {
        if (gemTab == null)
        {
            return;
        }
        List<int> ids = new List<int>(ServerSettingManager.Instance.dict_MallItemSetting.Keys);
        ids.Sort();
        List<object> goods = new List<object>();
        foreach (int id in ids)
        {
            MallItemSetting item = ServerSettingManager.Instance.dict_MallItemSetting[id];
            goods.Add(new ShopItemData(item, new RewardData(RewardType.Gem, "", item.gems), ShopItemData.ItemPayment.None, (int)item.price, 1, 0, "", item.name));
        }
        gemTab.GetComponentInChildren<ShopCellGroup>(true).Setup(goods, OnGemItemClicked);
    }

    /// <summary>Pays for a gem item with real money; the gems come with the claim once paid.</summary>
    void OnGemItemClicked(ShopItemCell cell, ShopItemData data)
    {
        MallItemSetting item = (MallItemSetting)data.oriDataObject;
        PayKit.PayForIt(new PayGems
        {
            id = item.id,
            name = item.name,
            price = item.price,
            productId = item.productId,
            isPayCash = true
        }, response => { });
    }

    /// <summary>A banner per package on sale (as the package list shows them), opening its detail on tap.</summary>
    void BuildPackages()
    {
        if (this == null || packageTab == null)
        {
            return;
        }
        foreach (PackageBanner banner in packageBanners)
        {
            if (banner != null) Destroy(banner.gameObject);
        }
        packageBanners.Clear();
        UIGrid grid = packageTab.GetComponentInChildren<UIGrid>(true);
        List<int> ids = new List<int>(ServerSettingManager.Instance.dict_MallPackageSetting.Keys);
        ids.Sort();
        foreach (int id in ids)
        {
            MallPackageSetting package = ServerSettingManager.Instance.dict_MallPackageSetting[id];
            if (!PackageListPage.OnSale(package))
            {
                continue;
            }
            GameObject go = Instantiate(packageBannerPrefab);
            go.name = "Package" + id;
            go.transform.parent = grid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            PackageBanner banner = go.GetComponent<PackageBanner>();
            banner.Setup(package, () => MainGameController.GetUserPackageRecord(BuildPackages, BuildPackages));
            packageBanners.Add(banner);
        }
        grid.Reposition();
    }
    #endregion

    public void MoveToGemShop()
    {
        ShowTab(Tab.Gem);
    }

    public void GemShopOnClick()
    {
        ShowTab(Tab.Gem);
    }

    public void OnClick_StoreTab()
    {
        ShowTab(Tab.Store);
    }

    public void OnClick_GemTab()
    {
        ShowTab(Tab.Gem);
    }

    public void OnClick_PackageTab()
    {
        ShowTab(Tab.Package);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
