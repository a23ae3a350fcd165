using UnityEngine;

/// <summary>
/// The player's preset chat phrases, kept in PlayerPrefs by slot; an unset slot gives the
/// localized default phrase.
/// </summary>
public static class ChatSystemConfig
{
    const string Key = "ChatTemplate_";

    public static string loadTemplateString(int id, ChatTemplateDisplayController.TemplateMode mode)
    {
        string key = Key + mode + "_" + id;
        if (PlayerPrefs.HasKey(key)) return PlayerPrefs.GetString(key);
        return Localization.Get("ChatTemplate_" + mode + "_" + id);
    }

    public static void saveTemplateString(int id, string text)
    {
        PlayerPrefs.SetString(Key + ChatTemplateDisplayController.TemplateMode.PresetMsg + "_" + id, text);
        PlayerPrefs.Save();
    }
}
