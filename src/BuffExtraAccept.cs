/*
 * A positive timed status that widens which rune types its pet attacks with. SetAccept stores the
 * rune list, IsAccept tests membership, and WriteFull adds the list to the buff's written form as
 * integer codes.
 */
using System;
using System.Collections.Generic;
using GameEngine_Pet.Skill;
using SimpleJSON;

/// <summary>
/// Lets its pet also attack with the runes given to SetAccept; runeDesc names them.
/// </summary>
[Serializable]
public class BuffExtraAccept : StatusLimit
{
    public string runeDesc = string.Empty;
    private List<BlockType> accepts = new List<BlockType>();

    public override void Setup(CoreGameSystem core, Pet pet, bool passive)
    {
        base.Setup(core, pet, passive);
        isPositive = true;
        isNegative = false;
        defaultIcon = "s3";
    }

    /// <summary>
    /// Lasts round rounds.
    /// </summary>
    public void SetTiming(int round)
    {
        SetTiming(round, SkillConditionUnit.Round);
    }

    public void SetAccept(List<BlockType> runes)
    {
        // The list is copied, so later edits by the caller don't change the buff. A null list
        // leaves it empty, and IsAccept is then false for every rune.
        accepts = runes != null ? new List<BlockType>(runes) : new List<BlockType>();
    }

    public bool IsAccept(BlockType rune)
    {
        return accepts.Contains(rune);
    }

    public override string GetDescription()
    {
        return runeDesc;
    }

    public override void WriteFull(BattleBuffWriter writer)
    {
        base.WriteFull(writer);
        JSONArray list = new JSONArray();
        foreach (BlockType r in accepts)
            list.Add(new JSONData((int)r));
        writer["accept"] = list;
    }
}
