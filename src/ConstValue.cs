/*
 * Holds shared game numbers and identifiers as static members. Most are const, so their values are
 * compiled into calling code; autoBattleMachineLoopLimit and defaultBlockSysColor are writable
 * statics read at run time.
 */
using UnityEngine;

public class ConstValue
{
    public static int autoBattleMachineLoopLimit = 1000; // 一場自動戰鬥不允許再一直死循環下去

    // 寵物上限
    public const int PetExpLevelLimit = 200;
    // 神獸上限
    public const int GodExpLevelLimit = 200;

    // 同屬性加成
    public const float SamePropertyAddition = 1.5f;

    public const float GodBreakthroughLimit = 4;

    public const float GodReligionLimit = 5;

    public const int UIContentOffset_TopBar = 111;
    public const int UIContentOffset_TopBarWithTitle = 182;
    public const int UIContentOffset_NavBar = 100;
    public const int UIContentOffset_NavBarWithBackBtn = 170;

    public static Color defaultBlockSysColor = Color.gray;

    /// <summary>
    /// 24 × 60 × 60 = 86400.
    /// </summary>
    public const int DAY_IN_SECONDS = 86400;

    public const int Pet_SuccinctPSkill_Cost_Whole = 8;
    public const int Pet_SuccinctPSkill_Cost_ValueOnly = 16;

    public const string DRAW_TICKET_ID = "4001006";
    public const string RAID_TICKET_ID = "9004004";


    public const int GlobalChatLevel = 20;

    public const string defaultBlockedAlertColor = "eb3b1e";
}
