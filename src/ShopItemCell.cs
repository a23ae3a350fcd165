using UnityEngine;

/// <summary>
/// One goods cell of a point shop (PvP tower, events, carnival): the reward icon and name, the
/// price (the discounted price when a discount is set, with the old price struck beside it) and
/// the stock left; a sold-out cover once the stock is gone. A tap hands the cell and its goods to
/// onClickCallBack, which runs the purchase.
/// </summary>
public class ShopItemCell : MonoBehaviour
{
    public delegate void ClickDelegate(ShopItemCell cell, ShopItemData data);

    public ClickDelegate onClickCallBack;

    public RewardIconController rewardIcon;
    public UILabel nameLabel;
    public UILabel priceLabel;
    public UILabel oriPriceLabel;
    public UILabel amountLabel;
    public GameObject soldOut;

    private ShopItemData data;

    public ShopItemData Data
    {
        get { return data; }
    }

    public void SetData(ShopItemData data)
    {
        this.data = data;
        if (data == null)
        {
            gameObject.SetActive(false);
            return;
        }
        rewardIcon.SetupRewardData(data.rewardData);
        nameLabel.text = string.IsNullOrEmpty(data.assetName) ? Converter.GetAssetName(data.rewardData.RewardType, data.rewardData.AssetId) : data.assetName;
        bool discounted = data.discount > 0;
        priceLabel.text = ((int)(discounted ? data.discountPrice : data.price)).ToString();
        oriPriceLabel.gameObject.SetActive(discounted);
        oriPriceLabel.text = ((int)data.price).ToString();
        // A limit of zero or less is no limit: no count shown, never sold out.
        amountLabel.text = data.limit > 0 ? data.currentAmount + "/" + data.limit : data.currentAmount.ToString();
        amountLabel.gameObject.SetActive(data.limit > 0);
        soldOut.SetActive(data.limit > 0 && data.currentAmount <= 0);
    }

    public void OnClick()
    {
        if (data == null)
        {
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        if (onClickCallBack != null)
        {
            onClickCallBack(this, data);
        }
    }
}
