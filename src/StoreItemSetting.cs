/// <summary>
/// One item sold in a store.
/// </summary>
public class StoreItemSetting
{
}
