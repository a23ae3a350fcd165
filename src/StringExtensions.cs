using System.Text.RegularExpressions;

/// <summary>
/// String helpers of the game, called as extension methods on texts from settings, sound names
/// and typed input.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// NGUI's BBCode tags: colours [rrggbb] / [rrggbbaa], [-], [b] [i] [u] [s] [sub] [sup] [c] and
    /// their closing tags, [url=...] and [/url].
    /// </summary>
    static readonly Regex BBCode = new Regex(@"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?(?:b|i|u|s|c|sub|sup)|url=[^\]]*|/url)\]");

    /// <summary>
    /// Drops every line break ('\r' and '\n'); "a\r\nb" gives "ab". Null stays null.
    /// </summary>
    public static string RemoveNewLine(this string s)
    {
        if (s == null)
            return null;
        return s.Replace("\r", string.Empty).Replace("\n", string.Empty);
    }

    /// <summary>
    /// Turns the written escape "\n" (a backslash and an n, as setting texts carry it) into a real
    /// line break, as the item descriptions do with Replace("\\n", "\n"). Null stays null.
    /// </summary>
    public static string ReplaceNewLine(this string s)
    {
        if (s == null)
            return null;
        return s.Replace("\\r\\n", "\n").Replace("\\n", "\n");
    }

    /// <summary>
    /// Strips NGUI's BBCode tags and keeps the text: "[ff0000]Fire[-] up" gives "Fire up".
    /// </summary>
    public static string RemoveBBCode(this string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;
        return BBCode.Replace(s, string.Empty);
    }
}
