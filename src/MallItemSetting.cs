/// <summary>
/// One item of the mall (real-money shop).
/// </summary>
public class MallItemSetting
{
}
