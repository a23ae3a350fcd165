using System.Collections.Generic;

/// <summary>
/// Finds banned words in a text (player names, chat). The word list comes from Config's ban rules.
/// </summary>
public class FilterHelper
{
    private static FilterHelper instance;
    private readonly HashSet<string> words = new HashSet<string>();
    private int minLength = int.MaxValue;
    private int maxLength;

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

    /// <summary>Replaces the word list; empty entries are skipped.</summary>
    public void InitDictionary(string[] badWords)
    {
        words.Clear();
        minLength = int.MaxValue;
        maxLength = 0;
        foreach (string word in badWords)
        {
            if (string.IsNullOrEmpty(word))
            {
                continue;
            }
            words.Add(word);
            if (word.Length < minLength) minLength = word.Length;
            if (word.Length > maxLength) maxLength = word.Length;
        }
    }

    /// <summary>True when any banned word occurs in text at or after startIndex.</summary>
    public bool CheckBadWord(string text, int startIndex)
    {
        if (string.IsNullOrEmpty(text) || words.Count == 0)
        {
            return false;
        }
        for (int i = System.Math.Max(0, startIndex); i < text.Length; i++)
        {
            for (int len = minLength; len <= maxLength && i + len <= text.Length; len++)
            {
                if (words.Contains(text.Substring(i, len)))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
