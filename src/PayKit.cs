/*
 * Base of the platform pay kits (TORVATRAPaykit, H365Paykit, H365ENPaykit, JsGamePaykit).
 * PayForIt hands an item to the current kit, whose LetsGo opens the order on the game server
 * through the item's API route. For an item paid in game currency that answer is the purchase
 * itself; for a real-money item it carries the transaction_id that the kit takes to its
 * platform's payment, and the kit claims it (CollectTransaction) only once the platform reports
 * the payment. Restore looks for a purchase that an earlier session left pending in PlayerPrefs.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public abstract class PayKit : MonoBehaviour
{
    private static PayKit _instance;

    /// <summary>
    /// The kit that PayForIt uses. Unless another kit was set here, it is the TORVATRA platform's.
    /// </summary>
    public static PayKit Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = TORVATRAPaykit.Instance;
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    /// <summary>Whether a game-currency purchase ends with the "purchase success" alert.</summary>
    protected bool showPopup = true;

    /// <summary>Set by Restore: the pending purchase found in PlayerPrefs, or null.</summary>
    protected Payable restoreItem;

    /// <summary>
    /// Buys item: success gets the server's answer once the purchase is done, fail runs when the
    /// order cannot be opened or the payment does not go through.
    /// </summary>
    public static void PayForIt<T>(T item, Action<JSONNode> success, Action fail = null, bool showPopup = true) where T : Payable
    {
        PayKit kit = Instance;
        kit.showPopup = showPopup;
        kit.StartCoroutine(kit.LetsGo(item, success, fail));
    }

    /// <summary>
    /// Opens the order for item on the game server (setting_id = item.id) and ends when it has
    /// answered: success gets the answer, fail runs on an error or an out-of-sync answer.
    /// </summary>
    protected virtual IEnumerator LetsGo<T>(T item, Action<JSONNode> success, Action fail = null) where T : Payable
    {
        Hashtable paras = new Hashtable();
        paras.Add("setting_id", item.id);
        bool wait = true;
        APIRequest request = new APIRequest(item.API, NetworkHandler.HTTP_METHOD_POST, paras);
        APIRequester.Instance.SendAPIRequestWithResponse(request, (response) =>
        {
            wait = false;
            if (success != null)
            {
                success(response);
            }
        }, (www, apiError) =>
        {
            wait = false;
            if (fail != null)
            {
                fail();
            }
        }, (modifiedResponse) =>
        {
            wait = false;
            if (fail != null)
            {
                fail();
            }
        });
        while (wait)
        {
            yield return null;
        }
    }

    /// <summary>Claims a paid transaction on the game server.</summary>
    public abstract IEnumerator CollectTransaction(string transactionId, Action restoreFinish = null, bool showSuccessAlert = true);

    /// <summary>
    /// Sets restoreItem from the pending purchase that the kits save before a payment opens
    /// (transaction_id, product_type, product_setting_id), or to null when there is none. The kits
    /// then claim it and call the callbacks.
    /// </summary>
    public virtual void Restore(Action restoreCallBack, Action restoreFinish)
    {
        restoreItem = null;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("transaction_id", "")))
        {
            restoreItem = Payable.FromProductType(PlayerPrefs.GetInt("product_type", 1), PlayerPrefs.GetInt("product_setting_id", 0));
        }
    }
}
