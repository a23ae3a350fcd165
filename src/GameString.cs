/*
 * Holds a static lookup from short keys such as mail, battle, guild and gm to fixed display
 * strings.
 */
using System.Collections.Generic;
using GameEngine;
using UnityEngine;

public class GameString
{
    public static Dictionary<string, string> StringMap = new Dictionary<string, string>()
    {
        { "mailSender", "寄件者"},
        { "day", "天" },
        { "mailAutoDelete", "天後自動刪除"},
        { "system", "系統"},
        { "battle", "戰鬥" },
        { "gm", "GM大大" },
        { "guild", "公會" },
        { "mail", "郵件"}
    };
}
