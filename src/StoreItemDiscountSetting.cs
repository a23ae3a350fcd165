/// <summary>
/// A discount on one store item.
/// </summary>
public class StoreItemDiscountSetting
{
}
