/// <summary>
/// Finds banned words in a text (player names, chat). The word list comes from Config's ban rules
/// and is kept as a WordNode tree; spaces and punctuation between a word's letters do not hide it.
/// </summary>
public class FilterHelper
{
    private static FilterHelper instance;
    private WordNode root = new WordNode();

    public static FilterHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FilterHelper();
            }
            return instance;
        }
    }

    /// <summary>Replaces the word list; empty entries add nothing.</summary>
    public void InitDictionary(string[] badWords)
    {
        root = new WordNode();
        foreach (string word in badWords)
        {
            if (word != null)
            {
                root.Add(word);
            }
        }
    }

    static bool IsSpecialSymbol(char c)
    {
        return char.IsWhiteSpace(c) || char.IsPunctuation(c);
    }

    /// <summary>True when any banned word starts in text at or after startIndex.</summary>
    public bool CheckBadWord(string text, int startIndex)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        for (int i = System.Math.Max(0, startIndex); i < text.Length; i++)
        {
            if (root.checkAndGetEndIndex(text, i, IsSpecialSymbol) >= 0)
            {
                return true;
            }
        }
        return false;
    }
}
