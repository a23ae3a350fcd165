using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared helpers: logging, time formats, render-order shifts, the loading overlay and the
/// standard alert dialogs built on UIAlert.
/// </summary>
public static class Utility
{
    public static readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>PlayerPrefs key of the server time (unix seconds) the store was last looked at.</summary>
    public const string StoreLastSeenKey = "StoreLastSeenTime";

    static FullScreenLoading loadingIndicator;

    #region Log
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Trace(string message)
    {
        Debug.Log("[Trace] " + message);
    }
    #endregion

    #region Time
    /// <summary>
    /// Countdown text: "2d 03:04:05" with days, else "03:04:05". Negative times show as zero.
    /// </summary>
    public static string TimeLeftString(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long days = seconds / 86400;
        string clock = string.Format("{0:00}:{1:00}:{2:00}", (seconds % 86400) / 3600, (seconds % 3600) / 60, seconds % 60);
        return days > 0 ? days + "d " + clock : clock;
    }

    /// <summary>Hours, minutes and seconds, hours not wrapped at a day: 90061 gives "25:01:01".</summary>
    public static string GetLansaviaTimerFormat(int timeInSec)
    {
        if (timeInSec < 0)
        {
            timeInSec = 0;
        }
        return string.Format("{0:00}:{1:00}:{2:00}", timeInSec / 3600, (timeInSec % 3600) / 60, timeInSec % 60);
    }

    /// <summary>A unix time as a date: local time with toLocal, else UTC.</summary>
    public static DateTime UnixtimeToDateTime(long unixTime, bool toLocal)
    {
        DateTime utc = date1970.AddSeconds(unixTime);
        return toLocal ? utc.ToLocalTime() : utc;
    }

    public static long ToUnixTime(DateTime time)
    {
        return (long)(time - date1970).TotalSeconds;
    }

    /// <summary>
    /// The store restocks on every full server hour. True when the store was never looked at, or
    /// last looked at before the latest full hour.
    /// </summary>
    public static bool CheckStoreRefreshed()
    {
        string seen = PlayerPrefs.GetString(StoreLastSeenKey, "");
        long seenTime;
        if (string.IsNullOrEmpty(seen) || !long.TryParse(seen, out seenTime))
        {
            return true;
        }
        DateTime now = GameTime.Instance.ServerTime;
        DateTime lastRefresh = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
        return seenTime < ToUnixTime(lastRefresh);
    }

    /// <summary>Remembers that the store was looked at now, which clears CheckStoreRefreshed.</summary>
    public static void MarkStoreSeen()
    {
        PlayerPrefs.SetString(StoreLastSeenKey, ToUnixTime(GameTime.Instance.ServerTime).ToString());
        PlayerPrefs.Save();
    }
    #endregion

    /// <summary>Lower-case hex MD5 of the UTF-8 text, as the chat server's check expects.</summary>
    public static string MD5Hashed(string text)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static void DestroyChildren(Transform parent)
    {
        if (parent == null)
        {
            return;
        }
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    #region Render order
    /// <summary>
    /// Adds add to the sorting order of every UIPanel and Renderer under go (go included), so that
    /// nested panels keep their relative order. includeInactive also shifts inactive children.
    /// </summary>
    public static void AddRenderOrder(GameObject go, int add, bool includeInactive = false)
    {
        if (go == null)
        {
            return;
        }
        foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(includeInactive))
        {
            panel.sortingOrder += add;
        }
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(includeInactive))
        {
            renderer.sortingOrder += add;
        }
    }

    /// <summary>
    /// Moves go's render order to order: its own (or first) panel gets order and everything under
    /// it shifts by the same amount. Without a panel, every Renderer gets order.
    /// </summary>
    public static void ResetRenderOrder(GameObject go, int order, bool includeInactive = false)
    {
        if (go == null)
        {
            return;
        }
        UIPanel top = go.GetComponent<UIPanel>();
        if (top == null)
        {
            top = go.GetComponentInChildren<UIPanel>(includeInactive);
        }
        if (top != null)
        {
            AddRenderOrder(go, order - top.sortingOrder, includeInactive);
            return;
        }
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(includeInactive))
        {
            renderer.sortingOrder = order;
        }
    }
    #endregion

    #region Loading indicator
    /// <summary>
    /// The one loading overlay, created on first use from its prefab under the UI root and kept
    /// across scenes.
    /// </summary>
    static FullScreenLoading LoadingIndicator
    {
        get
        {
            if (loadingIndicator == null)
            {
                GameObject go = GameObject.Find(FullScreenLoading.ObjectName);
                if (go == null)
                {
                    GameObject prefab = Resources.Load("Prefabs/Other/FullScreenLoading") as GameObject;
                    go = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject();
                    go.name = FullScreenLoading.ObjectName;
                    go.SetActive(false);
                    UnityEngine.Object.DontDestroyOnLoad(go);
                }
                loadingIndicator = go.GetComponent<FullScreenLoading>();
                if (loadingIndicator == null)
                {
                    loadingIndicator = go.AddComponent<FullScreenLoading>();
                }
            }
            return loadingIndicator;
        }
    }

    /// <summary>
    /// Shows the loading overlay: with loadingForever the full overlay (pet art and tip), else the
    /// half overlay whose spinner appears after timeToShowLoadingIndicator seconds.
    /// </summary>
    public static void showLoadingIndicator(bool loadingForever = false, float timeToShowLoadingIndicator = 0.5f)
    {
        if (loadingForever)
        {
            LoadingIndicator.showFullLoading();
        }
        else
        {
            LoadingIndicator.showHalfLoading(timeToShowLoadingIndicator);
        }
    }

    public static void hideHalfLoadingIndicator()
    {
        if (loadingIndicator != null)
        {
            loadingIndicator.hiddenHalfLoading();
        }
    }

    public static void hideFullLoadingIndicator(float delay = 0f)
    {
        if (loadingIndicator != null)
        {
            loadingIndicator.hiddenFullLoading(delay);
        }
    }
    #endregion

    #region Dialogs
    /// <summary>
    /// A message with one button (btnText, else the localized "confirm") that closes the alert
    /// and then calls onClose.
    /// </summary>
    public static UIAlert ShowAlertMessageBox(string title, string message, string btnText = "", Action onClose = null, NGUIText.Alignment alignment = NGUIText.Alignment.Center, int autoConfirmTime = 0)
    {
        UIAlert alert = UIAlert.create(title, message);
        if (alert == null)
        {
            Log("Alert: " + title + " " + message);
            return null;
        }
        alert.SetLabelAlignment(alignment);
        alert.AddButton(UIAlert.ConfirmButtonTemplate, string.IsNullOrEmpty(btnText) ? Localization.Get("confirm") : btnText, onClose);
        if (autoConfirmTime > 0)
        {
            alert.AddAutoConfirm(autoConfirmTime);
        }
        alert.Show();
        return alert;
    }

    public static IEnumerator ShowAlertMessageBoxAfterDelay(string title, string message, Action onClose, float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowAlertMessageBox(title, message, "", onClose);
    }

    /// <summary>
    /// Confirm and cancel buttons; with confirmOnly just the confirm button. Either button closes
    /// the alert, then calls its action.
    /// </summary>
    public static UIAlert ShowConfirmDialog(string title, string message, Action onConfirm, Action onCancel, bool destroyOnClose = true, bool confirmOnly = false)
    {
        UIAlert alert = UIAlert.create(title, message);
        if (alert == null)
        {
            return null;
        }
        alert.destroyOnClose = destroyOnClose;
        if (!confirmOnly)
        {
            alert.AddButton(UIAlert.CancelButtonTemplate, Localization.Get("cancel"), onCancel);
        }
        alert.AddButton(UIAlert.ConfirmButtonTemplate, Localization.Get("confirm"), onConfirm);
        alert.Show();
        return alert;
    }

    /// <summary>A cancel button and a VIP button that calls onVIP (which opens the VIP details).</summary>
    public static UIAlert ShowConfirmVIPDialog(string title, string message, Action onVIP, Action onCancel)
    {
        UIAlert alert = UIAlert.create(title, message);
        if (alert == null)
        {
            return null;
        }
        alert.AddButton(UIAlert.CancelButtonTemplate, Localization.Get("cancel"), onCancel);
        alert.AddButton(UIAlert.ConfirmButtonTemplate, Localization.Get("VIP"), onVIP);
        alert.Show();
        return alert;
    }

    /// <summary>
    /// Asks to pay cost of costType (assetId for items) for something. The cost line turns red when
    /// the player cannot pay; confirming then shows the not-enough notice instead of onConfirm.
    /// footer is an extra line under the message, e.g. the chances left.
    /// </summary>
    public static UIAlert ShowConfirmPurchaseDialog(string title, string message, RewardType costType, int cost, string assetId, Action onConfirm, Action onCancel = null, bool destroyOnClose = true, string footer = "")
    {
        string text = message;
        if (!string.IsNullOrEmpty(footer))
        {
            text += "\n" + footer;
        }
        UIAlert alert = UIAlert.create(title, text);
        if (alert == null)
        {
            return null;
        }
        alert.destroyOnClose = destroyOnClose;
        bool enough = HasEnough(costType, assetId, cost);
        alert.SetCost(costType, cost, enough);
        alert.AddButton(UIAlert.CancelButtonTemplate, Localization.Get("cancel"), onCancel);
        alert.AddButton(UIAlert.ConfirmButtonTemplate, Localization.Get("confirm"), delegate
        {
            if (!HasEnough(costType, assetId, cost))
            {
                ShowAlertMessageBox(Localization.Get("notice"), Localization.Get(costType == RewardType.Gem ? "popup_no_gem" : "popup_no_enough"));
                return;
            }
            if (onConfirm != null)
            {
                onConfirm();
            }
        });
        alert.Show();
        return alert;
    }

    /// <summary>
    /// Offers buying a full AP refill for gemCost gems (today's purchases out of the VIP level's
    /// limit in the footer). Confirming posts the purchase; the answer's user data updates the
    /// player. onConfirm runs once the purchase is sent, onCancel when cancelled.
    /// </summary>
    public static UIAlert showAPPurchaseDialog(int gemCost, Action onConfirm, Action onCancel, ProgressionSetting progression)
    {
        PlayerData player = MainGameController.RunningGame.playerInfo;
        string footer = "(" + Localization.Get("purchaseChances") + " " + (progression.APPurchaseLimit - player.dailyAPPurchaseTimes) + "/" + progression.APPurchaseLimit + ")";
        return ShowConfirmPurchaseDialog(Localization.Get("PurchaseAP"), Localization.Format("purchaseAPConfirmMsg", player.APMaxLimit), RewardType.Gem, gemCost, "", delegate
        {
            Hashtable param = new Hashtable();
            param.Add("cost", gemCost);
            APIRequest request = new APIRequest(APIPath.PurchaseAP, NetworkHandler.HTTP_METHOD_POST, param);
            showLoadingIndicator(false, 0.5f);
            APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (SimpleJSON.JSONNode response)
            {
                hideHalfLoadingIndicator();
                UserActivityStream.Instance.UseGemOnFeature("AP", gemCost);
                if (NavBar.Instance != null)
                {
                    NavBar.Instance.navTopBar.Refresh();
                }
            }, delegate (WWW www, APIError error)
            {
                hideHalfLoadingIndicator();
            });
            if (onConfirm != null)
            {
                onConfirm();
            }
        }, onCancel, true, footer);
    }

    static bool HasEnough(RewardType costType, string assetId, int cost)
    {
        if (cost <= 0)
        {
            return true;
        }
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        if (player == null)
        {
            return false;
        }
        switch (costType)
        {
            case RewardType.Gem:
                return player.GemsAmount >= cost;
            case RewardType.Gold:
                return player.Gold.Value >= cost;
            default:
                return true;
        }
    }
    #endregion
}
