/// <summary>
/// One item of the mall (real-money shop).
/// </summary>
public class MallItemSetting
{
    /// <summary>Gems that buying this item gives.</summary>
    public int gems;
}
