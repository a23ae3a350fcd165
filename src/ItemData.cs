/// <summary>
/// Base information of one item kind, as the server's item settings give it.
/// </summary>
public class ItemData
{
}
