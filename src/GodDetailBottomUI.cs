/// <summary>
/// Bottom panel of the god (companion) detail page; godId names the god it shows, empty when none.
/// </summary>
public class GodDetailBottomUI : DetailBottomUI
{
    public string godId = string.Empty;
}
