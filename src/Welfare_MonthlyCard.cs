/*
 * Shows the monthly-card page, which replaces the shared welfare content with its own grid of two
 * subscription banners set up as card 1 and card 2. PageIn hides the shared content panel, banner
 * and grid, and PageOut turns them back on. Static HadNew tells the welfare menu whether any
 * active subscription can be collected today, or whether the page has never been opened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Welfare_MonthlyCard : WelfareSub
{
    public GameObject bgTex;
    public GameObject grid;
    
    public SubscribeBanner monthlyCard;
    public SubscribeBanner goldenMonthlyCard;
    
    public override string Title
    {
        get { return Localization.Get("welfare_monthlycard"); }
    }
    
    public override string FileCatalog
    {
        get { return "Welfare_10.png"; }
    }

    /// <summary>
    /// The stored key marks the page as seen, which turns NewEvent off from then on.
    /// </summary>
    public override IEnumerator PageIn()
    {
        if (!PlayerPrefs.HasKey("Welfare10"))
        {
            PlayerPrefs.SetString("Welfare10", "1");
            PlayerPrefs.Save();
        }

        yield return StartCoroutine(base.PageIn());
        
        page.ContentPanel.gameObject.SetActive(false);
        banner.SetActive(false);
        page.contentGrid.gameObject.SetActive(false);
        grid.SetActive(true);
        
        monthlyCard.Setup(1);
        goldenMonthlyCard.Setup(2);

        if (background != null)
        {
            background.LoadTex("/menu/Welfare/Background/BG_Bonus_03.jpg");
        }
        
        yield return null;
    }

    public override IEnumerator PageOut()
    {
        grid.SetActive(false);
        
        page.bgLoader.gameObject.SetActive(true);
        page.ContentPanel.gameObject.SetActive(true);
        page.contentGrid.gameObject.SetActive(true);
        banner.SetActive(false);
        banner.SetActive(true);
        
        if (background != null)
        {
            background.Unload();
        }
        return base.PageOut();
    }

    /// <summary>
    /// Each subscribe setting is matched to the player's record by its id as a string key. Only
    /// records that have not expired, with expireTime at or after server time, count. The whole
    /// check is false when there are no settings at all.
    /// </summary>
    public static bool HadNew()
    {
        bool hadCollectableSubscribe = false;

        foreach (KeyValuePair<int, MallSubscribeSetting> Monthly in ServerSettingManager.Instance.dict_MallSubscribeSetting)
        {
            MallSubscribeSetting monthlySetting = Monthly.Value;
            SubscribeRecord subscribe = null;
            MainGameController.RunningGame.subscribeRecord.TryGetValue(monthlySetting.id.ToString(), out subscribe);
            if (subscribe != null)
            {
                long nowTime = GameTime.Instance.ServerUnixForCountDown;
                if (subscribe.id == monthlySetting.id && subscribe.expireTime >= nowTime)
                {
                    System.DateTime lastCollectedTime = Utility.UnixtimeToDateTime(subscribe.lastCollectedTime, true);
                    System.DateTime now = Utility.UnixtimeToDateTime(nowTime, true);
                    System.DateTime expireTime = Utility.UnixtimeToDateTime(subscribe.expireTime, true);
            
                    // Collectable when the last collection fell in another year or month, or
                    // earlier in the same month: collected on the 3rd and now the 4th gives true,
                    // while the same day gives false.
                    bool isCollectedable = lastCollectedTime.Year != now.Year || lastCollectedTime.Month != now.Month || (lastCollectedTime.Month == now.Month && lastCollectedTime.Day < now.Day);
                    hadCollectableSubscribe |= isCollectedable;
                }
            }
        }
        
        return ServerSettingManager.Instance.dict_MallSubscribeSetting.Count > 0 && (hadCollectableSubscribe || NewEvent());
    }

    public override bool HadNewNotification()
    {
        return Welfare_MonthlyCard.HadNew();
    }

    public static bool NewEvent()
    {
        return !PlayerPrefs.HasKey("Welfare10");
    }
}
