/// <summary>
/// One goods entry of a points shop (PVP tower, death match).
/// </summary>
public class ShopItemData
{
}
