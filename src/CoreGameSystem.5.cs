/*
 * Turns data-driven skill effect descriptors (EffectProperty_v2) into battle effects for this
 * partial class. Most skills come as an overload pair. The (pet, pp) form picks the affected pets
 * through SC_FindTargets, using the faction, characteristic, property and clan IDs in pp. The
 * (pet, pp, target) form builds one buff or status object for a selected pet, usually timed
 * through SetTiming from an AffectValues/AffectUnits pair. Other skills change the board directly,
 * either converting runes through SC_RuneSR and the swap helpers or converting whole columns of
 * _tiles. The pp lists are read at fixed indexes without count checks, so each skill's data must
 * supply every entry its method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>
    /// 技能[神佑 - 轮回之壤]
    /// </summary>
    protected List<Pet> SAC14(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Targets from two separate filter sets are merged into one list through AddUnqiue, so
        // each of the four filter lists in pp needs at least two entries.
        List<Pet> list = new List<Pet>();

        int faction1 = pp.AffectFactions[0].ID;
        int characteristic1 = pp.AffectCharacteristics[0].ID;
        int property1 = pp.AffectPropertys[0].ID;
        int clan1 = pp.AffectClans[0].ID;
        list.AddUnqiue(SC_FindTargets(pet, faction1, characteristic1, property1, clan1, true));

        // The second filter set reads index 1 of the same lists used at index 0 above.
        int faction2 = pp.AffectFactions[1].ID;
        int characteristic2 = pp.AffectCharacteristics[1].ID;
        int property2 = pp.AffectPropertys[1].ID;
        int clan2 = pp.AffectClans[1].ID;
        list.AddUnqiue(SC_FindTargets(pet, faction2, characteristic2, property2, clan2, true));

        return list;
    }
    /// <summary>
    /// 技能[神佑 - 轮回之壤]
    /// </summary>
    protected GameEngine_Pet.Skill.StatusLimit SAC14(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // Timing comes from the second value/unit pair. Mathf.FloorToInt rounds down, so 2.9 gives
        // 2 and -0.5 gives -1.
        int timingRemain = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int timingUnit = (int)pp.AffectUnits[1].ID;

        int buffId = pp.AffectBuffs[0].ID;
        float value = (float)pp.AffectValues[0].Value;
        int valueUnit = pp.AffectUnits[0].ID;

        // BuffFromID builds the status from the first value/unit pair. When it yields null,
        // nothing is configured and null goes back to the caller, which must handle it.
        GameEngine_Pet.Skill.StatusLimit buff = BuffFromID(pet, target, buffId, value, valueUnit);
        if (buff != null)
        {
            buff.SetTiming(timingRemain, timingUnit);

            // affectId records which buff ID produced this status.
            buff.affectId = buffId;
            buff.isEffect = true;
        }

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 弧光域]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffDropBlocks SAC17(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Uses the same layout as SAC14 for timing: the second pair sets duration, and the two
        // rune entries give the source and destination rune.
        int timingRemain = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int timingUnit = (int)pp.AffectUnits[1].ID;

        int changeFrom = pp.AffectRunes[0].ID;
        int changeTo = pp.AffectRunes[1].ID;

        // The Basic variant has no percent field, unlike the Chance variant built in SAC27.
        GameEngine_Pet.Skill.BuffDropBlocks.Basic buff = new GameEngine_Pet.Skill.BuffDropBlocks.Basic();
        buff.SetTiming(timingRemain, timingUnit);

        buff.isEffect = true;

        buff.changeFrom = changeFrom;
        buff.changeTo = changeTo;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 才智的操纵]
    /// </summary>
    protected List<Pet> SAC18(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        List<Pet> list = new List<Pet>();

        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        // Passes 0 as clan, so AffectClans is never read for this skill.
        list.AddUnqiue(SC_FindTargets(pet, faction, characteristic, property, 0, true));

        return list;
    }
    /// <summary>
    /// 技能[神佑 - 才智的操纵]
    /// </summary>
    protected GameEngine_Pet.Skill.TransAbility SAC18(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // Neither pet nor target affects the result; the buff depends only on pp.
        int timingRemain = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int timingUnit = (int)pp.AffectUnits[1].ID;

        // IDs from AffectAbilityValues are cast straight to BuffAbility.Which. C# enum casts do
        // not check range, so an undefined ID is stored as it is.
        int transfromFrom = pp.AffectAbilityValues[0].ID;
        int transfromTo = pp.AffectAbilityValues[1].ID;

        GameEngine_Pet.Skill.TransAbility.Transfer buff = new GameEngine_Pet.Skill.TransAbility.Transfer();
        buff.SetTiming(timingRemain, timingUnit);

        buff.from = (GameEngine_Pet.Skill.BuffAbility.Which)transfromFrom;
        buff.to = (GameEngine_Pet.Skill.BuffAbility.Which)transfromTo;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 法则的裁决]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffBlockExchange.Buff19 SAC19(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Only a count and two rune IDs are used. No SetTiming call is made; the buff is bound to
        // SkillConditionUnit.Battle through its when field instead.
        int howMany = Mathf.FloorToInt((float)pp.AffectValues[0].Value);

        int blockFrom = pp.AffectRunes[0].ID;
        int blockTo = pp.AffectRunes[1].ID;

        return new GameEngine_Pet.Skill.BuffBlockExchange.Buff19()
        {
            when = SkillConditionUnit.Battle,
            howMany = howMany,

            blockFrom = blockFrom,
            blockTo = blockTo,
        };
    }
    /// <summary>
    /// 技能[神佑 - 秘力的奇迹]
    /// </summary>
    protected List<Pet> SAC20(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 秘力的奇迹]
    /// </summary>
    protected BuffExtraAccept SAC20(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // Duration comes from the first value and is always counted in rounds, whatever
        // AffectUnits holds.
        int timingRemain = Mathf.FloorToInt((float)pp.AffectValues[0].Value);

        // Indexes 1 and 2 of AffectPropertys hold the accepted runes; index 0 is used by the
        // target filter in the other overload.
        int rune1 = pp.AffectPropertys[1].ID;
        int rune2 = pp.AffectPropertys[2].ID;

        List<BlockType> runeList = new List<BlockType>();

        // These initial values are always replaced, because SC_AcceptRunes must assign its out
        // argument before returning.
        string desc1 = string.Empty;
        string desc2 = string.Empty;

        runeList.AddUnqiue(SC_AcceptRunes(rune1, out desc1));
        runeList.AddUnqiue(SC_AcceptRunes(rune2, out desc2));

        BuffExtraAccept buff = new BuffExtraAccept();
        buff.SetTiming(timingRemain, SkillConditionUnit.Round);

        buff.SetAccept(runeList);

        // The two descriptions fill the "rune_accept2" localization template in call order.
        buff.runeDesc = Localization.Format("rune_accept2", desc1, desc2);

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected List<Pet> SAC21(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffChaseAttack SAC21(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // An (int) cast truncates toward zero, unlike the Mathf.FloorToInt used elsewhere. For 2.7
        // both give 2, but for -2.7 this gives -2 while FloorToInt gives -3.
        int timingRemain = (int)(float)pp.AffectValues[1].Value;
        // The ID read from AffectUnits[0] goes into SetTiming's second argument, the position
        // other skills use for a time unit.
        int times = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.Buff21 buff = new GameEngine_Pet.Skill.Buff21();
        buff.SetTiming(timingRemain, times);

        // The chase damage keeps the raw first value, with no unit applied.
        buff.chaseDamage = pp.AffectValues[0].Value;

        // hitTimes always starts at 1, independent of pp.
        buff.hitTimes.Value = 1;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 空间的扭曲]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffBlockExtra SAC22(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Unlike most skills, the first value/unit pair sets the timing here, and the second value
        // becomes the percent.
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.BuffBlockExtra buff = new GameEngine_Pet.Skill.BuffBlockExtra();
        buff.SetTiming(timingRemain, timingUnit);

        // PP_WhereR results are wrapped as SecretInt, and their Value is then cast to BlockType
        // for block and extra. So r1/r2 and block/extra hold the same numbers in two forms.
        buff.r1 = (SecretInt)this.PP_WhereR(pp, 0, 1);
        buff.r2 = (SecretInt)this.PP_WhereR(pp, 1, 2);

        buff.block = (BlockType)buff.r1.Value;
        buff.extra = (BlockType)buff.r2.Value;

        buff.percent = pp.AffectValues[1].Value;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected List<Pet> SAC23(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected GameEngine_Pet.Skill.TransAbility SAC23(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // Skills 23 to 26 share one shape: the first value/unit pair sets timing, and the ability
        // directions are fixed in code instead of read from AffectAbilityValues. 23 and 25 move
        // Recovery into Attack, while 24 and 26 do the reverse.
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        // SAC23 and SAC24 build a Transfer; SAC25 and SAC26 build a Stacked buff with the same
        // directions.
        GameEngine_Pet.Skill.TransAbility.Transfer buff = new GameEngine_Pet.Skill.TransAbility.Transfer();
        buff.SetTiming(timingRemain, timingUnit);

        buff.from = GameEngine_Pet.Skill.BuffAbility.Which.Recovery;
        buff.to = GameEngine_Pet.Skill.BuffAbility.Which.Attack;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected List<Pet> SAC24(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected GameEngine_Pet.Skill.TransAbility SAC24(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.TransAbility.Transfer buff = new GameEngine_Pet.Skill.TransAbility.Transfer();
        buff.SetTiming(timingRemain, timingUnit);

        // Mirror of SAC23: Attack flows into Recovery.
        buff.from = GameEngine_Pet.Skill.BuffAbility.Which.Attack;
        buff.to = GameEngine_Pet.Skill.BuffAbility.Which.Recovery;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected List<Pet> SAC25(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected GameEngine_Pet.Skill.TransAbility SAC25(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        // The Stacked variant, with the same Recovery-to-Attack direction as SAC23.
        GameEngine_Pet.Skill.TransAbility.Stacked buff = new GameEngine_Pet.Skill.TransAbility.Stacked();
        buff.SetTiming(timingRemain, timingUnit);

        buff.from = GameEngine_Pet.Skill.BuffAbility.Which.Recovery;
        buff.to = GameEngine_Pet.Skill.BuffAbility.Which.Attack;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected List<Pet> SAC26(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 神圣的战意]
    /// </summary>
    protected GameEngine_Pet.Skill.TransAbility SAC26(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        // The Stacked counterpart of SAC24.
        GameEngine_Pet.Skill.TransAbility.Stacked buff = new GameEngine_Pet.Skill.TransAbility.Stacked();
        buff.SetTiming(timingRemain, timingUnit);

        buff.from = GameEngine_Pet.Skill.BuffAbility.Which.Attack;
        buff.to = GameEngine_Pet.Skill.BuffAbility.Which.Recovery;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 死亡的步舞]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffDropBlocks SAC27(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Unlike SAC17, timing comes from the first pair, and the second value is used as the
        // conversion percent.
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.BuffDropBlocks.Chance buff = new GameEngine_Pet.Skill.BuffDropBlocks.Chance();
        buff.SetTiming(timingRemain, timingUnit);

        buff.changeFrom = pp.AffectRunes[0].ID;
        buff.changeTo = pp.AffectRunes[1].ID;
        buff.percent = pp.AffectValues[1].Value;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 血月]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff29 SAC29(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int timingRemain = (int)(float)pp.AffectValues[0].Value;
        int timingUnit = pp.AffectUnits[0].ID;

        // The second value is truncated to an int before being wrapped as SecretInt.
        int extra = (int)(float)pp.AffectValues[1].Value;

        GameEngine_Pet.Skill.Buff29 buff = new GameEngine_Pet.Skill.Buff29();
        buff.SetTiming(timingRemain, timingUnit);
        buff.extra = (SecretInt)extra;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 变化占领]
    /// </summary>
    protected bool SAC30(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // playerAction selects the branch below. Any value other than 1 or 2 changes nothing and
        // returns false.
        int playerAction = pp.AffectPlayerActions[0].ID;

        int howMany = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        // The unit read here is not used by the swap calls below.
        int timingUnit = pp.AffectUnits[0].ID;

        int srFrom = pp.AffectRunes[0].ID;
        int srTo = pp.AffectRunes[1].ID;

        // The candidate blocks are the board runes matching srFrom.
        List<Block> blocks = this.SC_RunesInBoard(srFrom, true);

        // If SC_RuneSR maps the destination rune to NONE, the method returns before any board
        // change.
        BlockType toCast = SC_RuneSR(srTo);
        if (toCast == BlockType.NONE)
        {
            return false;
        }

        // Blocks already of the destination type are dropped, so none of the howMany swaps is
        // spent on a block that would not change.
        blocks.RemoveAll(b => b._type == (int)toCast);

        bool uiLocked = false;

        // Enemy pets always take the automatic branch, whatever pp specifies.
        if (pet.IsEnemy)
        {
            playerAction = 2;
        }

        // The manual branch returns the result of SC_RuneSwap. The automatic branch always reports
        // true once SC_RuneSwapAuto has run.
        if (playerAction == 1)
        {
            // 手动
            uiLocked = this.SC_RuneSwap(pet, blocks, howMany, toCast);
        }
        else if (playerAction == 2)
        {
            // 自动
            this.SC_RuneSwapAuto(pet, blocks, howMany, toCast, false);
            uiLocked = true;
        }

        return uiLocked;
    }
    /// <summary>
    /// 技能[神佑 - 移圆方变]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffBlockExchange.Round SAC31(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int playerAction = pp.AffectPlayerActions[0].ID;

        // howMany and the two rune IDs are only stored on the buff; no swap happens when this
        // method runs.
        int howMany = Mathf.FloorToInt((float)pp.AffectValues[0].Value);

        int srFrom = pp.AffectRunes[0].ID;
        int srTo = pp.AffectRunes[1].ID;

        // Duration comes from the second value/unit pair.
        int timingRemain = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int timingUnit = pp.AffectUnits[1].ID;

        GameEngine_Pet.Skill.BuffBlockExchange.Round buff = new GameEngine_Pet.Skill.BuffBlockExchange.Round();
        buff.SetTiming(timingRemain, timingUnit);

        buff.howMany = howMany;
        buff.blockFrom = srFrom;
        buff.blockTo = srTo;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 蒸腾的脉络]
    /// </summary>
    protected bool SAC32(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // The value is 1-based. Subtracting 1 gives a 0-based offset, which is passed on as column
        // 6 minus the offset, counting from the last column: value 1 gives column 6, value 7 gives
        // column 0.
        int howMany = (int)(float)pp.AffectValues[0].Value - 1;
        int srFrom = pp.AffectRunes[0].ID;

        // If SC_RuneSR maps the rune to NONE, the method returns false without touching the board.
        BlockType which = SC_RuneSR(srFrom);

        if (which == BlockType.NONE)
        {
            return false;
        }

        return SAC32(pet, 6 - howMany, which);
    }
    /// <summary>
    /// 技能[神佑 - 蒸腾的脉络]
    /// </summary>
    protected bool SAC32(Pet pet, int col, BlockType type)
    {
        // Gathers the non-null blocks in rows 0 to 4 of one column of _tiles.
        List<Block> blocks = new List<Block>();

        // A column outside 0 to 6 gives an empty list and a false result instead of an index
        // error.
        if (col >= 0 && col < 7)
        {
            for (int i = 0; i < 5; i++)
            {
                Block b = _tiles[col, i];
                if (b != null)
                {
                    blocks.Add(b);
                }
            }
        }

        // 5 matches the most blocks this loop can collect, so every collected block is offered for
        // conversion to type.
        if (blocks.Count > 0)
        {
            this.SC_RuneSwapAuto(pet, blocks, 5, type, false);
        }

        // True exactly when the column held at least one block.
        return blocks.Count > 0;
    }
    /// <summary>
    /// 技能[神佑 - 竖峰冲锋]
    /// </summary>
    protected bool SAC33(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Uses the same 1-based value as SAC32 but counts from the first column: value 1 gives
        // column 0, value 7 gives column 6.
        int howMany = (int)(float)pp.AffectValues[0].Value - 1;
        int srFrom = pp.AffectRunes[0].ID;

        BlockType which = SC_RuneSR(srFrom);

        if (which == BlockType.NONE)
        {
            return false;
        }

        // Reuses the column overload of SAC32 to do the conversion.
        return SAC32(pet, howMany, which);
    }
    /// <summary>
    /// 技能[神佑 - 横峰风暴]
    /// </summary>
    protected bool SAC34(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int howMany = (int)(float)pp.AffectValues[0].Value - 1;
        int srFrom = pp.AffectRunes[0].ID;

        BlockType which = SC_RuneSR(srFrom);

        if (which == BlockType.NONE)
        {
            return false;
        }

        // The non-short-circuit | makes both columns run even when the first succeeds. Value 1
        // converts columns 0 and 6; value 4 gives offset 3 and converts column 3 twice.
        return SAC32(pet, howMany, which) | SAC32(pet, 6 - howMany, which);
    }
    /// <summary>
    /// 技能[神佑 - 元素蜕变]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff35 SAC35(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Duration pairs the second value with the first unit, and the first value becomes the
        // heal amount.
        int timingRemain = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int timingUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.Buff35 buff = new GameEngine_Pet.Skill.Buff35();
        buff.SetTiming(timingRemain, timingUnit);

        buff.heal = pp.AffectValues[0].Value;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 觉醒余焰]
    /// </summary>
    protected IEnumerable<Pet> SAC36(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;

        // The filter lists are read only once enumeration has started.
        List<Pet> list = SC_FindTargets(pet, faction, characteristic, property, clan, true);
        // This method is an iterator, so nothing runs, not even SC_FindTargets, until the caller
        // enumerates it. Each new enumeration repeats the search.
        foreach (Pet p in list)
        {
            // Pets that already carry a Buff36 are skipped, so the effect never lands twice on one
            // pet.
            if (!p.AnyBuff<GameEngine_Pet.Skill.Buff36>(true, true, true, null))
            {
                yield return p;
            }
        }
    }
    /// <summary>
    /// 技能[神佑 - 觉醒余焰]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff36 SAC36(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // The same number sets both the remaining timing (with unit 4) and the buff's own delay
        // field.
        int delay = (int)(float)pp.AffectValues[0].Value;

        GameEngine_Pet.Skill.Buff36 buff = new GameEngine_Pet.Skill.Buff36();
        buff.SetTiming(delay, 4);
        buff.delay.Value = delay;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 返回月光]
    /// </summary>
    protected IEnumerable<Pet> SAC37(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;

        // Faction 1 and characteristic 2 are fixed here; only property and clan come from pp.
        List<Pet> list = SC_FindTargets(pet, 1, 2, property, clan, true);
        foreach (Pet p in list)
        {
            // The caster itself is excluded by reference comparison.
            if (p == pet)
            {
                continue;
            }

            // Pets already holding a Buff37 are skipped.
            if (!p.AnyBuff<GameEngine_Pet.Skill.Buff37>(true, true, true, null))
            {
                yield return p;
            }
        }
    }
    /// <summary>
    /// 技能[神佑 - 返回月光]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff37 SAC37(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int round = (int)(float)pp.AffectValues[0].Value;

        GameEngine_Pet.Skill.Buff37 buff = new GameEngine_Pet.Skill.Buff37();
        // Timing is fixed at 1 in unit 4, and the configured round count is stored separately in
        // buff.round.
        buff.SetTiming(1, 4);
        buff.round.Value = round;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 烈炎的导火索]
    /// </summary>
    protected List<Pet> SAC38(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 星海引力]
    /// </summary>
    protected List<Pet> SAC39(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;
        int clan = pp.AffectClans[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 星海引力]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff39 SAC39A(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // Timing is read through PP_WhereV and PP_WhereU at index 1 rather than by direct
        // indexing. The value and unit at index 0 are stored on the buff as v and u.
        int timingRemain = (int)PP_WhereV(pp, 1, 1f);
        int timingUnit = PP_WhereU(pp, 1, 4);

        GameEngine_Pet.Skill.Buff39 buff = new GameEngine_Pet.Skill.Buff39();
        buff.SetTiming(timingRemain, timingUnit);

        buff.v = pp.AffectValues[0].Value;
        buff.u = (SecretInt)pp.AffectUnits[0].ID;

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 星海引力]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffPositive.NoDamage SAC39B(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int timingRemain = (int)PP_WhereV(pp, 1, 1f);
        int timingUnit = PP_WhereU(pp, 1, 4);

        // Uses the same timing as SAC39A and needs no other setup.
        GameEngine_Pet.Skill.BuffPositive.NoDamage.Both buff = new GameEngine_Pet.Skill.BuffPositive.NoDamage.Both();
        buff.SetTiming(timingRemain, timingUnit);

        return buff;
    }
    /// <summary>
    /// 技能[神佑 - 收集夕阳]
    /// </summary>
    protected List<Pet> SAC40(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;

        // Passes 0 as clan, so AffectClans is not read.
        return SC_FindTargets(pet, faction, characteristic, property, 0, true);
    }
    /// <summary>
    /// 技能[神佑 - 收集夕阳]
    /// </summary>
    protected int SAC40(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // The first value is the chance threshold and the second is how many buffs to remove.
        int ppChance = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        int ppCount = Mathf.FloorToInt((float)pp.AffectValues[1].Value);

        // 为了增加随机性
        int round = (int)this.Mode.moveTotal * (int)this.Mode.PlayerHP * 7 % 100;

        // round is derived from game state, not from _arcR. With moveTotal 3 and PlayerHP 50 it is
        // 3*50*7 = 1050, and 1050 % 100 = 50, so the branch runs only when ppChance is above 50. A
        // ppCount of 0 or less always skips the branch.
        if (round < ppChance && ppCount > 0)
        {
            List<GameEngine_Pet.Skill.Status_Buff> buffs = new List<GameEngine_Pet.Skill.Status_Buff>();

            // When the target holds a Buff155, only Buff155 instances become candidates.
            // Otherwise, every returned status buff not flagged couldNotRemoveBySkill is a
            // candidate.
            bool addPositive = target.AnyBuff<GameEngine_Pet.Skill.Buff155>(true, true, true, null);

            foreach (GameEngine_Pet.Skill.Status_Buff sbuff in target.GetAllBuffs<GameEngine_Pet.Skill.Status_Buff>(false, true, false))
            {
                if (addPositive)
                {
                    if (sbuff is GameEngine_Pet.Skill.Buff155)
                    {
                        buffs.Add(sbuff);
                    }
                }
                else if (!sbuff.couldNotRemoveBySkill)
                {
                    buffs.Add(sbuff);
                }
            }

            int index;

            // Each pass picks a random candidate and takes it out of the pool, so no buff is
            // chosen twice. The loop stops early when candidates run out: ppCount 3 with 2
            // candidates ends just those two.
            for (int i = 0; i < ppCount && buffs.Count > 0; i++)
            {
                index = _arcR.Next(buffs.Count, RandomTable.RT_KEY_AFFECT);

                GameEngine_Pet.Skill.Status_Buff bToBroken = buffs[index];

                // The buff is only marked here, and StatusLimit buffs also get zero remaining
                // time. Actual removal happens in RemoveEndedBuffs after the loop.
                bToBroken.isEnd = true;
                if (bToBroken is GameEngine_Pet.Skill.StatusLimit)
                {
                    ((GameEngine_Pet.Skill.StatusLimit)bToBroken).SetRemain(0);
                }

                buffs.RemoveAt(index);
            }

            target.RemoveEndedBuffs();
        }

        // ppCount is returned whether or not the chance check passed or any buff was removed.
        return ppCount;
    }
    /// <summary>
    /// 技能[神佑 - 混沌的低语]
    /// </summary>
    protected List<Pet> SAC41(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int clan = pp.AffectClans[0].ID;
        int property = pp.AffectPropertys[0].ID;
        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 混沌的低语]
    /// </summary>
    protected int SAC41(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // Delegates to SAC40 unchanged, so this skill's pp must follow SAC40's value layout.
        return this.SAC40(pet, pp, target);
    }

    /// <summary>
    /// 技能[神佑 - 护盾击破]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffPositive.ShieldBreaker SAC42(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // The count is passed as the remaining amount to SetTiming.
        int howMany = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        int timingUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo.Breaker buff = new GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo.Breaker();
        buff.SetTiming(howMany, timingUnit);

        return buff;
    }

    /// <summary>
    /// 技能[神佑 - 毁灭龙息]
    /// </summary>
    protected List<Pet> SAC43(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int clan = pp.AffectClans[0].ID;
        int property = pp.AffectPropertys[0].ID;

        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 毁灭龙息]
    /// </summary>
    protected GameEngine_Pet.Skill.StatusLimit SAC43(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int buffId = pp.AffectBuffs[0].ID;
        int ablilityType = pp.AffectAbilityValues[0].ID;
        float value = (float)pp.AffectValues[0].Value;
        int valueUnit = pp.AffectUnits[0].ID;

        // The as cast turns any non-DOT status from BuffFromID into null, and that null is
        // returned as is.
        GameEngine_Pet.Skill.DOT status = BuffFromID(pet, target, buffId, value, valueUnit) as GameEngine_Pet.Skill.DOT;
        if (status != null)
        {
            status.whichAbility = (GameEngine_Pet.Skill.BuffAbility.Which)ablilityType;
            // CalcDamage receives the caster in both pet positions, whereas SAC44 passes the
            // target as the second one.
            status.damage = status.CalcDamage(pet, pet, value, valueUnit);

            // Timing is set last, from the floored second value with unit 4.
            status.SetTiming(Mathf.FloorToInt((float)pp.AffectValues[1].Value), 4);
        }

        return status;
    }

    /// <summary>
    /// 技能[神佑 - 宿命的烙印]
    /// </summary>
    protected List<Pet> SAC44(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int clan = pp.AffectClans[0].ID;
        int property = pp.AffectPropertys[0].ID;

        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
    /// <summary>
    /// 技能[神佑 - 宿命的烙印]
    /// </summary>
    protected GameEngine_Pet.Skill.StatusLimit SAC44(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int buffId = pp.AffectBuffs[0].ID;
        int ablilityType = pp.AffectAbilityValues[0].ID;
        float value = (float)pp.AffectValues[0].Value;
        int valueUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.DOT status = BuffFromID(pet, target, buffId, value, valueUnit) as GameEngine_Pet.Skill.DOT;
        if (status != null)
        {
            status.whichAbility = (GameEngine_Pet.Skill.BuffAbility.Which)ablilityType;
            // Matches SAC43 except that CalcDamage receives the target as its second pet.
            status.damage = status.CalcDamage(pet, target, value, valueUnit);

            status.SetTiming(Mathf.FloorToInt((float)pp.AffectValues[1].Value), 4);
        }

        return status;
    }

    /// <summary>
    /// 技能[神佑 - 超时空战机]
    /// </summary>
    protected List<Pet> SAC45(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        // Uses a fixed filter of faction 1 and characteristic 2, with 0 for property and clan.
        return SC_FindTargets(pet, 1, 2, 0, 0, true);
    }
    /// <summary>
    /// 技能[神佑 - 超时空战机]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff45 SAC45(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target, Pet god)
    {
        int timingRemain = (int)PP_WhereV(pp, 0, 1f);

        // The buff is produced only while roundTotal is below the configured duration. With
        // duration 3 it is created in rounds 0 to 2, and null is returned from round 3 on.
        if ((int)this.Mode.roundTotal < timingRemain)
        {
            GameEngine_Pet.Skill.Buff45 buff = new GameEngine_Pet.Skill.Buff45();
            buff.SetTiming(timingRemain, SkillConditionUnit.Round);

            // base is taken from god's hp when the buff is built. v and u come from index 1
            // through PP_WhereV and PP_WhereU.
            buff.@base = (SecretFloat)god.Ability.hp;
            buff.v = (SecretFloat)PP_WhereV(pp, 1, 2f);
            buff.u = (SecretInt)PP_WhereU(pp, 1, 2);

            return buff;
        }

        return null;
    }
    /// <summary>
    /// 技能[神佑 - 命运缠绕]
    /// </summary>
    protected bool SAC46(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int nClan1 = pp.AffectClans[0].ID;
        int nClan2 = pp.AffectClans[1].ID;

        // True only when both clans have at least one match; the && skips the second search when
        // the first finds none.
        return SC_FindTargets(pet, 1, 2, 0, nClan1, true).Count > 0 && SC_FindTargets(pet, 1, 2, 0, nClan2, true).Count > 0;
    }
    /// <summary>
    /// 技能[神佑 - 命运缠绕]
    /// </summary>
    protected GameEngine_Pet.Skill.BuffAbility SAC46(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        int nAbility1 = pp.AffectAbilityValues[0].ID;
        int nAbility2 = pp.AffectAbilityValues[1].ID;
        SecretFloat value1 = pp.AffectValues[0].Value;
        SecretFloat value2 = pp.AffectValues[1].Value;
        int valueUnit1 = pp.AffectUnits[0].ID;
        int valueUnit2 = pp.AffectUnits[1].ID;

        // Two ability/value/unit triples go into one Buff46. No SetTiming call is made here.
        GameEngine_Pet.Skill.BuffAbility buff = new GameEngine_Pet.Skill.Buff46()
        {
            b1 = (GameEngine_Pet.Skill.BuffAbility.Which)nAbility1,
            b2 = (GameEngine_Pet.Skill.BuffAbility.Which)nAbility2,

            v1 = value1,
            v2 = value2,

            u1 = (SecretInt)valueUnit1,
            u2 = (SecretInt)valueUnit2
        };

        return buff;
    }

    /// <summary>
    /// 技能[神佑 - 七彩深渊]
    /// </summary>
    protected GameEngine_Pet.Skill.Buff47 SAC47(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp, Pet target)
    {
        // The rune ID is stored raw as a SecretInt, not converted through SC_RuneSR as the board
        // skills do.
        int howMany = (int)(float)pp.AffectValues[0].Value;
        int which = pp.AffectRunes[0].ID;

        SecretFloat value = pp.AffectValues[1].Value;
        int valueUnit = pp.AffectUnits[0].ID;

        GameEngine_Pet.Skill.Buff47 buff = new GameEngine_Pet.Skill.Buff47()
        {
            howmany = (SecretInt)howMany,
            which = (SecretInt)which,

            v = value,
            u = (SecretInt)valueUnit
        };

        return buff;
    }

    /// <summary>
    /// 技能[神佑 - 序空缭月]
    /// </summary>
    protected List<Pet> SAC50(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        // Passes 0 for both property and clan.
        return SC_FindTargets(pet, faction, characteristic, 0, 0, true);
    }
    /// <summary>
    /// 技能[神佑 - 序空缭月]
    /// </summary>
    protected float SAC50Heal(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int ability = pp.AffectAbilityValues[0].ID;

        float fValue = (float)pp.AffectValues[0].Value;

        int valueUnit = pp.AffectUnits[0].ID;

        // Uses characteristic index 1 with faction 1, while SAC50 uses index 0, so the heal base
        // can come from a different set of pets than the targets.
        int ctc = pp.AffectCharacteristics[1].ID;

        List<Pet> pets = SC_FindTargets(pet, 1, ctc, 0, 0, true);

        float abilityV = 0f;

        // Sums the chosen ability over the found pets; if no pets are found the sum stays 0.
        foreach (Pet p in pets)
        {
            abilityV += SC_PetAbility(p, ability, true);
        }

        // Unit 1 treats fValue as a percent, unit 2 as a multiplier and unit 3 as a flat amount;
        // any other unit gives 0. With abilities 200 and 300 and fValue 10, unit 1 gives 50, unit
        // 2 gives 5000 and unit 3 gives 10.
        if (valueUnit == 1)
        {
            return abilityV * (float)fValue / 100f;
        }
        else if (valueUnit == 2)
        {
            return abilityV * (float)fValue;
        }
        else if (valueUnit == 3)
        {
            return (float)fValue;
        }

        return 0f;
    }
    /// <summary>
    /// 技能[神佑 - 博采之钥]
    /// </summary>
    protected List<Pet> SAC51(Pet pet, GameEngine_Pet.Skill.EffectProperty_v2 pp)
    {
        int faction = pp.AffectFactions[0].ID;
        int characteristic = pp.AffectCharacteristics[0].ID;
        int property = pp.AffectPropertys[0].ID;

        // effect and effectUnit are read here but do not affect the returned list.
        int effect = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        int effectUnit = pp.AffectUnits[0].ID;

        // Clan is optional for this skill: with no AffectClans entry, the search uses 0 instead of
        // failing.
        int clan = 0;
        if (pp.AffectClans.Count > 0)
        {
            clan = pp.AffectClans[0].ID;
        }

        return SC_FindTargets(pet, faction, characteristic, property, clan, true);
    }
}
