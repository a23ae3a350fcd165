/// <summary>
/// Base of the pages opened inside the guild (altar, buildings).
/// </summary>
public abstract class GuildSubPage : PageControllerBase
{
}
