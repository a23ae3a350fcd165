/// <summary>
/// One package of the mall.
/// </summary>
public class MallPackageSetting
{
}
