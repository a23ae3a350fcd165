/*
 * An album page that lists every skin in a pooled scroll view. Start builds the pool with
 * OnSkinAlbumCellUpdate as the cell callback, sets the panel draw order, and sets the title and
 * background. didAppear loads the scroll data from the skin settings model and refreshes the count
 * label. The title-bar info button opens an image guide of skin banners, and OnInfoBtnClick opens
 * the collection bonus popup.
 */
using UnityEngine;

public class SkinAlbumPage : AlbumPage {

    [SerializeField]
    private UIButton infoBtn;

    private SkinSettingDataModelAbstract skinSettingDataModel = SkinSettingDataModel.Instance;
    private UserSkinsDataModelAbstract userSkinsDataModel = UserSkinsDataModel.Instance;
    private SkinServicesAbstract skinServices = SkinServicesSingleton.Instance;

	// Use this for initialization
	public override void Start () {
        StartCoroutine(scrollModule.initPool(10, this.OnSkinAlbumCellUpdate, 5, 5));
        // The count panel's sorting order of 101 is above the scroll panel's 5, so the count panel
        // draws over the scrolled cells.
        countPanel.sortingOrder = 101;
        scrollView.gameObject.GetComponent<UIPanel>().sortingOrder = 5;

        PageIn();
    }

    public override void TitleBarBeforeIn()
    {
        base.TitleBarBeforeIn();
        // Clearing the listeners before adding one keeps repeated title-bar entries from stacking
        // duplicate handlers.
        NavBar.Instance.navTitleBar.informationBtn.onClick.RemoveAllListeners();
        NavBar.Instance.navTitleBar.informationBtn.SetActive(true);
        NavBar.Instance.navTitleBar.informationBtn.onClick.AddListener(OnClickGameInfoButton);
    }

    public override void didAppear()
    {
        base.didAppear();

        int own = 0;
        int total = 0;

        total = skinServices.GetTotalSkinCount();
        // The numerator is the number of max-level skins, not the number of owned skins.
        own = skinServices.GetMaxLvSkinCount();

        skinSettingDataModel.SetScrollModuleData(this.scrollModule);
        numLabel.text = Localization.Get("skin_collection_amount") + ":" + own + "/" + total;
    }

    private void PageIn()
    {
        //標題語系化
        Title = Localization.Get("skin_collection_ui_title");

        //底圖換大圖 (絕無僅有的背景)
        bg_loader.Unload();
        bg_loader.LoadTex("/menu/Menu_BG_Big.png");
    }

    //scroll module
    void OnSkinAlbumCellUpdate(GameObject go, object data)
    {
        SkinAlbumBox _box = go.GetComponent<SkinAlbumBox>();

        // The check is an exact type match; data of any other type, including a subclass, leaves
        // the cell unchanged.
        if (data.GetType() == typeof(PetSkinDTO))
        {
            PetSkinDTO _petSkinDTO = (PetSkinDTO)data;
            _box.Setup(_petSkinDTO);
        }
    }

    public void OnInfoBtnClick()
    {
        SkinUtilitySingleton.Instance.PushSkinAlbumBonusInfoPopup();
    }

    public void OnClickGameInfoButton()
    {
        GameObject _page = CommonMethod.ShowPopUpPage(Resources.Load("ImageGuidePopup") as GameObject, false);
        if (_page != null)
        {
            ImageGuidePopupAbstract _ctrl = _page.GetComponent<ImageGuidePopupAbstract>();
            if (_ctrl != null)
            {
                _ctrl.SetDirName("skin");
                // The guide popup lists files in the "skin" folder whose names match this wildcard
                // pattern.
                _ctrl.SetFilesSearchPattern("skin_howto_banner2_*.png");
            }
        }
    }
}
