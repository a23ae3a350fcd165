/// <summary>
/// NGUI colour codes (rrggbb) for Converter.ColorString: WHITE, REGULAR_TEXT (the dark brown of
/// normal costs), LIGHT_RED (a cost the player cannot pay, a warning) and LIGHT_GREEN (a gain, a
/// running timer).
/// </summary>
public static class EColor
{
    public const string WHITE = "FFFFFF";
    public const string REGULAR_TEXT = "320909";
    public const string LIGHT_RED = "FF2F2F";
    public const string LIGHT_GREEN = "04FE00";
}
