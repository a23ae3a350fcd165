/*
 * Drives one event banner. Once per second of game time it rewrites a countdown label from the
 * banner's start and end times against server time. It forwards press and release to optional
 * callbacks and can slide itself out. On click it opens the page for the banner's system, or shows
 * that system's blocker tip in an alert when the system is blocked.
 */
using UnityEngine;
using System.Collections;

public class EventMarquee : MonoBehaviour {

    public BattleBannerSetting data = null;

    public ImageFromFile loader = null;
    public UITexture image = null;
    public UILabel timer = null;
    public BoxCollider box = null;

    /// <summary>
    /// Last whole second seen, so UpdateTimer runs only when Time.time crosses a second boundary
    /// rather than every frame.
    /// </summary>
    int time = 0;

    private void Update()
    {
        int t = (int)Time.time;
        if (t != time)
        {
            time = t;
            UpdateTimer();
        }
    }

    /// <summary>
    /// Before the start time the label counts down to the start in green; after the end time it
    /// shows the ended text; otherwise it counts down to the end in red. A now equal to either
    /// bound counts as running, and nothing changes while data is null.
    /// </summary>
    public void UpdateTimer()
    {
        if (data != null)
        {
            long now = GameTime.Instance.ServerUnixForCountDown;
            if (now < data.event_start_time)
            {
				// The bracketed hex tag and [-] are NGUI inline colour markup, colouring only the
				// time string.
				timer.text = string.Format("{0}[04FE00]{1}[-]", Localization.Get("battleBeforeStartTime"), Utility.TimeString(data.event_start_time, now, false));
            }
            else if (now > data.event_end_time)
            {
                timer.text = Localization.Get("battleEnd");
            }
            else
            {
				timer.text = string.Format("{0}[FF3C3C]{1}[-]", Localization.Get("battleBeforeEndTime"), Utility.TimeString(data.event_end_time, now, false));
            }
        }

    }

    public System.Action onPress = null;
    public System.Action onRelease = null;

    public void OnPress()
    {
        if (onPress != null)
        {
            onPress();
        }
    }

    public void OnRelease()
    {
        if (onRelease != null)
        {
            onRelease();
        }
    }

    /// <summary>
    /// Raises the image depth and disables the collider, so the banner draws above its neighbours
    /// and cannot be clicked while leaving.
    /// </summary>
    public void MoveOut()
    {
        image.depth = 11;
        box.enabled = false;
        StartCoroutine(cOut());
    }

    /// <summary>
    /// Moves from the local origin to 300 units right over 0.35 s. Alpha is 1.2 minus progress,
    /// clamped: it stays 1 until progress 0.2, is 0.5 at 0.7, and ends at 0.2 rather than zero.
    /// </summary>
    IEnumerator cOut()
    {
        Vector3 s = Vector3.zero;
        Vector3 e = Vector3.right * 300f;

        return Utility.Timer(0.35f, (t) =>
        {
            transform.localPosition = Vector3.Lerp(s, e, t);
            image.alpha = Mathf.Clamp01(1.2f - t);
        }, true);
    }

    /// <summary>
    /// Guild, Summon, Mall and ClockTower return early with their blocker tip when
    /// dict_blockSysGuide lists them. Auth and systems without a case do nothing.
    /// </summary>
    public void OnClick_Marquee()
    {
        MainSceneController SceneController = MainSceneController.Instance;
        var blockTypes = MainGameController.RunningGame.dict_blockSysGuide;
        Debug.Log(GetInstanceID());
        switch (data.system)
        {
            case GameSystem.GUILD: //G
                if (blockTypes.ContainsKey(GameSystemBlocker.BlockedSystemType.Guild))
				{
					PopupAlert.ShowAlertMessage(blockTypes[GameSystemBlocker.BlockedSystemType.Guild].Tips, 2, "eb3b1e", 10002, false);
                    return;
                }
                SceneController.OnClick_PageGuild();
                break;
            case GameSystem.Summon://S
                if (blockTypes.ContainsKey(GameSystemBlocker.BlockedSystemType.Summon))
				{
					PopupAlert.ShowAlertMessage(blockTypes[GameSystemBlocker.BlockedSystemType.Summon].Tips, 2, "eb3b1e", 10002, false);
                    return;
                }
                SceneController.OnClick_PageSummon();
                break;
            case GameSystem.CMS: //M
                SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
                // Opens the link held in server settings in the platform's browser.
                Application.OpenURL(ServerSettingManager.Instance.discordLink);
                break;
            case GameSystem.Auth://A
                break;
            case GameSystem.Mall:
			{
				if (blockTypes.ContainsKey( GameSystemBlocker.BlockedSystemType.Shop))
				{
					PopupAlert.ShowAlertMessage( blockTypes[GameSystemBlocker.BlockedSystemType.Shop].Tips, 2, "eb3b1e", 10002, false);
					return;
				}
				// subSystemId picks the target: 1 opens the shop and then its gem tab; 2 pushes a
				// package list page built from the shop's prefab without opening the shop page;
				// any other value opens the shop alone.
				int id = data.subSystemId;
				switch (id)
				{
					case 1:
						SceneController.OnClick_PageShop();
						SceneController.pageShop.GetComponent<ShopController>().GemShopOnClick();
						break;
					case 2:
						PackageListPage page = GameObject.Instantiate( SceneController.pageShop.GetComponent<ShopController>().packageListPagePrefab ).GetComponent<PackageListPage>();
						MainGameController.RunningGame.pageManager.PushNewNavPageLayer( page );
						break;
					default:
						SceneController.OnClick_PageShop();
						break;
				}
			}
                break;
            case GameSystem.ClockTower:
                if (blockTypes.ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
				{
					PopupAlert.ShowAlertMessage(blockTypes[GameSystemBlocker.BlockedSystemType.ClockTower].Tips, 2, "eb3b1e", 10002, false);
                    return;
                }
                // Without a controller container there is nowhere to push the page, so the click
                // is dropped silently.
                var contaner = SceneController ? SceneController._controllerContainer.transform : null;
                if (contaner == null)
                    break;
                UserActivityStream.Instance.ViewPage("ClockTower_View");
                // The view is logged before the unlock check, so a locked portal still records the
                // visit while showing the criteria alert.
                if (!TutorialManager.CurrentTutorial.IsPortalUnlock())
                {
                    PopupAlert.ShowAlertMessage(Localization.Get("unlockPortalCriteria"), 2.0f, "ff0000", 10002, false);
                    return;
                }
                // A second block check, against current player info, ends silently, unlike the
                // check against dict_blockSysGuide above.
                if (GameSystemBlocker.checkSystemIsBlock(MainGameController.RunningGame.playerInfo).ContainsKey(GameSystemBlocker.BlockedSystemType.ClockTower))
                    break;
                var clockTower = UnityEngine.Object.Instantiate<GameObject>(MainPageController.instance.prefabClockTower).GetComponent<ClockTowerChapter>();
                MainGameController.RunningGame.pageManager.PushNewNavPageLayer(clockTower, contaner, true);
                break;
            case GameSystem.GameEvent:
                {//welfare
                    SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
                    var _welfarePage = Instantiate(Resources.Load("Prefabs/Pages UI/Welfare/WelfarePage") as GameObject).GetComponent<WelfarePage>();

                    if (_welfarePage != null)
                    {                 
                        // Refreshes the top-up, spending and single-consumer event ids before the
                        // page is pushed under this banner's transform.
                        MainGameController.UpdateTopupEventID();
                        MainGameController.UpdateSpendingEventID();
                        MainGameController.UpdateSingleConsumerEventID();                       
                        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(_welfarePage, transform);
                        UserActivityStream.Instance.ViewPage("Welfare_View");
                    }
                }
                break;
        }
    }
}
