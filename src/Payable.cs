/*
 * Something the player can buy through PayKit: the mall setting it comes from (id), what the
 * purchase screens show (name, desc, iconPath, price), the store's product id, the ad-tracking
 * values, and whether it costs real money (isPayCash). Each kind names the game-server route that
 * opens its order (API).
 */
public abstract class Payable
{
    public int id;
    public string name;
    public string desc;
    public float price;
    public string productId;
    public string iconPath;
    public bool isPayCash;
    public int currencyType;
    public string adjustTrackToken;
    public double adjustPrice;

    public abstract string API { get; }

    /// <summary>
    /// The item a pending purchase saved in PlayerPrefs stands for: product_type 2 is a package,
    /// 5 a subscription, 6 a period package and any other value a gem item (1), as the pay kits
    /// write them.
    /// </summary>
    public static Payable FromProductType(int productType, int settingId)
    {
        Payable item;
        switch (productType)
        {
            case 2: item = new PayPack(); break;
            case 5: item = new PaySubscribe(); break;
            case 6: item = new PayPeriodPack(); break;
            default: item = new PayGems(); break;
        }
        item.id = settingId;
        item.isPayCash = true;
        return item;
    }
}
