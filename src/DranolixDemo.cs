/*
 * Test screen whose public methods are button handlers that call the SDK singleton and print the
 * results into Text labels. Asynchronous calls return streams whose Subscribe takes a success and
 * an error callback, and most of them print the result serialized with LitJson. The only shared
 * state is orduuid: Purchase111 stores the order id from its result, and ConfirmPurchase and
 * GetOrderStatus send it. A purchase must therefore finish before those two calls, or they send an
 * empty id.
 */
using SDKDranolix;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class DranolixDemo : MonoBehaviour
{
    public Text textPurchase;
    public Text textConfirmPurchase;
    public Text texGetOrderStatus;
    public Text texGetNotConfirmOrders;
    public Text textgetCoreMessage;
    public InputField diamond;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Stays empty until a purchase result arrives and is replaced by each later purchase, so
    /// confirm and status calls always target the latest order.
    /// </summary>
    private string orduuid = "";

    public void Purchase111()
    {
        // An empty diamond field buys a count of 1; otherwise the typed text is parsed as the
        // count.
        int count = 1;
        if (diamond.text != "")
        {
            count = int.Parse(diamond.text);
        }

        DranolixSdk.instance.Purchase("DranolixMoney", count, "", "extra").Subscribe(
            result =>
            {
                // Each of the three known outcomes sets the label and keeps the order id; any
                // other paymentResult leaves both unchanged.
                if (result["paymentResult"].ToString() == "cancel")
                {
                    textPurchase.text = "cancel :" + JsonMapper.ToJson(result);
                    orduuid = result["order"]["order_uuid"].ToString();
                }

                if (result["paymentResult"].ToString() == "ok")
                {
                    textPurchase.text = "success :" + JsonMapper.ToJson(result);
                    orduuid = result["order"]["order_uuid"].ToString();
                }

                if (result["paymentResult"].ToString() == "fail")
                {
                    textPurchase.text = "fail:" + JsonMapper.ToJson(result);
                    orduuid = result["order"]["order_uuid"].ToString();
                }
            }, ex =>
            {
                // Errors go only to the log, so the purchase label keeps its previous text.
                Debug.Log(ex);
            });
    }

    public void ConfirmPurchase()
    {
        DranolixSdk.instance.ConfirmOrder(orduuid).Subscribe(
            result => { textConfirmPurchase.text = JsonMapper.ToJson(result); },
            ex => { textConfirmPurchase.text = "error" + ex; });
    }

    public void ConfirmPurchaseAll()
    {
        // Nothing is subscribed or displayed here.
        DranolixSdk.instance.ConfirmPurchaseAll();
    }

    public void GetOrderStatus()
    {
        DranolixSdk.instance.GetOrderDetail(orduuid).Subscribe(
            result => { texGetOrderStatus.text = JsonMapper.ToJson(result); },
            ex => { texGetOrderStatus.text = "error" + ex; });
    }

    public void GetNotConfirmOrders()
    {
        DranolixSdk.instance.GetUnconfirmedOrderList().Subscribe(
            result => { texGetNotConfirmOrders.text = JsonMapper.ToJson(result); },
            ex => { texGetNotConfirmOrders.text = "error" + ex; });
    }

    public void TrackActive()
    {
        // Writes to the confirm label, so its output and ConfirmPurchase's output overwrite each
        // other.
        DranolixSdk.instance.TrackActive().Subscribe(
            result => { textConfirmPurchase.text = JsonMapper.ToJson(result); },
            ex => { textConfirmPurchase.text = "error" + ex; });
    }

    public void ContactUrl()
    {
        // Prints the result directly instead of serializing it to JSON as the other calls do.
        DranolixSdk.instance.ContactUrl().Subscribe(
            result => { textgetCoreMessage.text = "ContactUrl:" + result; },
            ex => { textgetCoreMessage.text = "error" + ex; });
    }


    public void GetToken()
    {
        // The synchronous getters below all write to this same label, each replacing the previous
        // value.
        textgetCoreMessage.text = "token:" + DranolixSdk.instance.getAuthToken();
    }

    public void getUserUuid()
    {
        textgetCoreMessage.text = "uuid:" +
                                  DranolixSdk.instance
                                  .getUserUuid();
    }

    public void GetEmail()
    {
        textgetCoreMessage.text = "email:" +
                                  DranolixSdk.instance
                                  .getEmail();
    }

    public void getChannel()
    {
        textgetCoreMessage.text = "channel:" +
                                  DranolixSdk.instance
                                  .getChannel();
    }

    public void getIsGuest()
    {
        textgetCoreMessage.text = "isGuest:" +
                                  DranolixSdk.instance
                                  .getIsGuest();
    }

    public void linkAccount()
    {
        DranolixSdk.instance.linkAccount();
    }
    
    public void profileUrl()
    {
        DranolixSdk.instance.ProfileUrl().Subscribe(
            result => { textgetCoreMessage.text = JsonMapper.ToJson(result); },
            ex => { textgetCoreMessage.text = "error" + ex; });
    }

    public void getPlatformCode()
    {
        textgetCoreMessage.text = "platformCode:" +
                                  DranolixSdk.instance.getPlatformCode();
    }

    public void getGameApiKey()
    {
        textgetCoreMessage.text = "gameApiKey:" +
                                  DranolixSdk.instance.getGameApiKey();
    }
}
