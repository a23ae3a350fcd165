/// <summary>
/// One game currency of the server's currency settings.
/// </summary>
public class GameCurrencySetting
{
    public string description = "";
}
