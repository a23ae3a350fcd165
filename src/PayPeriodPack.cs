/// <summary>
/// A daily, weekly or monthly package (MallPeriodPackageSetting), bought through
/// mall/period_package/purchase.
/// </summary>
public class PayPeriodPack : Payable
{
    public override string API { get { return APIPath.PurchasePeriodPackage; } }
}
