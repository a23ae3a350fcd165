/// <summary>
/// One store of the server's store settings.
/// </summary>
public class StoreSetting
{
}
