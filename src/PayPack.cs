/// <summary>
/// A mall package (MallPackageSetting), bought through mall/purchase_package.
/// </summary>
public class PayPack : Payable
{
    public override string API { get { return APIPath.PurchasePackage; } }
}
