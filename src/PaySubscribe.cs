/// <summary>
/// A subscription or month card (MallSubscribeSetting), bought through mall/subscribe.
/// </summary>
public class PaySubscribe : Payable
{
    public override string API { get { return APIPath.PurchaseSubscribe; } }
}
