/*
 * Setup is the only drawing path: it reads the card setting and the stored record and sets labels,
 * icons and both buttons from them. Each click handler first sets busy through SetBusy, which
 * blocks a second request. A confirmed purchase, and both outcomes of a collect, end by clearing
 * busy and calling Setup again, so the buttons are worked out from current state. A failed
 * purchase only clears busy. Records live in MainGameController.RunningGame.subscribeRecord under
 * the card id as a string: FindRecord reads that store, while StoreRecord and RefreshRecords write
 * to it.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One month-card offer in the welfare page. Setup(id) shows the card's setting (name, price,
/// daily rewards, bonus on purchase) and the player's record of it (days left, whether today's
/// reward is still to collect). "Buy" pays through PayKit, which grants nothing itself: only when
/// the platform and the game server have confirmed the purchase are the records fetched again.
/// "Collect" claims today's reward on the game server and shows what it gave.
/// </summary>
public class SubscribeBanner : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel descLabel;
    public UILabel priceLabel;
    public UILabel remainLabel;
    public UIGrid dailyRewardGrid;
    public GameObject rewardIconPrefab;
    public UIButton buyBtn;
    public UIButton collectBtn;
    public UILabel collectLabel;
    public GameObject claimResultPrefab;

    /// <summary>
    /// Kept even when no setting matches the id, so later Setup calls and FindRecord still use it.
    /// </summary>
    int subscribeId;
    MallSubscribeSetting setting;
    /// <summary>
    /// True from SetBusy(true) until a request callback calls SetBusy(false); both click handlers
    /// return at once while it is set.
    /// </summary>
    bool busy;

    void Awake()
    {
        // Either button may be left unassigned, so its handler is only wired when the button is
        // present.
        if (buyBtn != null)
        {
            EventDelegate.Add(buyBtn.onClick, OnBuyClicked);
        }
        if (collectBtn != null)
        {
            EventDelegate.Add(collectBtn.onClick, OnCollectClicked);
        }
    }

    public void Setup(int id)
    {
        subscribeId = id;
        setting = null;
        ServerSettingManager.Instance.dict_MallSubscribeSetting.TryGetValue(id, out setting);
        // An id with no setting hides the whole banner and leaves every label as it was; both
        // click handlers then refuse because setting is null.
        gameObject.SetActive(setting != null);
        if (setting == null)
        {
            return;
        }

        nameLabel.text = setting.name;
        if (descLabel != null)
        {
            descLabel.text = setting.description;
        }
        priceLabel.text = Converter.GetCurrency() + setting.price;

        // Old icons are destroyed from the last child backward, so the indices still to visit stay
        // valid during the loop.
        for (int i = dailyRewardGrid.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(dailyRewardGrid.transform.GetChild(i).gameObject);
        }
        if (setting.dailyReward != null)
        {
            foreach (RewardData reward in setting.dailyReward)
            {
                GameObject go = Instantiate(rewardIconPrefab);
                // Resetting local position and scale after parenting puts each icon at the grid
                // origin at unit scale, ready for Reposition to lay out the row.
                go.transform.parent = dailyRewardGrid.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.SetActive(true);
                go.GetComponent<RewardIconController>().SetupRewardData(reward);
            }
        }
        dailyRewardGrid.Reposition();

        SubscribeRecord record = FindRecord();
        long now = GameTime.Instance.ServerUnixForCountDown;
        // A record counts as running up to and including the second of expireTime; without a
        // running record the label shows the card's full duration instead.
        bool running = record != null && record.expireTime >= now;
        if (running)
        {
            // Rounds the remaining seconds up to whole days: 90000 s left gives (90000 + 86399) /
            // 86400 = 2, and even 1 s left shows 1 day.
            long days = (record.expireTime - now + 86399) / 86400;
            remainLabel.text = string.Format(Localization.Get("subscribeRemainDays"), days);
        }
        else
        {
            remainLabel.text = string.Format(Localization.Get("subscribeDuration"), setting.durationDay);
        }

        // Collect is shown whenever the card is running, but it is enabled only if the last
        // collection fell on an earlier date and no request is pending.
        bool collectable = running && CanCollectToday(record, now);
        collectBtn.gameObject.SetActive(running);
        collectBtn.isEnabled = collectable && !busy;
        if (collectLabel != null)
        {
            collectLabel.text = Localization.Get(collectable ? "collect" : "collected");
        }
        buyBtn.isEnabled = !busy;
    }

    SubscribeRecord FindRecord()
    {
        SubscribeRecord record;
        MainGameController.RunningGame.subscribeRecord.TryGetValue(subscribeId.ToString(), out record);
        // The id check drops any entry stored under this key whose id field is a different card.
        return record != null && record.id == subscribeId ? record : null;
    }

    /// <summary>Once a day: collectable when last collected on an earlier day.</summary>
    static bool CanCollectToday(SubscribeRecord record, long now)
    {
        // Both times go through the same conversion with the same flag, so the two dates are
        // compared on one clock.
        System.DateTime last = Utility.UnixtimeToDateTime(record.lastCollectedTime, true);
        System.DateTime today = Utility.UnixtimeToDateTime(now, true);
        return last.Date < today.Date;
    }

    public void OnBuyClicked()
    {
        if (setting == null || busy)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        PaySubscribe item = new PaySubscribe
        {
            id = setting.id,
            name = setting.name,
            desc = setting.description,
            price = setting.price,
            productId = setting.productId,
            adjustTrackToken = setting.adjustToken,
            adjustPrice = setting.adjustPrice,
            iconPath = setting.iconPath,
            isPayCash = true,
            currencyType = setting.currencyType
        };
        SetBusy(true);
        // On success the records are fetched again, and the banner is redrawn only after that
        // fetch returns; on failure only busy is cleared and the banner keeps its old state.
        PayKit.PayForIt<PaySubscribe>(item, response =>
        {
            RefreshRecords(() =>
            {
                SetBusy(false);
                Setup(subscribeId);
            });
        }, () =>
        {
            SetBusy(false);
        }, true);
    }

    public void OnCollectClicked()
    {
        if (setting == null || busy)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        Hashtable paras = new Hashtable();
        paras.Add("setting_id", subscribeId);
        SetBusy(true);
        APIRequest.APICall(APIPath.CollectSubscriptionReward, NetworkHandler.HTTP_METHOD_POST, paras, response =>
        {
            // The cached record is first marked collected locally, so the banner updates even when
            // the response carries no record; a record in the response then replaces it.
            SubscribeRecord record = FindRecord();
            if (record != null)
            {
                record.lastCollectedTime = GameTime.Instance.ServerUnixForCountDown;
                record.canGet = false;
            }
            if (response != null && response["record"] != null)
            {
                StoreRecord(new SubscribeRecord(response["record"]));
            }
            SetBusy(false);
            Setup(subscribeId);
            ShowRewards(response);
        }, () =>
        {
            // On failure Setup redraws from the unchanged record, which enables collect again if
            // the card still allows it.
            SetBusy(false);
            Setup(subscribeId);
        });
    }

    void ShowRewards(JSONNode response)
    {
        // Nothing pops up when the response or its rewards list is missing or empty.
        if (response == null || response["rewards"] == null || response["rewards"].Count == 0)
        {
            return;
        }
        // An assigned claimResultPrefab is used in preference to the MailClaimAllPopup prefab
        // loaded from Resources.
        GameObject prefab = claimResultPrefab != null ? claimResultPrefab : Resources.Load("Prefabs/Pages UI/MailBox/MailClaimAllPopup") as GameObject;
        GameObject page = CommonMethod.ShowPopUpPage(prefab, MainSceneController.Instance == null);
        MailClaimAllPopup popup = page.GetComponent<MailClaimAllPopup>();
        popup.InitPage();
        popup.SetAllMailRewards(response, "rewards");
    }

    /// <summary>
    /// Fetches the player's subscription records ("records": one entry per card) into
    /// MainGameController.subscribeRecord, keyed by card id; done runs either way.
    /// </summary>
    public static void RefreshRecords(System.Action done)
    {
        APIRequest.APICall(APIPath.GetSubscriptionRecord, NetworkHandler.HTTP_METHOD_POST, new Hashtable(), response =>
        {
            if (response != null && response["records"] != null)
            {
                // The store is cleared only when the response has a records list, so an answer
                // without one keeps the old records; a card missing from the new list loses its
                // record.
                MainGameController.RunningGame.subscribeRecord.Clear();
                foreach (JSONNode node in response["records"].AsArray)
                {
                    StoreRecord(new SubscribeRecord(node));
                }
            }
            if (done != null)
            {
                done();
            }
        }, () =>
        {
            if (done != null)
            {
                done();
            }
        });
    }

    static void StoreRecord(SubscribeRecord record)
    {
        // Overwrites any entry with the same id, keyed by the id as a string to match FindRecord.
        MainGameController.RunningGame.subscribeRecord[record.id.ToString()] = record;
    }

    void SetBusy(bool value)
    {
        busy = value;
        if (buyBtn != null)
        {
            buyBtn.isEnabled = !value;
        }
        if (collectBtn != null)
        {
            // Setting busy disables collect; clearing busy keeps it disabled because the old state
            // is ANDed in, so only the following Setup can enable it again.
            collectBtn.isEnabled = !value && collectBtn.isEnabled;
        }
    }
}
