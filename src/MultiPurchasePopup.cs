/*
 * Runs a purchase-quantity popup: one of three SetupPageData overloads loads the price, product,
 * cap and optional renewal pricing, and fills the labels. Each one ends by calling RefreshSum,
 * which prices the current quantity, lowers it until it is affordable, and enables or disables the
 * confirm and add buttons. The plus and minus buttons change _amount by a click or by a held press
 * driven by UniRx, and each change calls RefreshSum again. While the popup is open, player-info
 * updates refresh the balance label. Confirm passes the chosen quantity to OnConfirmPurchase, and
 * both confirm and cancel close the popup.
 */
using UnityEngine;
using System;
using UniRx;
using GameEngine;
using GameEngine_Pet;

public class MultiPurchasePopup : PopupPageContainer
{

    /// <summary>
    /// Receives the final quantity chosen, not a price; the caller works out what to grant and
    /// charge.
    /// </summary>
    public delegate void OnConfirmPurchaseDelegate(int totalAmount);
    public OnConfirmPurchaseDelegate OnConfirmPurchase;

    [SerializeField]
    protected UIButton m_BtnConfirm;
    [SerializeField]
    protected UIButton m_BtnCancel;
    [SerializeField]
    protected UILabel m_LabelConfirm;
    [SerializeField]
    protected UILabel m_LabelCancel;
    [SerializeField]
    protected UIButton m_BtnAdd;
    [SerializeField]
    protected UIButton m_BtnMinus;
    [SerializeField]
    protected RewardIconController m_RewardIcon;
    [SerializeField]
    protected UILabel m_LabelConsume;
    [SerializeField]
    protected UILabel m_LabelMessage;
    [SerializeField]
    protected UILabel m_LabelItemName;
    [SerializeField]
    protected UILabel m_LabelPrice;
    [SerializeField]
    protected AssetIconModule m_AssetIcon;
    [SerializeField]
    protected AssetIconModule m_currencyAssetIcon;

    /// <summary>
    /// pointIcon and currencyPointIcon are shown only by the two point-based SetupPageData
    /// overloads, which hide the two AssetIconModule icons instead.
    /// </summary>
    public UI2DSprite pointIcon;
    public UI2DSprite currencyPointIcon;
    public UILabel currencyLabel;
    public UILabel descriptionLabel;
    public UILabel playerItemAmountLabel;
    public UILabel purchaseAmountLabel;

    /// <summary>
    /// Starts at 1 and is never reset by SetupPageData, so a reused instance keeps its last
    /// quantity until RefreshSum or the buttons change it; the minus paths never take it below 1.
    /// </summary>
    private int _amount = 1;
    /// <summary>
    /// 0 means uncapped; any other value stops the add paths at that quantity.
    /// </summary>
    private int _limit;
    private int _cost;
    /// <summary>
    /// -1 tells RefreshSum to check affordability against the player's wallet for _costType; any
    /// other value is a point balance compared directly against the cost.
    /// </summary>
    private int _currentPoint = -1;
    private RewardType _costType;
    private RewardData _productData;
    /// <summary>
    /// Product Value captured at setup so confirm and cancel can write it back onto the same
    /// RewardData object.
    /// </summary>
    private int _oriValue;
    //由月卡計算出來的特別邏輯數值
    private int _monthlyCount;
    /// <summary>
    /// When non-zero, pricing switches from a flat _cost per unit to MonthlyCost, where each
    /// renewal costs more than the one before.
    /// </summary>
    private int _extraCost;
    /// <summary>
    /// Wallet count seen at the last refresh, so OnUserUpdate can skip recalculating when the
    /// relevant asset has not changed.
    /// </summary>
    private int lastAssetAmount;
    /// <summary>
    /// Gate flags for the hold-to-repeat streams; clearing one ends its TakeWhile subscription on
    /// the next frame.
    /// </summary>
    public bool btnAddPress = false;
    public bool btnMinusPress = false;


    //計算月卡續購的總和
    private int MonthlyCost(int value) {
        // Adds value*_extraCost to the result for value-1, so MonthlyCost(n) =
        // _extraCost*(1+2+...+n); with _extraCost 10, MonthlyCost(4) = 100; a value of 0 gives 0.
        if (value > 1) 
            return (value * _extraCost) + MonthlyCost(value - 1);
        return value * _extraCost;
    }

    void Awake()
    {
        base.Awake();
    }

    public void RefreshSum()
    {
        // Flat pricing example: _cost 50 and _amount 3 give 150.
        int cost = _cost * _amount;

        //月卡續購特別計算
        if (_extraCost != 0) { 
            // Prices only the new renewals: with _extraCost 10, _monthlyCount 2 and _amount 2,
            // this is 100 - 30 = 70, which is 3*10 for the third renewal plus 4*10 for the fourth.
            cost = MonthlyCost(_monthlyCount + _amount) - MonthlyCost(_monthlyCount);
        }

        lastAssetAmount = MainGameController.RunningGame.playerInfo.GetAssetCount(_costType);

        // Wallet mode (-1) asks playerInfo whether the cost is affordable; point mode compares the
        // stored balance. A zero cost passes in point mode whenever the balance is not negative.
        if ((_currentPoint == -1 && MainGameController.RunningGame.playerInfo.HasEnoughAsset(_costType, "", cost)) || _currentPoint >= cost)
        {
            m_LabelPrice.text = Converter.ColorString(cost.ToString(), EColor.WHITE);
            m_BtnConfirm.SetState(UIButtonColor.State.Normal, true);
            m_BtnConfirm.isEnabled = true;
        }
        else
        {
            // Stops a held add press, so it does not keep pushing past what the player can afford.
            btnAddPress = false;
            if (_amount > 1)
            {
                // Steps the quantity down by one and reprices recursively until it is affordable
                // or reaches 1, so _amount always ends at the largest affordable count. The early
                // return skips the rest, because the recursive call has already updated the
                // buttons and labels.
                _amount--;
                RefreshSum();
                return;
            }
            else
            {
                // Only a single unit that is still unaffordable lands here: the price turns red
                // and confirm is disabled, but _amount stays at 1.
                m_LabelPrice.text = Converter.ColorString(cost.ToString(), EColor.LIGHT_RED);
                m_BtnConfirm.SetState(UIButtonColor.State.Disabled, true);
                m_BtnConfirm.isEnabled = false;
            }
        }

        // Disables add once the cap is reached; with no cap (0) add always stays enabled.
        if (_limit != 0 && _amount == _limit)
        {
            m_BtnAdd.SetState(UIButtonColor.State.Disabled, true);
            m_BtnAdd.isEnabled = false;
        }
        else
        {
            m_BtnAdd.SetState(UIButtonColor.State.Normal, true);
            m_BtnAdd.isEnabled = true;
        }

        // Shows "quantity/cap" when a positive cap exists, for example "3/10", otherwise just the
        // quantity.
        purchaseAmountLabel.text = _limit > 0 ? _amount + "/" + _limit : _amount.ToString();
        Utility.AddRenderOrder(m_RewardIcon.gameObject, 300, true);
    }

    // Use this for initialization
    protected void Start()
    {
        base.Start();

        TitleLabel.text = Localization.Get("popup_purchase_confirm");
        m_LabelMessage.text = Localization.Get("choosePurchaseAmount");
        m_LabelCancel.text = Localization.Get("cancel");

        // Subscribes to player updates so balance changes refresh the popup; OnClose removes this
        // handler, so each popup that starts must also close to avoid a lingering callback.
        MainGameController.RunningGame.playerInfo.OnUpdateInfo += OnUserUpdate;
    }

    public override void OnClose() 
    {
        base.OnClose();
        MainGameController.RunningGame.playerInfo.OnUpdateInfo -= OnUserUpdate;
    }
    private void OnUserUpdate()
    {
       UpdateCurrencyLabel(_costType);

        // Only a change in the cost asset triggers a reprice, which can lower _amount if the
        // player can no longer afford it. For the point-based setups, _costType has no case in
        // UpdateCurrencyLabel and _currentPoint is not re-read here, so their label and check keep
        // the values set at setup.
        if (lastAssetAmount != MainGameController.RunningGame.playerInfo.GetAssetCount(_costType))
        {
            lastAssetAmount = MainGameController.RunningGame.playerInfo.GetAssetCount(_costType);
            RefreshSum();
        }
    }

    /// <summary>
    /// Writes the player's balance for the given cost type; types without a case leave
    /// currencyLabel unchanged.
    /// </summary>
    public void UpdateCurrencyLabel(RewardType costType)
    {
        PlayerData data = MainGameController.RunningGame.playerInfo;
        switch (costType)
        {
            case RewardType.Coin:
                currencyLabel.text = data.CoinsAmount.ToString();
                break;
            case RewardType.Gem:
                currencyLabel.text = data.GemsAmount.ToString();
                break;
            case RewardType.Honor:
                currencyLabel.text = data.HonorCrystalAmout.ToString();
                break;
            case RewardType.GuildCoin:
                currencyLabel.text = data.GuildCoin.ToString();
                break;
            case RewardType.SpiritPoint:
                currencyLabel.text = data.SpiritPoint.ToString();
                break;
            case RewardType.GodSpiritPoint:
                currencyLabel.text = data.GodSpiritPoint.ToString();
                break;
            case RewardType.PVPTowerPoint:
                currencyLabel.text = data.PVPTowerPoint.ToString();
                break;
            case RewardType.Wheel_Coin:
                currencyLabel.text = data.WheelRecord.coin.Value.ToString();
                break;
            case RewardType.DeathMatchPoint:
                currencyLabel.text = data.DeathMatchPoint.ToString();
                break;
            case RewardType.Gold:
                currencyLabel.text = data.Gold.Value.ToString();
                break;
        }
    }

    /// <summary>
    /// Wallet-priced setup: sets _currentPoint to -1 so RefreshSum checks affordability through
    /// playerInfo, and shows the asset icons for the cost type. The "owned" label comes from a
    /// source that depends on the product type: pet star souls, god pets, wheel chips, game
    /// currency or the item dictionary.
    /// </summary>
    public void SetupPageData(RewardType CostType, int BaseCost, RewardData Product, int Limit = 0, int extraCost = 0, int monthlyCount = 0)
    {
        _costType = CostType;
        _cost = BaseCost;
        _productData = Product;
        _limit = Limit;
        _oriValue = _productData.Value;

        _extraCost = extraCost;
        _monthlyCount = monthlyCount;

        m_AssetIcon.gameObject.SetActive(true);
        m_currencyAssetIcon.gameObject.SetActive(true);
        pointIcon.gameObject.SetActive(false);
        currencyPointIcon.gameObject.SetActive(false);

     
        m_LabelItemName.text = Converter.GetAssetName(_productData.RewardType, _productData.AssetId);
        m_AssetIcon.AssetType = _costType;
        m_currencyAssetIcon.AssetType = _costType;
        UpdateCurrencyLabel(CostType);
        _currentPoint = -1;

        // Pet fragments show starSoul from the server's base pet table, or "0" when the pet id is
        // missing.
        if (Product.RewardType == RewardType.PetFragment)
        {
            playerItemAmountLabel.text = ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(Product.AssetId) ? ServerSettingManager.Instance.dict_AllPetBaseInfo[Product.AssetId].starSoul.ToString() : "0";
        }
        else if (Product.RewardType == RewardType.GodFragment)
        {
            // God fragments prefer the player's own god pet entry and otherwise fall back to the
            // server base table for that id.
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.GodPetList.ContainsKey(Product.AssetId) ? MainGameController.RunningGame.playerInfo.GodPetList[Product.AssetId].starSoul.ToString() : ServerSettingManager.Instance.dict_AllGodBaseInfo[Product.AssetId].starSoul.ToString();
        }
        else if (Product.RewardType == RewardType.Coin || Product.RewardType == RewardType.Gem || Product.RewardType == RewardType.Gold)
        {
            // Coins, gems and gold hide the "choose amount" message but leave
            // playerItemAmountLabel as it was.
            m_LabelMessage.gameObject.SetActive(false);
        }
        else if (Product.RewardType == RewardType.Glyph)
        {
            m_LabelMessage.gameObject.SetActive(false);
        }
        else if (Product.RewardType == RewardType.Wheel_Chip)
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.WheelRecord.chip.Value.ToString();
        }
        else if (Product.RewardType == RewardType.GameCurrency && MainGameController.RunningGame.playerInfo.gameCurrency.ContainsKey(Product.AssetId))
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.gameCurrency[Product.AssetId].ToString();
        }
        else
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(Product.AssetId) ? MainGameController.RunningGame.playerInfo.itemDict[Product.AssetId].ItemQTY.ToString() : "0";
        }

        descriptionLabel.text = GetDescription(Product);

        m_RewardIcon.SetupRewardData(_productData);
        // Must run after all fields above are set, because RefreshSum reads _cost, _costType,
        // _limit and the renewal values.
        RefreshSum();
    }

    /// <summary>
    /// Event-point setup: the caller supplies the balance, which RefreshSum compares directly, and
    /// pointID only chooses the icon sprite shown in both icon slots.
    /// </summary>
    public void SetupPageData(string pointID,int currentPoint, int BaseCost, RewardData Product, int Limit = 0, int extraCost = 0, int monthlyCount = 0)
    {
        _currentPoint = currentPoint;
        _cost = BaseCost;
        _productData = Product;
        _limit = Limit;
        _oriValue = _productData.Value;
        _extraCost = extraCost;
        _monthlyCount = monthlyCount;
        // Marks the cost as event points; UpdateCurrencyLabel has no case for this type, so the
        // label is set from _currentPoint below.
        _costType = RewardType.EventCurrecny;

        m_LabelItemName.text = Converter.GetAssetName(_productData.RewardType, _productData.AssetId);

        m_AssetIcon.gameObject.SetActive(false);
        m_currencyAssetIcon.gameObject.SetActive(false);
        pointIcon.gameObject.SetActive(true);
        currencyPointIcon.gameObject.SetActive(true);

		pointIcon.sprite2D = Converter.GetEventPointIcon(pointID);
		currencyPointIcon.sprite2D = pointIcon.sprite2D;
       
        currencyLabel.text = _currentPoint.ToString();

        if (Product.RewardType == RewardType.PetFragment)
        {
            playerItemAmountLabel.text = ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(Product.AssetId) ? ServerSettingManager.Instance.dict_AllPetBaseInfo[Product.AssetId].starSoul.ToString() : "0";
        }
        else if (Product.RewardType == RewardType.GodFragment)
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.GodPetList.ContainsKey(Product.AssetId) ? MainGameController.RunningGame.playerInfo.GodPetList[Product.AssetId].starSoul.ToString() : ServerSettingManager.Instance.dict_AllGodBaseInfo[Product.AssetId].starSoul.ToString();
        }
        else if (Product.RewardType == RewardType.Coin || Product.RewardType == RewardType.Gem || Product.RewardType == RewardType.Gold)
        {
            m_LabelMessage.gameObject.SetActive(false);
        }
        else if (Product.RewardType == RewardType.Wheel_Chip)
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.WheelRecord.chip.Value.ToString();
        }
        else if (Product.RewardType == RewardType.GameCurrency && MainGameController.RunningGame.playerInfo.gameCurrency.ContainsKey(Product.AssetId))
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.gameCurrency[Product.AssetId].ToString();
        }
        else
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(Product.AssetId) ? MainGameController.RunningGame.playerInfo.itemDict[Product.AssetId].ItemQTY.ToString() : "0";
        }

        descriptionLabel.text = GetDescription(Product);

        m_RewardIcon.SetupRewardData(_productData);
        RefreshSum();
    }



    /// <summary>
    /// Game-currency setup: reads the balance from playerInfo.gameCurrency, using 0 when the
    /// currency id is absent, and loads the icon from the currency's configured icon path.
    /// </summary>
    public void SetupPageData(string currencyId, int BaseCost, RewardData Product, int Limit = 0, int extraCost = 0 ,int monthlyCount = 0) 
    {
        if(MainGameController.RunningGame.playerInfo.gameCurrency.ContainsKey(currencyId))
            _currentPoint = MainGameController.RunningGame.playerInfo.gameCurrency[currencyId];
        else
            _currentPoint = 0;
        
        _cost = BaseCost;
        _costType = RewardType.GameCurrency;
        _productData = Product;
        _limit = Limit;
        _oriValue = _productData.Value;
        _extraCost = extraCost;
        _monthlyCount = monthlyCount;

        m_LabelItemName.text = Converter.GetAssetName(_productData.RewardType, _productData.AssetId);

        m_AssetIcon.gameObject.SetActive(false);
        m_currencyAssetIcon.gameObject.SetActive(false);
        pointIcon.gameObject.SetActive(true);
        currencyPointIcon.gameObject.SetActive(true);

        // Looks up currencyId in dict_GameCurrencySetting by direct index, so the id must exist
        // there.
        pointIcon.sprite2D = AssetsManager.CreateSpriteFromDocumentPath(ServerSettingManager.Instance.dict_GameCurrencySetting[currencyId].iconPath);
        currencyPointIcon.sprite2D = pointIcon.sprite2D;
       
        currencyLabel.text = _currentPoint.ToString();

        if (Product.RewardType == RewardType.PetFragment)
        {
            playerItemAmountLabel.text = ServerSettingManager.Instance.dict_AllPetBaseInfo.ContainsKey(Product.AssetId) ? ServerSettingManager.Instance.dict_AllPetBaseInfo[Product.AssetId].starSoul.ToString() : "0";
        }
        else if (Product.RewardType == RewardType.GodFragment)
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.GodPetList.ContainsKey(Product.AssetId) ? MainGameController.RunningGame.playerInfo.GodPetList[Product.AssetId].starSoul.ToString() : ServerSettingManager.Instance.dict_AllGodBaseInfo[Product.AssetId].starSoul.ToString();
        }
        else if (Product.RewardType == RewardType.Coin || Product.RewardType == RewardType.Gem || Product.RewardType == RewardType.Gold)
        {
            m_LabelMessage.gameObject.SetActive(false);
        }
        else if (Product.RewardType == RewardType.Wheel_Chip)
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.WheelRecord.chip.Value.ToString();
        }
        else if (Product.RewardType == RewardType.GameCurrency && MainGameController.RunningGame.playerInfo.gameCurrency.ContainsKey(Product.AssetId))
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.gameCurrency[Product.AssetId].ToString();
        }
        else
        {
            playerItemAmountLabel.text = MainGameController.RunningGame.playerInfo.itemDict.ContainsKey(Product.AssetId) ? MainGameController.RunningGame.playerInfo.itemDict[Product.AssetId].ItemQTY.ToString() : "0";
        }

        descriptionLabel.text = GetDescription(Product);

        m_RewardIcon.SetupRewardData(_productData);
        RefreshSum();
    }
    /// <summary>
    /// Returns the localized or data-driven body text for the product; reward types with no case
    /// return an empty string, and so does a whole Pet.
    /// </summary>
    public string GetDescription(RewardData rewardData) 
    {
        string description = "";
        switch (rewardData.RewardType)
        {
            case RewardType.Coin:
            case RewardType.Gem:
            case RewardType.AP:
            case RewardType.BP:
            case RewardType.SuccinctStone:
            case RewardType.Honor:
            case RewardType.OblationPoint:
            case RewardType.GuildExp:
            case RewardType.GuildCoin:
            case RewardType.Gold:
                Localization.Get(rewardData.RewardType.ToString() + "_title");
                description = Localization.Get(rewardData.RewardType.ToString() + "_description");
                break;
            case RewardType.PetFragment:
            case RewardType.Pet:
                CharacterBaseInfo_v2 bInfo = RewardData.FindPetDataByRewardData(rewardData);
                if (rewardData.RewardType == RewardType.Pet)
                {
                    description = "";
                }
                else {
                    string.Format(Localization.Get(rewardData.RewardType.ToString() + "_title"), bInfo.Name);
                    description = Localization.Get(rewardData.RewardType.ToString() + "_description");
                }
                break;
            case RewardType.GodPet:
                GodBaseInfo gInfo = RewardData.FindGodDataByRewardData(rewardData);
                string.Format(gInfo.Name);
                description = Localization.Get(rewardData.RewardType.ToString() + "_description");
                break;
            case RewardType.GodFragment:
                GodBaseInfo godInfo = RewardData.FindGodDataByRewardData(rewardData);
                string.Format(Localization.Get(rewardData.RewardType.ToString() + "_title"), godInfo.Name);
                description = Localization.Get(rewardData.RewardType.ToString() + "_description"); ;
                break;
            case RewardType.AccExp:
                Localization.Get(rewardData.RewardType.ToString() + "_title");
                // Formats the account-experience text with the current and next level base
                // experience.
                description = string.Format(Localization.Get(rewardData.RewardType.ToString() + "_description"), MainGameController.RunningGame.playerInfo.CurrentLevelBaseExp, MainGameController.RunningGame.playerInfo.NextLevelBaseExp);
                break;
            case RewardType.Item:
                ItemData iData = RewardData.FindItemDataByRewardData(rewardData);
                // Turns the escaped two-character "\n" sequences stored in item data into real
                // line breaks.
                description = iData.Description.Replace("\\n","\n");
                break;
            case RewardType.Glyph:
                // Glyph text comes from GlyphInfo looked up by the product AssetId.
                description = InfoManagerOf<GlyphInfo>.instance.Get(rewardData.AssetId).description;
                break;
            case RewardType.Wheel_Chip:
                description = Localization.Get("wheel_chip");
                break;
        }
        return description;
    }

    public int TotalPurchaseAmount
    {
        get { return _amount; }
    }

    public void OnBtnAddPress()
    {
        btnAddPress = true;
        // EveryUpdate emits a frame counter from 0, so after about 30 held frames the quantity
        // rises by one each frame, capped at _limit when one is set. TakeWhile ends the stream
        // once the release handler clears the flag, and AddTo disposes it with this component.
        Observable.EveryUpdate().TakeWhile(x => btnAddPress == true).Subscribe(x => {
            if (x > 30)
            {
                // RefreshSum may still lower this value again if the player cannot afford it, and
                // it clears btnAddPress when it does.
                _amount = _limit == 0 ? _amount + 1 : Mathf.Min(_limit, _amount + 1);
                RefreshSum();
            }
        }).AddTo(this);

    }
    public void OnBtnAddRelease()
    {
        btnAddPress = false;
    }

    public void OnBtnAddClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
        // A single click adds one, capped when _limit is non-zero; RefreshSum then trims the value
        // to what is affordable.
        _amount = _limit == 0 ? _amount + 1 : Mathf.Min(_limit, _amount + 1);
        RefreshSum();
    }

    public void OnBtnMinusClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
        // Clamped at 1, so the popup never offers a quantity of zero.
        _amount = Mathf.Max(1, _amount - 1);
        RefreshSum();
    }

    public void OnBtnMinusPress()
    {
        btnMinusPress = true;
        // Mirrors the add hold: after about 30 frames it decreases by one per frame, never below
        // 1, until release clears the flag.
        Observable.EveryUpdate().TakeWhile(x => btnMinusPress == true).Subscribe(x => {
            if (x > 30)
            {
                _amount =  Mathf.Max(1, _amount - 1);
                RefreshSum();
            }
        }).AddTo(this);
    }
    public void OnBtnMinusRelease()
    {
       btnMinusPress = false;
    }

    public void OnBtnConfirmClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);

        // Writes the value captured at setup back onto the RewardData before the caller sees the
        // result.
        if (_productData != null)
        {
            _productData.Value = _oriValue;
        }

        if (OnConfirmPurchase != null)
            OnConfirmPurchase(TotalPurchaseAmount);
        // Closing also unsubscribes OnUserUpdate from player-info updates.
        OnClose();
    }

    public void OnBtnCancelClicked()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        // Cancel also writes back the captured Value but does not fire OnConfirmPurchase.
        if (_productData != null)
        {
            _productData.Value = _oriValue;
        }
        OnClose();
    }

}
