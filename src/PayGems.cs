/// <summary>
/// A gem item of the mall (MallItemSetting), bought through mall/purchase_gem.
/// </summary>
public class PayGems : Payable
{
    public override string API { get { return APIPath.PurchaseGem; } }
}
