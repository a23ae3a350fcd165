using System;
using System.Collections;
using System.Collections.Generic;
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

    /// <summary>Logs message; with args it is a format string ("{0}").</summary>
    public static void Trace(string message, params object[] args)
    {
        Debug.Log("[Trace] " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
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

    public static string GetLansaviaTimerFormat(long timeInSec)
    {
        return GetLansaviaTimerFormat((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, timeInSec)));
    }

    public static string GetLansaviaTimerFormat(TimeSpan time)
    {
        return GetLansaviaTimerFormat((long)time.TotalSeconds);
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

    /// <summary>Puts go's panels just above the panel it sits in (order of that panel + 1).</summary>
    public static void ResetRenderOrder(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        UIPanel outer = go.transform.parent != null ? go.transform.parent.GetComponentInParent<UIPanel>() : null;
        ResetRenderOrder(go, outer != null ? outer.sortingOrder + 1 : 0);
    }

    /// <summary>
    /// Moves go's render order to order: its own (or first) panel gets order and everything under
    /// it shifts by the same amount. Without a panel, every Renderer gets order.
    /// </summary>
    public static void ResetRenderOrder(this GameObject go, int order, bool recursive = false)
    {
        if (go == null)
        {
            return;
        }
        UIPanel top = go.GetComponent<UIPanel>();
        if (top == null)
        {
            top = go.GetComponentInChildren<UIPanel>(recursive);
        }
        if (top != null)
        {
            AddRenderOrder(go, order - top.sortingOrder, recursive);
            return;
        }
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(recursive))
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

    /// <summary>The half overlay with its spinner at once (show), or hidden again.</summary>
    public static void showHalfLoadingIndicatorNow(bool show)
    {
        if (show)
        {
            LoadingIndicator.showHalfLoading(0f);
        }
        else
        {
            hideHalfLoadingIndicator();
        }
    }

    /// <summary>Blocks every tap on the pages for seconds (e.g. while a tutorial effect plays).</summary>
    public static void ShowTouchBlockAndDismissAfterDelay(float seconds)
    {
        PagesManager pages = MainGameController.RunningGame != null ? MainGameController.RunningGame.pageManager : null;
        if (pages == null)
        {
            return;
        }
        pages.setupTouchBlocker(true);
        pages.StartCoroutine(Delay(seconds, () => pages.setupTouchBlocker(false)));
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
        lastAlert = alert;
        return alert;
    }

    public static IEnumerator ShowAlertMessageBoxAfterDelay(string title, string message, Action onClose, float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowAlertMessageBox(title, message, "", onClose);
    }

    /// <summary>
    /// Confirm and cancel buttons; with confirmOnly just the confirm button, with enableCloseBtn
    /// also a close button that acts as cancel. Each button closes the alert, then calls its action.
    /// </summary>
    public static UIAlert ShowConfirmDialog(string title, string message, Action confirmAction, Action cancelAction = null, bool destroyOnClose = true, bool confirmOnly = false, bool enableCloseBtn = false)
    {
        Action onConfirm = confirmAction;
        Action onCancel = cancelAction;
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
        if (enableCloseBtn)
        {
            alert.AddButton(UIAlert.CloseButtonTemplate, Localization.Get("close"), onCancel);
        }
        alert.Show();
        lastAlert = alert;
        return alert;
    }

    /// <summary>A cancel button and a VIP button that calls onVIP (which opens the VIP details).</summary>
    public static UIAlert ShowConfirmVIPDialog(string title, string message, Action onVIP, Action onCancel = null, bool destroyOnClose = true)
    {
        UIAlert alert = UIAlert.create(title, message);
        if (alert == null)
        {
            return null;
        }
        alert.destroyOnClose = destroyOnClose;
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
            case RewardType.SpiritPoint:
            case RewardType.GodSpiritPoint:
                return player.HasEnoughAsset(costType, assetId, cost);
            default:
                return true;
        }
    }
    #endregion

    #region Shared state
    /// <summary>Set while a tap's request runs, so a second tap on the same kind of button is ignored.</summary>
    public static bool IS_CLICKED;

    public static readonly string newLine = "\n";

    static UIAlert last;

    /// <summary>The alert opened last, while it is still open; null otherwise.</summary>
    public static UIAlert lastAlert
    {
        get { return last != null && last.gameObject.activeSelf ? last : null; }
        set { last = value; }
    }

    /// <summary>True while the loading overlay is up.</summary>
    public static bool IsLoading
    {
        get { return loadingIndicator != null && loadingIndicator.gameObject.activeSelf; }
    }

    public static void CloseLastAlert()
    {
        if (last != null)
        {
            last.Close(true);
            last = null;
        }
    }

    /// <summary>How a character's art is shown: spine model, popup portrait, H-scene, face.</summary>
    public enum EImageMode
    {
        Spine,
        Popup,
        HCG,
        Face,
    }

    /// <summary>
    /// Placement of a character's art: offset (x, y) and scale (z, w). No per-character table
    /// ships with the game's files, so every character gets the neutral placement.
    /// </summary>
    public static Vector4 GetCharacterPos(string characterId, EImageMode mode)
    {
        return new Vector4(0f, 0f, 1f, 1f);
    }

    /// <summary>Sound-file prefix of a companion's voice: "companion{id}".</summary>
    public static string GetCompanionSoundType(string companionId)
    {
        return "companion" + companionId;
    }

    /// <summary>Tablets have a screen aspect (long side over short side) below 1.5.</summary>
    public static bool isIpadOrTablet()
    {
        float w = Mathf.Max(Screen.width, Screen.height);
        float h = Mathf.Min(Screen.width, Screen.height);
        return h > 0 && w / h < 1.5f;
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Calls step with the time fraction 0..1 every frame for duration seconds, ending with 1;
    /// unscaled counts real time (not slowed by Time.timeScale).
    /// </summary>
    public static IEnumerator Timer(float duration, Action<float> step, bool unscaled = false)
    {
        float start = unscaled ? Time.unscaledTime : Time.time;
        float elapsed = 0f;
        while (duration > 0 && elapsed < duration)
        {
            step(Mathf.Clamp01(elapsed / duration));
            yield return null;
            elapsed = (unscaled ? Time.unscaledTime : Time.time) - start;
        }
        step(1f);
    }

    public static IEnumerator Delay(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        if (action != null)
        {
            action();
        }
    }
    #endregion

    #region More time formats
    /// <summary>Countdown from now to end (unix seconds); withDays shows days as "2d".</summary>
    public static string TimeString(long end, long now, bool withDays = true)
    {
        long left = Math.Max(0, end - now);
        return withDays ? TimeLeftString(left) : GetLansaviaTimerFormat((int)Math.Min(left, int.MaxValue));
    }

    /// <summary>A time slot's bound as month/day hour:minute.</summary>
    public static string TimeSlotString(DateTime time)
    {
        return time.ToString("MM/dd HH:mm");
    }

    /// <summary>Hours and minutes left: "05:07".</summary>
    public static string HourLeftString(long seconds)
    {
        seconds = Math.Max(0, seconds);
        return string.Format("{0:00}:{1:00}", seconds / 3600, (seconds % 3600) / 60);
    }

    /// <summary>Server time left until end (end in server time).</summary>
    public static TimeSpan GetTimeRemain(DateTime end)
    {
        return end - GameTime.Instance.ServerTime;
    }

    public static string TimeLeftStringByDateTime(DateTime end)
    {
        return TimeLeftString((long)GetTimeRemain(end).TotalSeconds);
    }
    #endregion

    #region Values and names
    /// <summary>The step between neighbours: [10, 15, 22] gives [10, 5, 7] (the first from zero).</summary>
    public static List<int> ValueGap(List<int> values)
    {
        List<int> gaps = new List<int>();
        for (int i = 0; i < values.Count; i++)
        {
            gaps.Add(i == 0 ? values[0] : values[i] - values[i - 1]);
        }
        return gaps;
    }

    /// <summary>"RRGGBB" or "RRGGBBAA" to a colour; white when it cannot be read.</summary>
    public static Color hexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        uint value;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out value))
        {
            return Color.white;
        }
        if (hex.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }

    /// <summary>Sprite of a clan's icon: "Clan_{id}".</summary>
    public static string getClanSpriteName(int clanId)
    {
        return "Clan_" + clanId;
    }

    /// <summary>Sprite of a block property's icon: "Property_{name}".</summary>
    public static string getPropertySpriteName(BlockType property)
    {
        return "Property_" + property;
    }

    /// <summary>
    /// Crowns earned in a battle: its completed missions, as the player's battle_mission record
    /// (event_battle_mission for chapters 997 and 998) lists them by chapter, then battle.
    /// </summary>
    public static int GetNumOfCrownFromBattle(GameEngine_Battle.BattleObject battle)
    {
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        if (battle == null || player == null || player.MetaNode == null)
        {
            return 0;
        }
        string key = battle.ChapterId == "997" || battle.ChapterId == "998" ? "event_battle_mission" : "battle_mission";
        Newtonsoft.Json.Linq.JObject chapters = player.MetaNode[key] as Newtonsoft.Json.Linq.JObject;
        Newtonsoft.Json.Linq.JObject battles = chapters != null ? chapters[battle.ChapterId] as Newtonsoft.Json.Linq.JObject : null;
        Newtonsoft.Json.Linq.JArray done = battles != null ? battles[battle.BattleId] as Newtonsoft.Json.Linq.JArray : null;
        if (done == null)
        {
            return 0;
        }
        int missions = battle.Meta != null && battle.Meta.Missions != null ? battle.Meta.Missions.Count : done.Count;
        return Math.Min(done.Count, missions);
    }

    /// <summary>
    /// Rewards of a list node grouped by reward type, then by asset id; the values of equal
    /// rewards add up.
    /// </summary>
    public static Dictionary<int, Dictionary<string, RewardData>> ConvertJsonToRewardData(SimpleJSON.JSONNode node)
    {
        Dictionary<int, Dictionary<string, RewardData>> result = new Dictionary<int, Dictionary<string, RewardData>>();
        if (node == null)
        {
            return result;
        }
        IEnumerable<SimpleJSON.JSONNode> items = node.AsArray != null ? node.AsArray.Childs : new[] { node };
        foreach (SimpleJSON.JSONNode item in items)
        {
            RewardData reward = new RewardData(item);
            int type = (int)reward.RewardType;
            if (!result.ContainsKey(type))
            {
                result[type] = new Dictionary<string, RewardData>();
            }
            string key = reward.AssetId ?? "";
            if (result[type].ContainsKey(key))
            {
                result[type][key].Value += reward.Value;
            }
            else
            {
                result[type][key] = reward;
            }
        }
        return result;
    }

    /// <summary>
    /// True the first time a companion's new episode is seen on this device (the video then
    /// plays); remembered per user.
    /// </summary>
    public static bool CheckNewEpisodeOpen(string companionId)
    {
        PlayerData player = MainGameController.RunningGame != null ? MainGameController.RunningGame.playerInfo : null;
        string key = "episode_open_" + (player != null ? player.UserID : "") + "_" + companionId;
        if (PlayerPrefs.GetInt(key, 0) != 0)
        {
            return false;
        }
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// The guild boss can be fought from the server's start hour to its end hour (server time);
    /// an empty or "0" start hour closes it for the day.
    /// </summary>
    public static bool IsGuildBossBattleOpen()
    {
        ServerSettingManager settings = ServerSettingManager.Instance;
        int start, end;
        if (!int.TryParse(settings.guild_boss_start_hour, out start) || start == 0 || !int.TryParse(settings.guild_boss_end_hour, out end))
        {
            return false;
        }
        int hour = GameTime.Instance.ServerTime.Hour;
        return start <= end ? hour >= start && hour < end : hour >= start || hour < end;
    }
    #endregion

    #region UI helpers
    /// <summary>Swaps the atlases under root for the loaded bundle atlases of the same name.</summary>
    public static void UpgradeBundleAtlas(Transform root, bool includeInactive)
    {
        if (root == null)
        {
            return;
        }
        Dictionary<string, UIAtlas> atlases = HA.KeepAtlas.GetInstance().atlases;
        foreach (UISprite sprite in root.GetComponentsInChildren<UISprite>(includeInactive))
        {
            UIAtlas bundled;
            if (sprite.atlas != null && atlases.TryGetValue(sprite.atlas.name, out bundled) && bundled != null)
            {
                sprite.atlas = bundled;
            }
        }
    }

    /// <summary>Adds an empty last cell to grid, so the list can scroll clear of the bottom bar.</summary>
    public static void InsertGridBottomInsetObject(UIGrid grid)
    {
        if (grid == null)
        {
            return;
        }
        GameObject inset = NGUITools.AddChild(grid.gameObject);
        inset.name = "zzBottomInset";
        inset.AddComponent<UIWidget>();
    }
    #endregion

    #region More dialogs
    /// <summary>
    /// A long text on a scrolling board with one button; plainText drops the text's [colour] and
    /// style codes.
    /// </summary>
    public static UIAlert ShowScrollAlertMessageBox(string title, string message, string btnText = "", Action onClose = null, NGUIText.Alignment alignment = NGUIText.Alignment.Center, bool plainText = false)
    {
        if (plainText && message != null)
        {
            message = System.Text.RegularExpressions.Regex.Replace(message, @"\[(?:[0-9A-Fa-f]{6}(?:[0-9A-Fa-f]{2})?|-|/?[bius]|/?sub|/?sup)\]", "");
        }
        return ShowAlertMessageBox(title, message, btnText, onClose, alignment);
    }

    /// <summary>
    /// Not enough gems: asks to go to the gem shop (direct goes without asking) and opens the
    /// shop on its gem tab.
    /// </summary>
    public static void ShowGemShopDialog(bool direct = false)
    {
        Action open = delegate
        {
            if (MainSceneController.Instance == null)
            {
                return;
            }
            MainSceneController.Instance.OnClick_PageShop();
            if (ShopController.instance != null)
            {
                ShopController.instance.GemShopOnClick();
            }
        };
        if (direct)
        {
            open();
            return;
        }
        lastAlert = ShowConfirmDialog(Localization.Get("GemNoEnoughTitle"), Localization.Get("GemNoEnoughAndAskMessage"), open, null);
    }

    public static void ShowGemNotEnoughDialog()
    {
        ShowGemShopDialog(false);
    }

    /// <summary>Asks to spend cost (an item or currency) to unlock; onConfirm runs when the player can pay.</summary>
    public static UIAlert ShowConfirmUnlockDialog(string message, string title, RewardData cost, Action onConfirm)
    {
        if (cost.RewardType == RewardType.Item)
        {
            PlayerData player = MainGameController.RunningGame.playerInfo;
            int have = player.itemDict.ContainsKey(cost.AssetId) ? player.itemDict[cost.AssetId].ItemQTY : 0;
            UIAlert alert = ShowConfirmDialog(title, message, delegate
            {
                if (have < cost.Value)
                {
                    ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("popup_no_enough"));
                    return;
                }
                if (onConfirm != null) onConfirm();
            }, null);
            if (alert != null)
            {
                alert.SetCost(cost.RewardType, cost.Value, have >= cost.Value);
            }
            return alert;
        }
        return ShowConfirmPurchaseDialog(title, message, cost.RewardType, cost.Value, cost.AssetId, onConfirm);
    }

    /// <summary>The rewards just received, one line each; the cost line when one was paid.</summary>
    public static UIAlert ShowRewardListPopup(RewardData[] rewards, bool destroyOnClose = true, RewardType costType = RewardType.NONE, int cost = 0, string title = "")
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        if (rewards != null)
        {
            foreach (RewardData reward in rewards)
            {
                if (text.Length > 0) text.Append(newLine);
                string name = Localization.Get(reward.RewardType.ToString());
                if (!string.IsNullOrEmpty(reward.AssetId)) name += " " + reward.AssetId;
                text.Append(name + " x" + reward.Value);
            }
        }
        UIAlert alert = ShowAlertMessageBox(string.IsNullOrEmpty(title) ? Localization.Get("getReward") : title, text.ToString());
        if (alert != null)
        {
            alert.destroyOnClose = destroyOnClose;
            if (costType != RewardType.NONE)
            {
                alert.SetCost(costType, cost, true);
            }
        }
        return alert;
    }

    static MultiPurchasePopup OpenMultiPurchase(Action<int> onConfirm)
    {
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Shop/MultiPurchasePopup") as GameObject);
        MultiPurchasePopup popup = go.GetComponent<MultiPurchasePopup>();
        popup.OnConfirmPurchase = amount => { if (onConfirm != null) onConfirm(amount); };
        return popup;
    }

    /// <summary>Buy product several times (up to limit, 0 for no limit) for baseCost of costType each.</summary>
    public static MultiPurchasePopup ShowMultiPurchaseDialog(RewardType costType, int baseCost, RewardData product, int limit, Action<int> onConfirm)
    {
        MultiPurchasePopup popup = OpenMultiPurchase(onConfirm);
        popup.SetupPageData(costType, baseCost, product, limit);
        return popup;
    }

    /// <summary>The same, paid with an event's points (currentPoint held).</summary>
    public static MultiPurchasePopup ShowMultiPurchaseDialog(string pointId, int currentPoint, int baseCost, RewardData product, int limit, Action<int> onConfirm)
    {
        MultiPurchasePopup popup = OpenMultiPurchase(onConfirm);
        popup.SetupPageData(pointId, currentPoint, baseCost, product, limit);
        return popup;
    }

    /// <summary>The same, paid with an event currency item.</summary>
    public static MultiPurchasePopup ShowMultiPurchaseDialog(string currencyId, int baseCost, RewardData product, int limit, Action<int> onConfirm)
    {
        MultiPurchasePopup popup = OpenMultiPurchase(onConfirm);
        popup.SetupPageData(currencyId, baseCost, product, limit);
        return popup;
    }

    /// <summary>Where an asset can be got: the redirect popup of its redirect setting, if any.</summary>
    public static GameObject ShowAssetRedirect(RewardType type, string assetId, Action onClose)
    {
        var redirectData = RedirectSetting.Instance.getRedirectDataBy(type, assetId);
        if (redirectData == null)
        {
            return null;
        }
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/ItemRedirectPopup") as GameObject, false);
        RedirectPopup popup = go.GetComponent<RedirectPopup>();
        if (popup != null)
        {
            popup.onCloseDelegate = delegate { if (onClose != null) onClose(); };
            Hashtable parameters = new Hashtable();
            parameters.Add("page_id", RestorePageId.None);
            popup.setupPopup(redirectData, parameters);
        }
        return go;
    }
    #endregion
}
