/*
 * Shows the player's tower team, lets the player edit it, and starts the tower run. didAppear
 * fills the pet icons from PVPTowerManager's playerPetPool. OnEnterGame checks the pool size
 * against a server-set minimum. If the pool is large enough, it waits for InitTowerAPICall and
 * then pushes a new PVPTowerPage. The title-bar overrides change the shared NavBar singleton. The
 * shop page is pushed only after its own setup coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OrderListInternal;
using UnityEngine;

public class PVPTowerMemberSelectionPage : PageControllerBase
{
    /// <summary>
    /// Filled in order from the pet pool in didAppear; slots beyond the pool count get null.
    /// </summary>
    public PVPTowerSelectPetIcon[] icons;
    public PVPTowerPage pvpTower;
    public PVPTowerShopPage pvpTowerShopPrefab;
    public ImageFromFile BG;

    public void OnBattleBtnSelected()
    {
    }

    public void OpenTeamEdit()
    {
        Utility.showLoadingIndicator(false);
        PVPTowerManager.instance.SwtichToSelectPetPoolPage();
        Utility.hideHalfLoadingIndicator();
    }

    public void OnEnterGame()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        // With a minimum of 5 and a pool of 3, the alert shows "5" as its format argument and no
        // API call is made.
        if (PVPTowerManager.instance.playerPetPool.Count < ServerSettingManager.Instance.pvpTowerPetPoolMinCount)
        {
            PopupAlert.ShowAlertMessage(Localization.Format("popup_pvp_tower_pet_pool_not_enough", ServerSettingManager.Instance.pvpTowerPetPoolMinCount.ToString()));
        }
        else
        {
            // The tower page is built only inside this callback, so battleList is read after
            // InitTowerAPICall reports back.
            PVPTowerManager.instance.InitTowerAPICall(delegate
            {
                PVPTowerPage inst = Object.Instantiate(pvpTower);
                inst.testShow(PVPTowerManager.instance.battleList.Count);
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(inst);
                // Back from the tower page goes to the main page instead of returning here.
                inst.backButtonHandler = delegate
                {
                    MainSceneController.Instance.OnClick_PageMain();
                };
            });
        }
    }

    public override void didAppear()
    {
        // An empty pool leaves the icons as they were, with no reset to null.
        if (!(PVPTowerManager.instance.playerPetPool.Count <= 0))
        {
            // Copying to an array lets index i pair a pet with icon i: 2 pets and 4 icons give
            // icons 0–1 pets and icons 2–3 null.
            GameEngine_Pet.PetSerializedData_v2[] array = PVPTowerManager.instance.playerPetPool.Values.ToArray();
            for (int i = 0; i < icons.Length; i++)
            {
                if (i < array.Length)
                {
                    icons[i].Setup(array[i], OpenTeamEdit);
                }
                else
                {
                    icons[i].Setup(null, OpenTeamEdit);
                }
            }
        }
        NavBar.Instance.navBackButton.Visible(true);
    }

    public override IEnumerator willAppear()
    {
        if (BG != null)
        {
            // The old texture is unloaded first, so a difficulty with no case leaves BG empty.
            BG.Unload();
            switch (PVPTowerManager.instance.difficulty)
            {
                case PVPTowerDifficulty.Normal:
                    BG.LoadTex("/menu/Menu_BG_Big.png");
                    break;
                case PVPTowerDifficulty.Hard:
                    BG.LoadTex("/menu/Menu_BG_Big.png");
                    break;
            }
        }
        return base.willAppear();
    }

    public override void pageSignature()
    {
        signature = PageSignature.PVPTowerMemberEdit;
    }

    public override void TitleBarBeforeIn()
    {
        Title = Localization.Get("PVPTower_memberSelection");
        base.TitleBarBeforeIn();
        NavTitleBar navTitleBar = NavBar.Instance.navTitleBar;
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._0HiddenAllFunButton, null, Localization.Get("ruleDescription"));
        // Clearing listeners before adding one stops a new ShowGamePlay handler from being added
        // each time the title bar appears.
        navTitleBar.instructionBtn.onClick.RemoveAllListeners();
        navTitleBar.instructionBtn.onClick.AddListener(PVPTowerManager.instance.ShowGamePlay);
        navTitleBar.instructionBtn.SetActive(true);
        navTitleBar.rightBtn.button.gameObject.SetActive(value: false);
        navTitleBar.sortBtn.button.gameObject.SetActive(value: false);
    }

    public override void didDisappear()
    {
        base.didDisappear();
    }

    private void OnDestory()
    {
        Resources.UnloadUnusedAssets();
    }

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
        NavBar.Instance.ShowChatButton(true);
        // The sort button is hidden again when this page comes back into view, matching
        // TitleBarBeforeIn.
        NavBar.Instance.navTitleBar.sortBtn.button.gameObject.SetActive(value: false);
    }
    public void SwitchToShopPage() {
        StartCoroutine(WaitShopPageSetup());
    }

    private IEnumerator WaitShopPageSetup()
    {
        PVPTowerShopPage pageObj = Instantiate(pvpTowerShopPrefab);
        // Waiting here means the shop is pushed only after SetupPage has finished.
        yield return StartCoroutine(pageObj.SetupPage());
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(pageObj);
        yield return null;
    }
}
