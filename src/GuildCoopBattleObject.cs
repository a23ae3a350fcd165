/*
 * Extends the cooperation battle info with a raid end time read from "battle_end_time" and a boost
 * record. It also provides static helpers that turn a contribution score into a letter grade and
 * into a sprite name.
 */
using System;
using UnityEngine;

public class GuildCoopBattleObject : CooperationBattleInfo
{
    public enum RatingGrade
    {
        None = 0,
        D = 1,
        C = 2,
        B = 3,
        A = 4,
        S = 5,
        SS = 6
    }

    /// <summary>
    /// Equals 2600, the upper contribution threshold in RatingGradeFromContribution.
    /// </summary>
    public const int maxGradePoints = 200 * 13;

    public DateTime raidEndDate;
    internal GuildRaidSkillData boostData;

    /// <summary>
    /// Checks from the top down with strict comparisons: above 2600 is S, above 1950 is A, above
    /// 1300 is B, above 650 is C, above 0 is D, and 0 or below is None. For example, exactly 1950
    /// gives B, and 1951 gives A.
    /// </summary>
    public static RatingGrade RatingGradeFromContribution(int contribution)
    {
        if (contribution > maxGradePoints)
            return RatingGrade.S;
        if (contribution > 1950)
            return RatingGrade.A;
        if (contribution > 1300)
            return RatingGrade.B;
        if (contribution > 650)
            return RatingGrade.C;
        if (contribution > 0)
            return RatingGrade.D;
        return RatingGrade.None;
    }

    /// <summary>
    /// Maps the grade from RatingGradeFromContribution to a sprite name. For example, a
    /// contribution of 700 gives C and "petdetail_GradeC", and None gives "empty".
    /// </summary>
    public static string SpriteNameFromContribution(int contribution)
    {
        RatingGrade grade = RatingGradeFromContribution(contribution);
        if (grade == RatingGrade.SS)
            return "petdetail_GradeSS";
        if (grade == RatingGrade.S)
            return "petdetail_GradeS";
        if (grade == RatingGrade.A)
            return "petdetail_GradeA";
        if (grade == RatingGrade.B)
            return "petdetail_GradeB";
        if (grade == RatingGrade.C)
            return "petdetail_GradeC";
        if (grade == RatingGrade.D)
            return "petdetail_GradeD";
        return "empty";
    }

    public GuildCoopBattleObject(SimpleJSON.JSONNode battleJson) :
        base(battleJson)
    {
        // A missing node or the literal text "null" leaves raidEndDate at its default value. Text
        // that cannot be parsed sets it to DateTime.MinValue.
        SimpleJSON.JSONNode endNode = battleJson["battle_end_time"];
        if (endNode != null && !endNode.Value.Equals("null"))
        {
            if (!DateTime.TryParse(endNode.Value, out raidEndDate))
                raidEndDate = DateTime.MinValue;
        }
    }
}
