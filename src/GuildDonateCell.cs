/*
 * One donation option on the guild altar. SetupEleData fills in the option's reward type label,
 * three reward slots, its cost and whether it has already been used. The donate button checks that
 * the option is usable and the player can afford it, then asks for confirmation and posts the
 * donation with the option type as its id. On success, the spend is logged and OnDonateCallback
 * receives the server response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GuildDonateCell : ListEleBase
{
    public delegate void DonateCallbackDelegate(JSONNode node);
    /// <summary>
    /// SetupEleData reads exactly this many entries from "rewards", one for each prize block.
    /// </summary>
    public const int MAX_DONATE_PRIZE = 3;

    public DonateCallbackDelegate OnDonateCallback;

    [SerializeField]
    protected UILabel m_LabPrize;
    [SerializeField]
    protected DonatePrizeBlock m_Prize1;
    [SerializeField]
    protected DonatePrizeBlock m_Prize2;
    [SerializeField]
    protected DonatePrizeBlock m_Prize3;
    [SerializeField]
    protected PurchaseButtonModule m_BtnPurchase;


    public GameObject mask;
    private List<DonatePrizeBlock> m_PrizeList;
    private GuildAltar.DonationType _donateType;
    private JSONNode _nodeData;
    /// <summary>
    /// Setting this through the Donated property also switches the mask and the buttons.
    /// </summary>
    private bool _donated = false; // 是否捐過

    /// <summary>
    /// Returns an empty string for DonationType.None and for any type without a case.
    /// </summary>
    private string GetPrizeTypeLabel(GuildAltar.DonationType type)
    {
        string result = "";

        switch (type)
        {
            case GuildAltar.DonationType.Basic:
                result = Localization.Get("basicDonateReward");
                break;
            case GuildAltar.DonationType.Normal:
                result = Localization.Get("normalDonateReward");
                break;
            case GuildAltar.DonationType.Advance:
                result = Localization.Get("advanceDonateReward");
                break;
        }

        return result;
    }

    void Awake()
    {
	}

    void Start()
    {

    }

    void Update()
    {

    } 

    /// <summary>
    /// Clears the label and rebuilds the three-slot prize list on every call. A null node leaves
    /// only the cleared label, the donate text and the type label set.
    /// </summary>
    public void SetupEleData(JSONNode node, 
        GuildAltar.DonationType type = GuildAltar.DonationType.None)
    {
        m_LabPrize.text = "";
        m_PrizeList = new List<DonatePrizeBlock>() { m_Prize1, m_Prize2, m_Prize3 };
        m_BtnPurchase.LabelString = Localization.Get("donate");

        _nodeData = node;
        DonateType = type;

        if (_nodeData != null)
        {
            if (_nodeData["rewards"] != null)
            {
                JSONArray jArray = _nodeData["rewards"].AsArray;
                for (int i=0; i< MAX_DONATE_PRIZE; i++)
		        {
                    m_PrizeList[i].AssetType = (RewardType)jArray[i]["asset_type"].AsInt;
                    m_PrizeList[i].Amount = jArray[i]["value"].AsInt;
		        }
            }

            // 因為伺服器給的value都是負的，因此用到Mathf.Abs
            m_BtnPurchase.AssetType = (RewardType)_nodeData["cost"][0]["asset_type"].AsInt;
            m_BtnPurchase.Value = Mathf.Abs(_nodeData["cost"][0]["value"].AsInt);

            // A server "available" value of 0 marks the option as already donated.
            Donated = _nodeData["available"].AsInt == 0;
        }
    }

    public GuildAltar.DonationType DonateType
    {
        get { return _donateType; }
        // Setting the type also refreshes the reward type label at once.
        set
        {
            _donateType = value;
            m_LabPrize.text = GetPrizeTypeLabel(_donateType);
        }
    }

    public bool Donated
    {
        get { return _donated; }
        // When true, the mask is shown and both the purchase button and this cell's own UIButton
        // are disabled with their state forced to Disabled, and the button shows the "already
        // donated" text. When false, all of this is reversed.
        set
        {
            _donated = value;
            mask.SetActive(_donated);
            if (_donated)
            {
                m_BtnPurchase.Btn.isEnabled = false;
                m_BtnPurchase.LabelString = Localization.Get("donateReady");
                GetComponent<UIButton>().enabled = false;
				GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, false);
            }
            else
            {
                m_BtnPurchase.Btn.isEnabled = true;
                m_BtnPurchase.LabelString = Localization.Get("donate");
                GetComponent<UIButton>().enabled = true;
				GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, false);
            }
        }
    }

    /// <summary>
    /// Allows a donation only with loaded data, when the option is still available, and when the
    /// player owns enough of the cost asset.
    /// </summary>
    private bool CheckDonateable()
    {
        if (_nodeData == null) { return false; }

        if (_donated) { return false; }

        if (!MainGameController.RunningGame.playerInfo.HasEnoughAsset(
            m_BtnPurchase.AssetType, m_BtnPurchase.AssetID, m_BtnPurchase.Value))
        { return false; }

        return true;
    }

	/// <summary>
	/// 祭壇 - 捐獻界面 - 捐獻 確定按鍵
	/// </summary>
	public void OnBtnPurchaseClicked()
	{
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);

        if (CheckDonateable())
		{
            Utility.ShowConfirmPurchaseDialog(Localization.Get("donate"), Localization.Get("donate"), m_BtnPurchase.AssetType,
				m_BtnPurchase.Value, "", OnConfirmDonateClicked);
		}
	}

    private void OnConfirmDonateClicked()
    {
        Utility.showLoadingIndicator(false, 0.5f);

        Hashtable reqData = new Hashtable();
        // The server identifies the option by the numeric value of the DonationType enum.
        reqData.Add("oblation_id", (int)DonateType);

        APIRequest.APICall(APIPath.GuildDonate, 
			NetworkHandler.HTTP_METHOD_POST, 
			reqData, 
			OnSuccessDonate, 
			Utility.hideHalfLoadingIndicator);
    }

	/// <summary>
	/// 祭壇 - 捐獻成功
	/// </summary>
	private void OnSuccessDonate(JSONNode node)
	{
        // Only coin and gem costs are logged: gems as spending on a feature, coins as an altar
        // donation with the option type. The cell does not set Donated itself; the callback
        // receives the server response.
        int coinSpent = 0;
        int gemSpent = 0;
        if (m_BtnPurchase.AssetType == RewardType.Coin)
        {
            coinSpent += m_BtnPurchase.Value;
        }
        if (m_BtnPurchase.AssetType == RewardType.Gem)
        {
            gemSpent += m_BtnPurchase.Value;
        }
        if (gemSpent > 0)
        {
            UserActivityStream.Instance.UseGemOnFeature("GuildAlter_Devote", gemSpent);
        }
        if (coinSpent > 0)
        {
            UserActivityStream.Instance.GuildAltarDevote((int)DonateType, coinSpent);
        }

		Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_guild_worship);

        if (OnDonateCallback != null)
        {
            OnDonateCallback.Invoke(node);
        }
	}

}
