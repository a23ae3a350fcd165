/// <summary>
/// The game server's name for the pay-center channel (the platform payment that TORVATRAPaykit
/// runs): it is the purchase_type of that channel's claims and the iap_paycenter route prefix.
/// </summary>
public static class PayCenterHelper
{
    public const string PayCode = "paycenter";

    public static string GetPaymentPurchasePayCode()
    {
        return PayCode;
    }
}
