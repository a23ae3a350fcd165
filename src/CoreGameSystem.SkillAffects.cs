/*
 * Turns skill effect data into targets, timed buffs and immediate board changes for
 * CoreGameSystem. Most skills come in pairs. A two-argument overload reads faction,
 * characteristic, property and clan filters and returns the pets found by SC_FindTargets. A
 * three-argument overload builds the buff for one of those targets. Every value is fetched by
 * indexing the parallel lists of EffectProperty_v2 (AffectValues, AffectUnits, AffectRunes and the
 * rest) with the skill's With enum, so a round count and its unit share one index. Board skills
 * act at once on the shared _tiles grid through the rune swap helpers, and the dispel skills flag
 * buffs as ended before calling RemoveEndedBuffs on the target.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using UniRx;


/*非遊戲回合計算*/
public partial class CoreGameSystem : UnityEngine.MonoBehaviour
{
	#region Skills
	/*技能*/

    /*Skill 17 :watching eyes: Buff: affects drop rune in x round for y, changes to type a*/
    protected BuffDropBlocks SAC17(Pet pet, EffectProperty_v2 pp)
    {
        // The round value is floored, so 2.9 gives 2, and the count and its unit are read at the
        // same Round index. Several later handlers cast with (int)(float) instead, which truncates
        // toward zero. The result is the same for positive values, but -1.5 gives -2 here and -1
        // there.
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill17.With.Round].Value);
        var atonce = pp.AffectUnits[(int)Skill17.With.Round].ID;
        var rfrom = pp.AffectRunes[(int)Skill17.With.From].ID;
        var rto = pp.AffectRunes[(int)Skill17.With.To].ID;

        // The Basic drop buff carries the from and to rune IDs exactly as read, and isEffect is
        // switched on before it is returned.
        BuffDropBlocks.Basic b = new BuffDropBlocks.Basic();
        b.SetTiming(rnd, atonce);
        b.isEffect = true;
        b.changeFrom = rfrom;
        b.changeTo = rto;
        return b;
    }

    /*Skill18 FindTargets*/
    protected List<Pet> SAC18(Pet pet, EffectProperty_v2 pp)
    {
        // The found pets are copied into a fresh list through AddUnqiue instead of being returned
        // directly, and unlike most finders here no clan filter is passed.
        var ret = new List<Pet>();

        var tf = pp.AffectFactions[(int)Skill18.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill18.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill18.With.PropertyTarget].ID;

        ret.AddUnqiue(SC_FindTargets(pet, tf, tc, tp));

        return ret;
    }

    /*Skill18 Transfer, from e to d*/
    protected TransAbility SAC18(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill18.With.Round].Value);
        var atonce = pp.AffectUnits[(int)Skill18.With.Round].ID;
        // The numeric IDs in AffectAbilityValues are cast straight to BuffAbility.Which, so the
        // data must use that enum's values.
        var efrom = pp.AffectAbilityValues[(int)Skill18.With.Effect_From].ID;
        var eto = pp.AffectAbilityValues[(int)Skill18.With.Effect_To].ID;

        TransAbility.Transfer tf = new TransAbility.Transfer();
        tf.SetTiming(rnd, atonce);
        tf.from = (BuffAbility.Which)efrom;
        tf.to = (BuffAbility.Which)eto;
        return tf;

    }

    /*Skill19 buff block exchange*/
    protected BuffBlockExchange.Buff19 SAC19(Pet pet, EffectProperty_v2 pp)
    {
        // The combo threshold is floored into howMany. No SetTiming call is made, and when is
        // fixed to SkillConditionUnit.Battle, so no round value is involved.
        var i = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill19.With.Combo].Value);
        var r1 = pp.AffectRunes[(int)Skill19.With.From].ID;
        var r2 = pp.AffectRunes[(int)Skill19.With.To].ID;
        return new BuffBlockExchange.Buff19()
        {
            when = SkillConditionUnit.Battle,
            howMany = i,
            blockFrom = r1,
            blockTo = r2
        };
    }

    /*Skill20 Targets*/
    protected List<Pet> SAC20(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill20.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill20.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill20.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill20.With.ClanTarget].ID;
        // Returns the SC_FindTargets list unchanged, filtered on all four of faction,
        // characteristic, property and clan.
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill 20 I can accept other rune*/
    protected BuffExtraAccept SAC20(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill20.With.Round].Value);
        // Both rune entries are read from AffectPropertys, not AffectRunes. SC_AcceptRunes expands
        // each one into the block types it allows and returns a text description through its out
        // string. Both sets are merged into one list via AddUnqiue.
        var sr = pp.AffectPropertys[(int)Skill20.With.Rune_1].ID;
        var hr = pp.AffectPropertys[(int)Skill20.With.Rune_2].ID;
        List<BlockType> acp = new List<BlockType>();
        var st = string.Empty;
        var ht = string.Empty;
        acp.AddUnqiue(SC_AcceptRunes(sr, out st));
        acp.AddUnqiue(SC_AcceptRunes(hr, out ht));

        var eb = new BuffExtraAccept();
        // Only a round count is passed to SetTiming, with no unit. The description joins both rune
        // texts through the rune_accept2 key, in the order Rune_1 then Rune_2.
        eb.SetTiming(rnd);
        eb.SetAccept(acp);
        eb.runeDesc = Localization.Format("rune_accept2", st, ht);
        return eb;

    }

    /*Skill21*/
    protected List<Pet> SAC21(Pet pet, EffectProperty_v2 pp)
    {
		var tf = pp.AffectFactions[(int)Skill21.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill21.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill21.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill21.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill21 Attributed*/
    protected BuffChaseAttack SAC21(Pet pet, EffectProperty_v2 pp, Pet target)
    {
		// Round and unit are read from fixed positions 1 and 0 rather than through Skill21.With,
		// while the damage uses BuffChaseAttack.With.Damage, so these positions must stay aligned
		// with the data layout.
		var rnd = (int)(float)pp.AffectValues[1].Value;
        var atonce = pp.AffectUnits[0].ID;

        Buff21 b = new Buff21();
        b.SetTiming(rnd, atonce);
        b.chaseDamage = pp.AffectValues[(int)BuffChaseAttack.With.Damage].Value;
        // The chase is set to a single hit whatever the data holds.
        b.hitTimes.Value = 1;
        return b;
    }

    /*Skill22 Buff for Count Luck*/
    protected BuffBlockExtra SAC22(Pet pet, EffectProperty_v2 pp)
    {
        var rnd = (int)(float)pp.AffectValues[(int)Skill22.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill22.With.Round].ID;

        BuffBlockExtra b = new BuffBlockExtra();
        b.SetTiming(rnd, atonce);
        // PP_WhereR supplies r1 and r2, with 1 and 2 passed as its last arguments. The block and
        // extra types are cast from those values, and percent is the raw Extra entry.
        b.r1 = PP_WhereR(pp, (int)Skill22.With.Rune_INT, 1);
        b.r2 = PP_WhereR(pp, (int)Skill22.With.Rune_OST, 2);
        b.block = (BlockType)b.r1.Value;
        b.extra = (BlockType)b.r2.Value;
        b.percent = pp.AffectValues[(int)Skill22.With.Extra].Value;
        return b;
    }
	
	/*Skill23 Target*/
    protected List<Pet> SAC23(Pet pet, EffectProperty_v2 pp)
    {
		var tf = pp.AffectFactions[(int)Skill23.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill23.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill23.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill23.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill23 Transform */
    protected TransAbility SAC23(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Skill data only sets the timing here, and the direction is fixed as Recovery into Attack
        // with the Transfer variant. SAC24 is the reverse, and SAC25 and SAC26 repeat the same two
        // directions with the Stacked variant.
        var rnd = (int)(float)pp.AffectValues[(int)Skill23.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill23.With.Round].ID;

        TransAbility.Transfer b = new TransAbility.Transfer();
        b.SetTiming(rnd, atonce);
        b.from = BuffAbility.Which.Recovery;
        b.to = BuffAbility.Which.Attack;
        return b;
    }
    /*Skill24 Target*/
    protected List<Pet> SAC24(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill24.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill24.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill24.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill24.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill24 Transform (OG) */
    protected TransAbility SAC24(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var rnd = (int)(float)pp.AffectValues[(int)Skill24.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill24.With.Round].ID;

        TransAbility.Transfer b = new TransAbility.Transfer();
        b.SetTiming(rnd, atonce);
        // Attack into Recovery, the reverse of SAC23.
        b.from = BuffAbility.Which.Attack;
        b.to = BuffAbility.Which.Recovery;
        return b;
    }

    /*Skill25 Target*/
    protected List<Pet> SAC25(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill25.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill25.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill25.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill25.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill25 Transform (temp stack atk) */
    protected TransAbility SAC25(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var rnd = (int)(float)pp.AffectValues[(int)Skill25.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill25.With.Round].ID;

        // Stacked variant with the same Recovery to Attack direction as SAC23.
        TransAbility.Stacked b = new TransAbility.Stacked();
        b.SetTiming(rnd, atonce);
        b.from = BuffAbility.Which.Recovery;
        b.to = BuffAbility.Which.Attack;
        return b;
    }

    /*Skill26 Target*/
    protected List<Pet> SAC26(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill26.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill26.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill26.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill26.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill26 Transform (temp stack rec) */
    protected TransAbility SAC26(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var rnd = (int)(float)pp.AffectValues[(int)Skill26.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill26.With.Round].ID;

        // Stacked variant with Attack to Recovery, mirroring SAC24.
        TransAbility.Stacked b = new TransAbility.Stacked();
        b.SetTiming(rnd, atonce);
        b.from = BuffAbility.Which.Attack;
        b.to = BuffAbility.Which.Recovery;
        return b;
    }

    /*Skill27 buff percentage*/
    protected BuffDropBlocks SAC27(Pet pet, EffectProperty_v2 pp)
    {
        var rnd = (int)(float)pp.AffectValues[(int)Skill27.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill27.With.Round].ID;

        // The Chance variant adds percent, kept unrounded from the Percentage entry, to the same
        // from and to rune IDs the Basic variant uses in SAC17.
        BuffDropBlocks.Chance b = new BuffDropBlocks.Chance();
        b.SetTiming(rnd, atonce);
        b.changeFrom = pp.AffectRunes[(int)Skill27.With.From].ID;
        b.changeTo = pp.AffectRunes[(int)Skill27.With.To].ID;
        b.percent = pp.AffectValues[(int)Skill27.With.Percentage].Value;
        return b;

    }

    /*Skill29 Buff with extra percentage*/
    protected Buff29 SAC29(Pet pet, EffectProperty_v2 pp)
    {
        var rnd = (int)(float)pp.AffectValues[(int)Skill29.With.Round].Value;
        var atonce = pp.AffectUnits[(int)Skill29.With.Round].ID;
        // The percentage is truncated before it is stored in extra, so 12.7 becomes 12.
        var pc = (int)(float)pp.AffectValues[(int)Skill29.With.Percentage].Value;

        var eb = new Buff29();
        eb.SetTiming(rnd, atonce);
        eb.extra = pc;
        return eb;
    }

    /*Skill30 select and swap rune*/
    protected bool SAC30(Pet pet, EffectProperty_v2 pp)
    {
		// The player action decides who picks the swapped runes. It is overridden below for enemy
		// pets.
		var a = pp.AffectPlayerActions[(int)Skill30.With.Swap].ID;
        var combo = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill30.With.Combo].Value);

        var tar = pp.AffectUnits[(int)Skill30.With.Targets].ID;
        var rfrom = pp.AffectRunes[(int)Skill30.With.From].ID;
        var rto = pp.AffectRunes[(int)Skill30.With.To].ID;
        

        // The candidates are every board rune of type rfrom. rto is resolved through SC_RuneSR,
        // and a NONE result ends the skill with false before the board is touched.
        var brd = SC_RunesInBoard(rfrom);
        BlockType bta = SC_RuneSR(rto);
        if (bta == BlockType.NONE)
        {
            return false;
        }

        //Rune cannot not match
        brd.RemoveAll(b => b._type == (int)bta);
        bool ret = false;

        // Enemy pets always take the AI path, whatever action the data holds.
        if (pet.IsEnemy)
        {
            a = (int)Skill30.Action.AI;
        }

        // User returns whatever SC_RuneSwap reports. AI runs SC_RuneSwapAuto with its last flag
        // false and reports true even when brd is empty. Any other action value leaves the board
        // alone and returns the initial false.
        if (a == (int)Skill30.Action.User)
        {
            ret = SC_RuneSwap(pet, brd, combo, bta);
        }
        else if (a == (int)Skill30.Action.AI)
        {
            
            SC_RuneSwapAuto(pet, brd, combo, bta, false);
            ret = true;
        }
        return ret;
    }

    /* Skill31, Buff exchange with 1st. combo too */
    protected BuffBlockExchange.Round SAC31(Pet pet, EffectProperty_v2 pp)
    {
        var a = pp.AffectPlayerActions[(int)Skill31.With.Swap].ID;
        var combo = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill31.With.Combo].Value);

        var rfrom = pp.AffectRunes[(int)Skill31.With.From].ID;
        var rto = pp.AffectRunes[(int)Skill31.With.To].ID;
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill31.With.Round].Value);
        var atonce = pp.AffectUnits[(int)Skill31.With.Round].ID;

        // Unlike Buff19 in SAC19, this Round exchange carries a round timing alongside the combo
        // count.
        BuffBlockExchange.Round be = new BuffBlockExchange.Round();
        be.SetTiming(rnd, atonce);
        be.howMany = combo;
        be.blockFrom = rfrom;
        be.blockTo = rto;
        return be;

    }

    /*Skill32, change in 1st c*/
    protected bool SAC32(Pet pet, EffectProperty_v2 pp)
    {
        // The column in the data is 1-based. After subtracting 1 it is mirrored with 6 - c, so
        // Column 1 gives index 6 and Column 7 gives 0, matching the 0..6 range the overload below
        // accepts.
        var c = (int)(float)pp.AffectValues[(int)Skill32.With.Column].Value - 1;
        var rto = pp.AffectRunes[(int)Skill32.With.Which].ID;
        BlockType bta = SC_RuneSR(rto);
        if (bta == BlockType.NONE)
        {
            return false;
        }

        return SAC32(pet, 6 - c, bta);
    }

    protected bool SAC32(Pet pet, int col, BlockType type)
    {
        // Collects the blocks of column col in rows 0 to 4 from _tiles and hands them to
        // SC_RuneSwapAuto with a count of 5 and the target type. A column outside 0..6, or one
        // with no blocks, changes nothing and returns false. SAC33 and SAC34 reuse this overload.
        List<Block> brkTester = new List<Block>();

        if (col >= 0 && col < 7)
        {
            for (int i = 0; i < 5; i++)
            {
                Block b = _tiles[col, i];
                // Empty cells are skipped, so a partly filled column yields fewer than five blocks
                // while the count passed stays 5.
                if (b != null)
                {
                    brkTester.Add(b);
                }
            }
        }

        if (brkTester.Count > 0)
        {
            SC_RuneSwapAuto(pet, brkTester, 5, type, false);
        }

        return brkTester.Count > 0;
    }

    /*Skill33, change in last c*/
    protected bool SAC33(Pet pet, EffectProperty_v2 pp)
    {
        // Same 1-based column read as SAC32 but without mirroring, so Column 1 gives index 0.
        var c = (int)(float)pp.AffectValues[(int)Skill33.With.Column].Value - 1;
        var rto = pp.AffectRunes[(int)Skill33.With.Which].ID;
        BlockType bta = SC_RuneSR(rto);
        if (bta == BlockType.NONE)
        {
            return false;
        }

        return SAC32(pet, c, bta);
    }

    /*Skill34, change 1st or last c*/
    protected bool SAC34(Pet pet, EffectProperty_v2 pp)
    {
        var c = (int)(float)pp.AffectValues[(int)Skill34.With.Column].Value - 1;
        var rto = pp.AffectRunes[(int)Skill34.With.Which].ID;
        BlockType bta = SC_RuneSR(rto);
        if (bta == BlockType.NONE)
        {
            return false;
        }

        // The | evaluates both sides, so column c and the mirrored column 6 - c are both changed.
        // With Column 4, c is 3 and 6 - c is also 3, so the same column is tried twice.
        return SAC32(pet, c, bta) | SAC32(pet, 6 - c, bta);
    }

    /*Skill35 HP buff*/
    protected Buff35 SAC35(Pet pet, EffectProperty_v2 pp)
    {
		
        // As in SAC21, round and unit come from fixed positions 1 and 0, while heal uses
        // Skill35.With.Heal.
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        var atonce = pp.AffectUnits[0].ID;

        Buff35 b = new Buff35();
        b.SetTiming(rnd, atonce);
        b.heal = pp.AffectValues[(int)Skill35.With.Heal].Value;
        return b;
    }

    /*Skill36 targets that don't have Buff36 yet*/
    protected IEnumerable<Pet> SAC36(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill36.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill36.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill36.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill36.With.ClanTarget].ID;
        // This is an iterator, so the filtering runs only as the caller enumerates. Each target's
        // Buff36 check sees the buff state at the moment that target is reached, and every new
        // enumeration calls SC_FindTargets again.
        var pax = SC_FindTargets(pet, tf, tc, tp, tcl);
        foreach (var p in pax)
        {
            if (!p.AnyBuff<Buff36>(hasIt: true)) { yield return p; }
        }
    }

    /*Skill36 buff with delay*/
    protected Buff36 SAC36(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // The Rounds value serves both as the timing length and as the starting delay counter, and
        // the second timing argument is a fixed 4.
        var days = (int)(float)pp.AffectValues[(int)Skill36.With.Rounds].Value;
        var skt = 4;
        Buff36 b = new Buff36();
        b.SetTiming(days, skt);
        b.delay.Value = days;
        return b;
    }

    /*Skill37 other targets that don't have Buff37 yet*/
    protected IEnumerable<Pet> SAC37(Pet pet, EffectProperty_v2 pp)
    {
		
        // Faction and characteristic are fixed to Ally and All, and only property and clan come
        // from data. The caster itself is skipped, and evaluation is lazy as in SAC36.
        var tp = pp.AffectPropertys[(int)Skill37.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill37.With.ClanTarget].ID;
        var pax = SC_FindTargets(pet, FactionTarget.Ally, CharacteristicTarget.All, tp, tcl);
        foreach (var p in pax)
        {
            if (p != pet && !p.AnyBuff<Buff37>(hasIt: true)) { yield return p; }
        }
    }

    /*Skill37 buff*/

    protected Buff37 SAC37(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // The timing is a fixed 1 with the same unit value as SAC36. The data's Rounds value goes
        // into b.round instead of the timing.
        var days = (int)(float)pp.AffectValues[(int)Skill37.With.Rounds].Value;
        var skt = 4;
        Buff37 b = new Buff37();
        b.SetTiming(1, skt);
        b.round.Value = days;
        return b;
    }

    /*Skill38 Targets*/
    protected List<Pet> SAC38(Pet pet, EffectProperty_v2 pp)
    {
		
        var tf = pp.AffectFactions[(int)Skill38.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill38.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill38.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill38.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /*Skill39 Targets*/
    protected List<Pet> SAC39(Pet pet, EffectProperty_v2 pp)
    {
		
        var tf = pp.AffectFactions[(int)Skill39.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill39.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill39.With.PropertyTarget].ID;
        var tcl = pp.AffectClans[(int)Skill39.With.ClanTarget].ID;
        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }
    protected Buff39 SAC39A(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // The round count and unit are both read from the TheChase entry through PP_WhereV and
        // PP_WhereU, with 1f and 4 passed as their last arguments. SAC39B reads them the same way,
        // so the two buffs share timing. v and u come from the MSG entry.
        var rd = (int)PP_WhereV(pp, (int)Skill39.With.TheChase, 1f);
        var which = PP_WhereU(pp, (int)Skill39.With.TheChase, 4);

        var eb = new Buff39();
        eb.SetTiming(rd, which);

        eb.v = pp.AffectValues[(int)Skill39.With.MSG].Value;
        eb.u = (SecretInt)pp.AffectUnits[(int)Skill39.With.MSG].ID;
        return eb;
    }

    protected BuffPositive.NoDamage SAC39B(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var rd = (int)PP_WhereV(pp, (int)Skill39.With.TheChase, 1f);
        var which = PP_WhereU(pp, (int)Skill39.With.TheChase, 4);

        // A no-damage buff of the Both kind, timed like SAC39A, with no other values set.
        var eb = new BuffPositive.NoDamage.Both();
        eb.SetTiming(rd, which);

        return eb;
    }

    /*Skill40,41 find targets*/
    protected List<Pet> SAC40(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill40.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill40.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill40.With.PropertyTarget].ID;

        // No clan filter here, while SAC41's finder adds one.
        return SC_FindTargets(pet, tf, tc, tp);
    }

    /*Skill40,41 Dispell Target with probablity
     * With: If the turn has passed (moveTotal), AND
     *       persent is lower then expr., THEN dispell for n buffs.
     */
    protected int SAC40(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        int persent = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill40.With.Percentage].Value);
        int howmany = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill40.With.HowMany].Value);
        // The roll comes from game state, not from _arcR. With moveTotal 3 and PlayerHP 50, 3 * 50
        // * 7 = 1050 and 1050 % 100 = 50, so the dispel runs only if the percentage is above 50.
        // The same state always gives the same outcome.
        if (((int)Mode.moveTotal * (int)Mode.PlayerHP * 7) % 100 < persent && howmany > 0)
        {
            List<Status_Buff> good = new List<Status_Buff>();
            // When the target has Buff155, only Buff155 instances enter the candidate pool.
            // Otherwise every buff not flagged couldNotRemoveBySkill does.
            bool immume = target.AnyBuff<Buff155>(hasIt: true);
            foreach (var buff in target.GetAllBuffs<Status_Buff>(false, true, false))
            {
                if (immume)
                {
                    if (buff is Buff155)
                    {
                        //If immune only Buff155 itself can be removed
                        good.Add(buff);
                    }
                }
                else
                {
                    //If not immune only
                    if (!buff.couldNotRemoveBySkill)
                    {
                        good.Add(buff);
                    }
                }
            }

            int how = 0;
            // Each pick is drawn from _arcR with the RT_KEY_AFFECT key and then removed from the
            // pool, so no buff is chosen twice. The loop stops early when the pool runs out: a
            // howmany of 3 with two candidates ends both.
            while (how < howmany && good.Count > 0)
            {
                var pick = _arcR.Next(good.Count, RandomTable.RT_KEY_AFFECT);


                var buff = good[pick];
                // Buffs are only flagged inside the loop, and StatusLimit ones also have their
                // remaining count set to 0. RemoveEndedBuffs after the loop then takes them off
                // together.
                buff.isEnd = true;

                if (buff is StatusLimit)
                {
                    ((StatusLimit)buff).SetRemain(0);
                }

                good.RemoveAt(pick);
                how++;
            }

            target.RemoveEndedBuffs(); //ok to remove 
        }
        // Returns howmany as read from the data, whether or not the roll passed or fewer buffs
        // were ended.
        return howmany;
    }

    /*Skill41 Find Targets */
    protected List<Pet> SAC41(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill41.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill41.With.CharaTarget].ID;
        var tcl = pp.AffectClans[(int)Skill41.With.ClanTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill41.With.PropertyTarget].ID;

        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }
    protected int SAC41(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Delegates to SAC40, so Skill41 data must place Percentage and HowMany at the
        // Skill40.With indices.
        return SAC40(pet, pp, target);
    }

    /*Skill42 Apply buffs Shield Breaker*/
    protected BuffPositive.ShieldBreaker SAC42(Pet pet, EffectProperty_v2 pp)
    {
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill42.With.Round].Value);
        var atonce = pp.AffectUnits[(int)Skill42.With.Round].ID;

        // A Combo Breaker shield is built and returned as BuffPositive.ShieldBreaker, with only
        // its timing coming from data.
        BuffPositive.BuffShield.Combo.Breaker s = new BuffPositive.BuffShield.Combo.Breaker();
        s.SetTiming(rnd, atonce);
        return s;
    }

    /*Skill43, find targets */
    protected List<Pet> SAC43(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill43.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill43.With.CharaTarget].ID;
        var tcl = pp.AffectClans[(int)Skill43.With.ClanTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill43.With.PropertyTarget].ID;

        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /* Skill43, Apply DOT buff from ID*/
    protected StatusLimit SAC43(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var bid = pp.AffectBuffs[(int)Skill43.With.Buff].ID;
        var abids = pp.AffectAbilityValues[(int)Skill43.With.FromAbility].ID;
        var vlu = (float)pp.AffectValues[(int)Skill43.With.Percentage].Value;
        var atonce = pp.AffectUnits[(int)Skill43.With.Percentage].ID;

        // BuffFromID builds the buff from its ID. Anything that is not a DOT becomes null through
        // the as-cast and is returned as such, so callers must accept null. For a DOT, the ability
        // is set, damage is computed with the caster passed as both pets, and the round timing
        // from data is applied last.
        var eb = (BuffFromID(pet, target, bid, vlu, atonce) as DOT);
        if (eb != null)
        {
            eb.whichAbility = (BuffAbility.Which)abids;
            eb.damage = eb.CalcDamage(pet, pet, vlu, atonce);
            eb.SetTiming(Mathf.FloorToInt((float)pp.AffectValues[(int)Skill43.With.Round].Value));
        }

        return eb;
    }


    /*Skill44, find targets */
    protected List<Pet> SAC44(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill44.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill44.With.CharaTarget].ID;
        var tcl = pp.AffectClans[(int)Skill44.With.ClanTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill44.With.PropertyTarget].ID;

        return SC_FindTargets(pet, tf, tc, tp, tcl);
    }

    /* Skill44, Apply DOT buff from ID on the target*/
    protected StatusLimit SAC44(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var bid = pp.AffectBuffs[(int)Skill44.With.Buff].ID;
        var abids = pp.AffectAbilityValues[(int)Skill44.With.FromAbility].ID;
        var vlu = (float)pp.AffectValues[(int)Skill44.With.Percentage].Value;
        var atonce = pp.AffectUnits[(int)Skill44.With.Percentage].ID;

        // Same as SAC43, except that the damage calculation receives the target as its second pet
        // instead of the caster.
        var eb = (BuffFromID(pet, target, bid, vlu, atonce) as DOT);
        if (eb != null)
        {
            eb.whichAbility = (BuffAbility.Which)abids;
            eb.damage = eb.CalcDamage(pet, target, vlu, atonce);
            eb.SetTiming(Mathf.FloorToInt((float)pp.AffectValues[(int)Skill44.With.Round].Value));
        }


        return eb;
    }

    /*Skill45 FIND TARGETS */
    protected List<Pet> SAC45(Pet pet, EffectProperty_v2 pp)
    {
        // Every ally pet, with no filter read from data.
        var c = CharacteristicTarget.All;
        return SC_FindTargets(pet, FactionTarget.Ally, c);
    }

    /*Skill45, Buff Wave */
    protected Buff45 SAC45(Pet pet, EffectProperty_v2 pp, Pet target, Pet god)
    {
        //Wave stop
        var stopAt = (int)PP_WhereV(pp, (int)Skill45.With.StopWhen, 1f);
        // The buff is made only while roundTotal is below StopWhen. With StopWhen 5, round 3 gets
        // a buff timed to 5 rounds, while round 5 or later gets null, which callers must handle. v
        // and u come from the UseHPPercentage entry.
        if ((int)Mode.roundTotal < stopAt)
        {
            Buff45 eb = new Buff45();
            eb.SetTiming(stopAt, SkillConditionUnit.Round);
            eb.@base = (SecretFloat)god.Ability.hp; //capture god HP upon using skills
            eb.v = (SecretFloat)PP_WhereV(pp, (int)Skill45.With.UseHPPercentage, 2f);
            eb.u = (SecretInt)PP_WhereU(pp, (int)Skill45.With.UseHPPercentage, 2);
            return eb;
        }
        else { return null; }
    }

    /*Skill46, both clans on the battle ground */
    protected bool SAC46(Pet pet, EffectProperty_v2 pp)
    {
        var cl1 = pp.AffectClans[(int)Skill46.With.ClanAppear].ID;
        var cl2 = pp.AffectClans[(int)Skill46.With.ClanAppear2].ID;
        // True only when at least one ally of clan cl1 and one of clan cl2 are found, and the
        // second search runs only if the first succeeded. If both IDs name the same clan, a single
        // matching pet is enough.
        var capr = SC_FindTargets(pet, FactionTarget.Ally, CharacteristicTarget.All, clan: cl1).Count > 0;
        var capr2 = capr && SC_FindTargets(pet, FactionTarget.Ally, CharacteristicTarget.All, clan: cl2).Count > 0;
        return capr && capr2;
    }

    /*Skill46 Buff Swap B-ATK and B-REC */
    protected BuffAbility SAC46(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Buff46 is built from two parallel entries: the TransAtrributed index gives b1, v1 and
        // u1, and the TransAfter index gives b2, v2 and u2. No SetTiming call is made.
        var ab1 = pp.AffectAbilityValues[(int)Skill46.With.TransAtrributed].ID;
        var ab2 = pp.AffectAbilityValues[(int)Skill46.With.TransAfter].ID;

        var vlpre = pp.AffectValues[(int)Skill46.With.TransAtrributed].Value;
        var vlpost = pp.AffectValues[(int)Skill46.With.TransAfter].Value;

        var atonce = pp.AffectUnits[(int)Skill46.With.TransAtrributed].ID;
        var atonce2 = pp.AffectUnits[(int)Skill46.With.TransAfter].ID;

        return new Buff46()
        {
            b1 = (BuffAbility.Which)ab1,
            b2 = (BuffAbility.Which)ab2,
            v1 = vlpre,
            v2 = vlpost,
            u1 = (SecretInt)atonce,
            u2 = (SecretInt)atonce2
        };
    }

    /*Skill47 Buff */
    protected Buff47 SAC47(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // HowMany is truncated to int, the percentage is kept as is, and the unit comes from fixed
        // position 0. No timing is set.
        var howmany = (int)(float)pp.AffectValues[(int)Skill47.With.HowMany].Value;
        var which = pp.AffectRunes[(int)Skill47.With.Which].ID;
        var rv = pp.AffectValues[(int)Skill47.With.Percentage].Value;
        var atn = pp.AffectUnits[0].ID;

        return new Buff47()
        {
            howmany = (SecretInt)howmany,
            which = (SecretInt)which,
            v = rv,
            u = (SecretInt)atn
        };
    }

    /*Skill50; find hp percentage targets */
    protected List<Pet> SAC50(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill50.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill50.With.CharaTarget].ID;
        // Only faction and characteristic are filtered, with no property or clan.
        return SC_FindTargets(pet, tf, tc);
    }

    /*Skill 50 heal value*/
    protected float SAC50Heal(Pet pet, EffectProperty_v2 pp)
    {
        // Sums the chosen ability over all allies matching HealMulti, then applies the mode in
        // HealRefAdd. Percentage gives total * hv / 100, so a total of 2000 with hv 15 heals 300,
        // and Multiply gives 2000 * 15 = 30000. Pure returns hv alone and ignores the sum. Any
        // other mode returns 0.
        var ability = pp.AffectAbilityValues[(int)Skill50.With.AbilityReference].ID;
        var hv = pp.AffectValues[(int)Skill50.With.HealPercentage].Value;
        var aop = pp.AffectUnits[(int)Skill50.With.HealRefAdd].ID;
        var hm = pp.AffectCharacteristics[(int)Skill50.With.HealMulti].ID;

        var totalPossblehealFromTarget = 0f;
        foreach (var p in SC_FindTargets(pet, FactionTarget.Ally, hm))
        {
            totalPossblehealFromTarget += SC_PetAbility(p, ability);
        }

        if (aop == (int)Skill50.Type.Percentage)
        {
            return (totalPossblehealFromTarget * (float)hv) / 100f;
        }
        else if (aop == (int)Skill50.Type.Multiply)
        {
            return totalPossblehealFromTarget * (float)hv;
        }
        else if (aop == (int)Skill50.Type.Pure)
        {
            return (float)hv;
        }
        return 0f;
    }

    /*Skill51, catch negative fx targets */
    protected List<Pet> SAC51(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill51.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill51.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill51.With.PropertyTarget].ID;
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill51.With.HowMany].Value);
        var atonce = pp.AffectUnits[(int)Skill51.With.HowMany].ID;

        var cn = 0;
        // The clan stays 0 when the data has no clan entries, so the empty list is never indexed.
        if(pp.AffectClans.Count > 0)
        {
	        cn= pp.AffectClans[(int)Skill51.With.ClanTarget].ID;
		}
        return SC_FindTargets(pet, tf, tc, tp, cn);
    }

    /*Skill51, dispell limit buffs */
    protected int SAC51(Pet pet, EffectProperty_v2 pp, Pet target)
    {

        // The removal cap is floored from HowMany. When kizunaOpen is set, the RemoveNegative
        // boost from KizunaAffect is truncated to int and added.
        var rnd = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill51.With.HowMany].Value);
        if (pet.kizunaOpen) rnd += (int)KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.RemoveNegative>(pet, rnd);

        var cum = 0;
        // Buffs are taken in the order GetAllBuffs returns them, and the first negative removable
        // ones are ended, so which buffs go depends on that order rather than on chance. The cap
        // is checked after each mark, so a cap of 0 or less still ends one buff when any qualify.
        // Returns the count actually ended.
        foreach (var buff in target.GetAllBuffs<Status_Buff>(false, true, false))
        {
            if (buff.isNegative && !buff.couldNotRemoveBySkill)
            {
                buff.isEnd = true;
                cum++;
                if(cum >= rnd) { break; }
            }
        }

        // RemoveEndedBuffs is skipped when nothing was flagged.
        if (cum > 0)
        {
            target.RemoveEndedBuffs(); //ok to remove 
        }

        return cum;
    }


    /*Skill52, random swap 1 rune only */
    protected Buff52 SAC52(Pet pet, EffectProperty_v2 pp)
    {
        // The QTE count goes into need and the percentage into v. The timing is a fixed 1 and 4
        // rather than read from data, and the unit stored in u comes from position 0.
        var howmany = Mathf.FloorToInt((float)pp.AffectValues[(int)Skill52.With.QTE].Value);
        var rv = pp.AffectValues[(int)Skill52.With.Percentage].Value;
        var atonce = pp.AffectUnits[0].ID;

        Buff52 b = new Buff52();
        b.SetTiming(1, 4);
        b.need = (SecretInt)howmany;
        b.v = rv;
        b.u = (SecretInt)atonce;
        
        return b;
    }

    /*Skill8X Target tc base on my add*/
    protected List<Pet> SAC8x(Pet pet, EffectProperty_v2 pp)
    {
        var tf = pp.AffectFactions[(int)Skill8X.With.FactionTarget].ID;
        var tc = pp.AffectCharacteristics[(int)Skill8X.With.CharaTarget].ID;
        var tp = pp.AffectPropertys[(int)Skill8X.With.PropertyTarget].ID;
        var cn = 0;
        // Same clan guard as SAC51's finder: the clan is 0 when AffectClans is empty.
        if(pp.AffectClans.Count > 0)
        {
			cn = pp.AffectClans[(int)Skill8X.With.ClanTarget].ID;
		}
        return SC_FindTargets(pet, tf, tc, tp, cn);
    }
    #endregion


}
