/*
 * Builds the status effects, and a few target lists, that skill effects apply, each from one
 * EffectProperty_v2 parameter set. Nearly every SAC method creates a buff, fills its fields from
 * indexed PP_Where* reads of that set, fixes its lifetime with SetTiming (a count plus a
 * SkillConditionUnit), and returns it for the caller to attach. Several names are overloaded in
 * pairs: the overload without a target returns the List<Pet> to affect, and the overload with a
 * target builds the buff for one of them (SAC122, SAC123, SAC149, SAC160, SAC162). SAC136, SAC137
 * and SAC160Any return bool instead of a buff. SAC137 and SAC149 change state that outlives the
 * call: the blockReloadedOnce flag and Buff149's static remain counters. SAC147 and SAC151 read
 * Mode.round, and SAC160 reads Mode.actionTotal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

#region Buff Delegation Methods

public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>
    /// Unlike most builders here, the lifetime unit is read from the data (U index 1) rather than
    /// fixed. Index 0 of V and U becomes the buff's own v/u pair.
    /// </summary>
    public Buff80 SAC80(Pet pet, EffectProperty_v2 pp)
    {
        var atk = (float) PP_WhereV(pp, 0, 20);
        var m = PP_WhereU(pp, 0, 1);
        var at = (int) PP_WhereV(pp, 1, 1);
        var t = PP_WhereU(pp, 1, 11);

        var buff_atk_damage = new Buff80();
        // `at` is the count and `t` the unit, so a U entry of Move makes the buff expire after
        // `at` moves rather than rounds.
        buff_atk_damage.SetTiming(at, t);
        buff_atk_damage.v = atk;
        buff_atk_damage.u = m;
        return buff_atk_damage;
    }

    /// <summary>
    /// Lasts one battle. The repeat count, heal ratio, force/middle selectors and attack value come
    /// from separate indices of the same set.
    /// </summary>
    public Buff77 SAC77(Pet pet, EffectProperty_v2 pp)
    {
        var buff_delay_all = new Buff77();
        buff_delay_all.SetTiming(1, SkillConditionUnit.Battle);
        buff_delay_all.times = (int) PP_WhereV(pp, 2, 1);
        // Dividing by 100.0f turns a percentage into a ratio, e.g. 50 becomes 0.5.
        buff_delay_all.heal = PP_WhereV(pp, 0, 100) / 100.0f;
        buff_delay_all.f = PP_WhereF(pp, 0, 1);
        buff_delay_all.m = PP_WhereM(pp, 0, 2);
        buff_delay_all.atk = PP_WhereV(pp, 1, 10);
        return buff_delay_all;
    }

    /// <summary>
    /// Lifetime in rounds comes from V index 1. `percent` is stored unscaled, unlike SAC133/SAC134,
    /// which multiply by 0.01.
    /// </summary>
    public Buff78 SAC78(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff_delay = new Buff78();
        buff_delay.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        buff_delay.percent = PP_WhereV(pp, 0, 100);
        return buff_delay;
    }

    /// <summary>
    /// Every AffectValues entry is copied in order into `list`, each truncated by the int cast (2.7
    /// becomes 2). With no entries, `list` keeps whatever Buff809 starts with.
    /// </summary>
    public Buff809 SAC809(Pet pet, EffectProperty_v2 pp)
    {
        var buff_flux = new Buff809();
        if (pp.AffectValues.Count > 0)
        {
            buff_flux.list = new SecretInt[pp.AffectValues.Count];
            for (var i = 0; i < pp.AffectValues.Count; i++)
                buff_flux.list[i] = new SecretInt((int) pp.AffectValues[i].Value);
        }
        buff_flux.SetTiming((int) PP_WhereV(pp, 3, 1), SkillConditionUnit.Round);
        return buff_flux;
    }

    /// <summary>
    /// `percent` is written through `.Value`, so the field is a wrapper object rather than a plain
    /// float.
    /// </summary>
    public Buff810 SAC810(Pet pet, EffectProperty_v2 pp)
    {
        var buff_flux = new Buff810();
        buff_flux.percent.Value = PP_WhereV(pp, 0, 100);
        buff_flux.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        return buff_flux;
    }

    /// <summary>
    /// `whenAbove` is the threshold the buff compares against. The round count comes from V index
    /// 1.
    /// </summary>
    public Buff813 SAC813(Pet pet, EffectProperty_v2 pp)
    {
        var buff_flux_up = new Buff813();
        buff_flux_up.whenAbove.Value = PP_WhereV(pp, 0, 10);
        buff_flux_up.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        return buff_flux_up;
    }

    public Buff816 SAC816(Pet pet, EffectProperty_v2 pp)
    {
        var buff_stamina_up = new Buff816();
        buff_stamina_up.whenAbove.Value = PP_WhereV(pp, 0, 10);
        buff_stamina_up.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        return buff_stamina_up;
    }

    /// <summary>
    /// Creates the nested RunePlus variant but returns it typed as its BuffShield base. The rune
    /// kind is R index 0 cast to BlockType, and `above` is V index 0.
    /// </summary>
    public GameEngine_Pet.Skill.BuffPositive.BuffShield SAC814(Pet pet, EffectProperty_v2 pp)
    {
        var buff_rune_above_shield = new GameEngine_Pet.Skill.BuffPositive.BuffShield.RunePlus();
        buff_rune_above_shield.type = (BlockType) PP_WhereR(pp, 0, 0);
        buff_rune_above_shield.above.Value = (int) PP_WhereV(pp, 0, 1);
        buff_rune_above_shield.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        return buff_rune_above_shield;
    }

    /// <summary>
    /// Amount and unit from index 0, rounds from V index 1. The return type is the Status_Buff
    /// base.
    /// </summary>
    public Status_Buff SAC808(Pet pet, EffectProperty_v2 pp)
    {
        var buff_rune_below_shield = new Buff808();
        buff_rune_below_shield.v = PP_WhereV(pp, 0, 5);
        buff_rune_below_shield.u = PP_WhereU(pp, 0, 1);
        buff_rune_below_shield.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        return buff_rune_below_shield;
    }

    /// <summary>
    /// Lasts one battle and carries three value/unit pairs taken from V/U indices 0, 1 and 2. `s2`
    /// comes separately from S index 0.
    /// </summary>
    public Status_Buff SAC81(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_rune_shield = new Buff81();
        buff_move_rune_shield.SetTiming(1, SkillConditionUnit.Battle);
        buff_move_rune_shield.v1 = (int) PP_WhereV(pp, 0, 1);
        buff_move_rune_shield.u1 = PP_WhereU(pp, 0, 1);
        buff_move_rune_shield.v2 = (int) PP_WhereV(pp, 1, 1);
        buff_move_rune_shield.u2 = PP_WhereU(pp, 1, 1);
        buff_move_rune_shield.s2 = PP_WhereS(pp, 0, 1);
        buff_move_rune_shield.v3 = (int) PP_WhereV(pp, 2, 1);
        buff_move_rune_shield.u3 = PP_WhereU(pp, 2, 4);
        return buff_move_rune_shield;
    }

    /// <summary>
    /// The lifetime unit is Move, so V index 0 counts moves. The amount is V index 1 and the rune
    /// kind is R index 0.
    /// </summary>
    public Status_Buff SAC82(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_reduce_rune = new Buff82();
        buff_move_reduce_rune.SetTiming((int) PP_WhereV(pp, 0, 1), SkillConditionUnit.Move);
        buff_move_reduce_rune.v1 = (int) PP_WhereV(pp, 1, 1);
        buff_move_reduce_rune.r1 = PP_WhereR(pp, 0, 1);
        return buff_move_reduce_rune;
    }

    /// <summary>
    /// Same shape as SAC82 with a second amount/rune pair: V index 2 with R index 1.
    /// </summary>
    public Status_Buff SAC85(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_reduce_rune2 = new Buff85();
        buff_move_reduce_rune2.SetTiming((int) PP_WhereV(pp, 0, 1), SkillConditionUnit.Move);
        buff_move_reduce_rune2.v1 = (int) PP_WhereV(pp, 1, 1);
        buff_move_reduce_rune2.r1 = PP_WhereR(pp, 0, 1);
        buff_move_reduce_rune2.v2 = (int) PP_WhereV(pp, 2, 1);
        buff_move_reduce_rune2.r2 = PP_WhereR(pp, 1, 1);
        return buff_move_reduce_rune2;
    }

    /// <summary>
    /// times, round and every are read first, because the number passed for the lifetime read is
    /// derived from `every`. With every = 2, PP_WhereV(pp, 3, 3) is called.
    /// </summary>
    public Status_Buff SAC84(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_reduce_poision = new Buff84();
        buff_move_reduce_poision.times = (int) PP_WhereV(pp, 0, 1);
        buff_move_reduce_poision.round = (int) PP_WhereV(pp, 1, 1);
        buff_move_reduce_poision.every = (int) PP_WhereV(pp, 2, 1);
        buff_move_reduce_poision.SetTiming((int) PP_WhereV(pp, 3, (int) buff_move_reduce_poision.every + 1),
            SkillConditionUnit.Round);
        // dontRemove is set on every buff this method returns.
        buff_move_reduce_poision.dontRemove = true;
        return buff_move_reduce_poision;
    }

    /// <summary>
    /// Battle-long. `every` (V index 0) is the interval and v/u (V index 1, U index 0) the amount
    /// applied.
    /// </summary>
    public Status_Buff SAC86(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_lv = new Buff86();
        buff_move_lv.SetTiming(1, SkillConditionUnit.Battle);
        buff_move_lv.every = (int) PP_WhereV(pp, 0, 1);
        buff_move_lv.v = PP_WhereV(pp, 1, 10);
        buff_move_lv.u = PP_WhereU(pp, 0, 2);
        return buff_move_lv;
    }

    /// <summary>
    /// Reads nothing from pp. It is a one-round buff with only its type's own fields.
    /// </summary>
    public Status_Buff SAC87(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_hp_change = new Buff87();
        buff_move_hp_change.SetTiming(1, SkillConditionUnit.Round);
        return buff_move_hp_change;
    }

    /// <summary>
    /// One rune count/kind pair (V and R index 0) plus an amount and unit (V index 1, U index 0),
    /// kept for the whole battle.
    /// </summary>
    public Status_Buff SAC88(Pet pet, EffectProperty_v2 pp)
    {
        var buff_move_dot = new Buff88();
        buff_move_dot.SetTiming(1, SkillConditionUnit.Battle);
        buff_move_dot.v1 = (int) PP_WhereV(pp, 0, 1);
        buff_move_dot.r1 = PP_WhereR(pp, 0, 1);
        buff_move_dot.v2 = PP_WhereV(pp, 1, 10);
        buff_move_dot.u2 = PP_WhereU(pp, 0, 1);
        return buff_move_dot;
    }

    /// <summary>
    /// No parameters are read. Only the battle-long timing is set.
    /// </summary>
    public Status_Buff SAC92(Pet pet, EffectProperty_v2 pp)
    {
        var buff_trap_random = new Buff92();
        buff_trap_random.SetTiming(1, SkillConditionUnit.Battle);
        return buff_trap_random;
    }

    /// <summary>
    /// The rune kind is read from R index 0, and the amount uses V index 1 with U index 0, since U
    /// index 0 is the only unit read.
    /// </summary>
    public Status_Buff SAC93(Pet pet, EffectProperty_v2 pp)
    {
        var buff_trap_rune = new Buff93();
        buff_trap_rune.SetTiming(1, SkillConditionUnit.Battle);
        buff_trap_rune.v1 = (int) PP_WhereV(pp, 0, 1);
        buff_trap_rune.r1 = PP_WhereR(pp, 0, 0);

        buff_trap_rune.v2 = PP_WhereV(pp, 1, 10);
        buff_trap_rune.u2 = PP_WhereU(pp, 0, 1);
        return buff_trap_rune;
    }

    /// <summary>
    /// Battle-long buff holding a single amount and unit from index 0.
    /// </summary>
    public Status_Buff SAC96(Pet pet, EffectProperty_v2 pp)
    {
        var buff_trap_hp_change = new Buff96();
        buff_trap_hp_change.SetTiming(1, SkillConditionUnit.Battle);
        buff_trap_hp_change.v = PP_WhereV(pp, 0, 10);
        buff_trap_hp_change.u = PP_WhereU(pp, 0, 1);
        return buff_trap_hp_change;
    }

    /// <summary>
    /// `who` is the caster `pet`, not `target`, so the recorded owner is whoever applied the
    /// effect.
    /// </summary>
    public Status_Buff SAC97(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff_trap_all_clean = new Buff97();
        buff_trap_all_clean.SetTiming(1, SkillConditionUnit.Battle);
        buff_trap_all_clean.who = pet;
        return buff_trap_all_clean;
    }

    /// <summary>
    /// The rune kind and the amount/unit all come from index 0 of their own kinds (R, V, U).
    /// </summary>
    public Status_Buff SAC98(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff_auto_heal_with_rune = new Buff98();
        buff_auto_heal_with_rune.SetTiming(1, SkillConditionUnit.Battle);
        buff_auto_heal_with_rune.rune = PP_WhereR(pp, 0, 1);
        buff_auto_heal_with_rune.v = PP_WhereV(pp, 0, 1);
        buff_auto_heal_with_rune.u = PP_WhereU(pp, 0, 1);
        return buff_auto_heal_with_rune;
    }

    /// <summary>
    /// Lasts V index 0 rounds and holds the rune kind from R index 0.
    /// </summary>
    public Status_Buff SAC99(Pet pet, EffectProperty_v2 pp)
    {
        var buff_rune_disappear_block = new Buff99();
        buff_rune_disappear_block.SetTiming((int) PP_WhereV(pp, 0, 1), SkillConditionUnit.Round);
        buff_rune_disappear_block.r = PP_WhereR(pp, 0, 0);
        return buff_rune_disappear_block;
    }

    /// <summary>
    /// howMany (V index 0) and duration (V index 1) are set, and the buff is flagged as special and
    /// trap-adding.
    /// </summary>
    public Status_Buff SAC83(Pet pet, EffectProperty_v2 pp)
    {
        var buff_add_trap = new Buff83();
        buff_add_trap.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        buff_add_trap.howMany = (int) PP_WhereV(pp, 0, 1);
        buff_add_trap.isSpecial = true;
        buff_add_trap.addTrap = true;
        return buff_add_trap;
    }

    /// <summary>
    /// Duration uses V index 3. The bomb count, bomb timer and bomb value use V indices 0, 1 and 2,
    /// and the unit uses U index 0.
    /// </summary>
    public Status_Buff SAC95(Pet pet, EffectProperty_v2 pp)
    {
        var buff_add_bomb = new Buff95();
        buff_add_bomb.SetTiming((int) PP_WhereV(pp, 3, 1), SkillConditionUnit.Round);
        buff_add_bomb.howMany = (int) PP_WhereV(pp, 0, 1);
        buff_add_bomb.isSpecial = true;
        buff_add_bomb.addBomb = true;

        buff_add_bomb.bombTime = (int) PP_WhereV(pp, 1, 1);
        buff_add_bomb.v = PP_WhereV(pp, 2, 1);
        buff_add_bomb.u = PP_WhereU(pp, 0, 1);

        return buff_add_bomb;
    }

    /// <summary>
    /// Collects teammates of `pet` belonging to either of two clans (C indices 0 and 1). The result
    /// follows team order and holds each pet at most once.
    /// </summary>
    public List<Pet> SAC122(Pet pet, EffectProperty_v2 pp)
    {
        var pl = new List<Pet>();

        var clanNumber = PP_WhereC(pp, 0, 0);
        var clanNumber2 = PP_WhereC(pp, 1, 0);

        // The team is copied into a new list before iterating.
        var listAll = new List<Pet>(GetTeam(pet.IsPlayer, pet.IsEnemy));

        foreach (var p in listAll)
            if (SC_FindClanPet(p, clanNumber) || SC_FindClanPet(p, clanNumber2))
                pl.AddUnqiue(p);

        return pl;
    }

    /// <summary>
    /// whichAbility is B index 0 cast to BuffAbility.Which, so the data chooses the stat being
    /// modified. The buff lasts one round.
    /// </summary>
    public Status_Buff SAC122(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff_clan_modify = new Buff122();
        buff_clan_modify.SetTiming(1, SkillConditionUnit.Round);
        buff_clan_modify.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff_clan_modify.v = PP_WhereV(pp, 0, 10);
        buff_clan_modify.u = PP_WhereU(pp, 0, 1);
        return buff_clan_modify;
    }

    /// <summary>
    /// Returns the targets of the pet's current skill attack, or an empty list when there is no
    /// current attack.
    /// </summary>
    public List<Pet> SAC123(Pet pet, EffectProperty_v2 pp)
    {
        var pl = new List<Pet>();

        var currentAttack = pet.CurrentSkillAttack;
        if (currentAttack != null) pl.AddRange(currentAttack.targets);

        return pl;
    }

    /// <summary>
    /// `f` is fixed at 2. m, p and c come from M index 1, P index 2 and C index 1, and withSkill is
    /// always set.
    /// </summary>
    public BuffTargeting SAC123(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff_force_target = new BuffTargeting.ForceTarget();
        buff_force_target.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        buff_force_target.f = 2;
        buff_force_target.m = PP_WhereM(pp, 1, 2);
        buff_force_target.p = PP_WhereP(pp, 2, 0);
        buff_force_target.c = PP_WhereC(pp, 1, 0);
        buff_force_target.withSkill = true;
        return buff_force_target;
    }

    // 烙印
    public Status_Buff SAC126(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Returns null when the target is missing, immune to Burning, or already carries `max`
        // Burn buffs. With max = 2, a target holding 2 burns gets null and one holding 1 gets a
        // new Burn.
        if (target != null)
            if (!target.negativeImmune.Burning)
            {
                var max = (int) PP_WhereV(pp, 0, 1);
                var myBuffs = target.GetAllBuffs<GameEngine_Pet.Skill.DOT.Burn>();
                var alreadyBurns = myBuffs.Count;

                if (alreadyBurns < max)
                {
                    // The burn is tied to the caster through `sender` and scales against MaxHP.
                    // Its unit u2 is fixed at 1, and rounds come from V index 2.
                    var buff_delay_all = new GameEngine_Pet.Skill.DOT.Burn();
                    buff_delay_all.sender = pet;
                    buff_delay_all.whichAbility = BuffAbility.Which.MaxHP;
                    buff_delay_all.v2 = PP_WhereV(pp, 1, 1);
                    buff_delay_all.u2 = 1;
                    buff_delay_all.SetTiming((int) PP_WhereV(pp, 2, 1), SkillConditionUnit.Round);
                    return buff_delay_all;
                }
            }

        return null;
    }

    // 結凍
    public Status_Buff SAC127(Pet pet, EffectProperty_v2 pp)
    {
        // `reduce` comes from V index 0 and the round count from V index 1.
        var iceSeal = new BuffNegative.IceSeal();
        iceSeal.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        iceSeal.reduce = PP_WhereV(pp, 0, 90);
        return iceSeal;
    }

    // 烈毒
    public Status_Buff SAC128(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // The unit is fixed at 1 rather than read from U. Only V indices 1 and 2 are used.
        var dot_fire_more_dmg = new Buff128();
        dot_fire_more_dmg.SetTiming((int) PP_WhereV(pp, 2, 1), SkillConditionUnit.Round);
        dot_fire_more_dmg.v = PP_WhereV(pp, 1, 10);
        dot_fire_more_dmg.u = 1;
        return dot_fire_more_dmg;
    }

    // 靈光
    public Status_Buff SAC129(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // A generic ability Up targeted at Recovery, with amount and unit taken from index 0.
        var buff_recovery_up = new BuffAbility.Up();
        buff_recovery_up.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        buff_recovery_up.whichAbility = BuffAbility.Which.Recovery;
        buff_recovery_up.v = PP_WhereV(pp, 0, 10);
        buff_recovery_up.u = PP_WhereU(pp, 0, 1);
        return buff_recovery_up;
    }

    // 鼓舞
    public Status_Buff SAC130(Pet pet, EffectProperty_v2 pp)
    {
        // SetTiming fixes one round, while the separate `round` field (V index 1) is stored on the
        // buff for its own use.
        var buff_atk_hp_up = new Buff130();
        buff_atk_hp_up.SetTiming(1, SkillConditionUnit.Round);
        buff_atk_hp_up.v = PP_WhereV(pp, 0, 10);
        buff_atk_hp_up.u = 1;
        buff_atk_hp_up.round = (int) PP_WhereV(pp, 1, 1);
        return buff_atk_hp_up;
    }

    // 防護
    public Status_Buff SAC131(Pet pet, EffectProperty_v2 pp)
    {
        // One-round buff whose only parameter is the count `times` from V index 0.
        var redirect_damage = new Buff131();
        redirect_damage.SetTiming(1, SkillConditionUnit.Round);
        redirect_damage.times = (int) PP_WhereV(pp, 0, 1);
        return redirect_damage;
    }

    // 束縛
    public Status_Buff SAC132(Pet pet, EffectProperty_v2 pp)
    {
        // Same shape as SAC131: one round, with `times` from V index 0.
        var restrain = new Buff132();
        restrain.SetTiming(1, SkillConditionUnit.Round);
        restrain.times = (int) PP_WhereV(pp, 0, 1);
        return restrain;
    }

    // 爆怒
    public Status_Buff SAC133(Pet pet, EffectProperty_v2 pp)
    {
        // Scales a percentage to a ratio: 30 becomes 0.3.
        var attack_wrath = new Buff133();
        attack_wrath.SetTiming(1, SkillConditionUnit.Round);
        attack_wrath.percent = PP_WhereV(pp, 0, 1) * 0.01f;
        return attack_wrath;
    }

    // 嚇阻
    public Status_Buff SAC134(Pet pet, EffectProperty_v2 pp)
    {
        // Same 0.01 scaling as SAC133, applied to Buff134.
        var deterrence = new Buff134();
        deterrence.SetTiming(1, SkillConditionUnit.Round);
        deterrence.percent = PP_WhereV(pp, 0, 1) * 0.01f;
        return deterrence;
    }

    // 抑靈
    protected bool SAC136(Pet pet, EffectProperty_v2 pp)
    {
        // Gathers board blocks of two rune kinds (R indices 0 and 1) and removes negative runes
        // among them. Type 1 returns SC_RuneRemoveNegative's result, type 2 runs the automatic
        // removal and returns true, and any other type returns false without removing anything.
        var type = PP_WhereA(pp, 0, 2);
        var all = (int) PP_WhereV(pp, 0, 1);
        var who = PP_WhereR(pp, 0, 60);
        var who2 = PP_WhereR(pp, 1, 70);
        var blocks = SC_RunesInBoard(who);
        var blocks2 = SC_RunesInBoard(who2);

        // AddUnqiue merges the second set without repeating blocks already collected.
        if (blocks2.Count > 0) blocks.AddUnqiue(blocks2);

        var re = false;

        // An enemy caster always takes the automatic path, whatever type the data gives.
        if (pet.IsEnemy) type = 2;

        if (type == 1)
            re = SC_RuneRemoveNegative(pet, blocks, all, who, who2);
        else if (type == 2)
        {
            SC_RuneRemoveNegativeAuto(pet, blocks, all, who, who2);
            re = true;
        }

        return re;
    }

    /// <summary>
    /// Reloads the board blocks only while blockReloadedOnce is false, then sets it, so later calls
    /// do nothing. It returns false on every call, including the one that reloads.
    /// </summary>
    public bool SAC137(Pet pet, EffectProperty_v2 pp)
    {
        if (!blockReloadedOnce)
        {
            ReloadBlocks();
            blockReloadedOnce = true;
        }

        return false;
    }

    /// <summary>
    /// refill is V index 0 and the buff lasts one battle.
    /// </summary>
    public Status_Buff SAC142(Pet Pet, EffectProperty_v2 pp)
    {
        var reDrawBlock = new Buff142();
        reDrawBlock.SetTiming(1, SkillConditionUnit.Battle);
        reDrawBlock.refill = (int) PP_WhereV(pp, 0, 3);
        return reDrawBlock;
    }

    /// <summary>
    /// Lifetime is counted in battles (V index 0), and the recovery value is divided by 100.
    /// </summary>
    public Status_Buff SAC143(Pet Pet, EffectProperty_v2 pp)
    {
        var recoveryUp = new Buff143();
        recoveryUp.SetTiming((int) PP_WhereV(pp, 0, 1), SkillConditionUnit.Battle);
        recoveryUp.recovery = PP_WhereV(pp, 1, 100) / 100;
        return recoveryUp;
    }

    /// <summary>
    /// No SetTiming call is made here. The rune restriction is P index 0, and the buff is marked as
    /// not removable by skills.
    /// </summary>
    public Status_Buff SAC156(Pet Pet, EffectProperty_v2 pp)
    {
        var damageOnlyRune = new Buff156();
        damageOnlyRune.damageOnlyRune = PP_WhereP(pp, 0, 0);
        damageOnlyRune.couldNotRemoveBySkill = true;
        return damageOnlyRune;
    }

    /// <summary>
    /// Clan counterpart of SAC156: C index 0 is stored, with no timing call, and the buff cannot be
    /// removed by skills.
    /// </summary>
    public Status_Buff SAC157(Pet Pet, EffectProperty_v2 pp)
    {
        var damageOnlyClan = new Buff157();
        damageOnlyClan.damageOnlyClan = PP_WhereC(pp, 0, 0);
        damageOnlyClan.couldNotRemoveBySkill = true;
        return damageOnlyClan;
    }

    /// <summary>
    /// Only the round count (V index 0) is set.
    /// </summary>
    public Status_Buff SAC145(Pet pet, EffectProperty_v2 pp)
    {
        var buff_enemy_delay_all = new Buff145();
        buff_enemy_delay_all.SetTiming((int) PP_WhereV(pp, 0, 4), SkillConditionUnit.Round);
        return buff_enemy_delay_all;
    }

    /// <summary>
    /// Converts an absolute target round into a remaining count. With target round 5 at Mode.round
    /// 3, it lasts 3 rounds. A target round already passed gives 0 or less, and null is returned.
    /// </summary>
    public Status_Buff SAC147(Pet pet, EffectProperty_v2 pp)
    {
        var buff_delay_turn = new Buff147();
        var _setRound = (int) PP_WhereV(pp, 0, 1) - (int) Mode.round + 1;
        if (_setRound > 0)
        {
            buff_delay_turn.SetTiming(_setRound, SkillConditionUnit.Round);
            return buff_delay_turn;
        }

        return null;
    }

    /// <summary>
    /// Targets come from SC_FindTargets with the three flags true, false, false.
    /// </summary>
    public List<Pet> SAC149(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp, true, false, false);
    }

    /// <summary>
    /// Raises the shared static remain counter for the target's side to at least V index 1 and
    /// never lowers it: Max(2, 1) keeps 2. `target` is dereferenced, so it must not be null.
    /// </summary>
    public Status_Buff SAC149(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff_day_turn_lock = new Buff149();
        buff_day_turn_lock.SetTiming((int) PP_WhereV(pp, 0, 1), SkillConditionUnit.Round);
        if (target.IsPlayer)
            Buff149.remain_player.Value = Mathf.Max(Buff149.remain_player, (int) PP_WhereV(pp, 1, 1));
        if (target.IsEnemy) Buff149.remain_enemy.Value = Mathf.Max(Buff149.remain_enemy, (int) PP_WhereV(pp, 1, 1));

        return buff_day_turn_lock;
    }

    /// <summary>
    /// Takes the buff built for id 124 and casts it straight to Buff151 before overwriting its
    /// value, ability, cap and round count.
    /// </summary>
    public Status_Buff SAC151(Pet pet, EffectProperty_v2 pp)
    {
        var batk = (Buff151) BuffFromID(pet, pet, 124);
        batk.v = PP_WhereV(pp, 0, 0);
        batk.which = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        batk.max = PP_WhereV(pp, 1, 100);
        batk.SetTiming((int) PP_WhereV(pp, 2, 1), SkillConditionUnit.Round);

        return batk;
    }

    // fury 23
    public Status_Buff SAC159(Pet pet, EffectProperty_v2 pp)
    {
        // `below` divides V index 0 by 100, so a threshold of 50 becomes one half. heal and round
        // are stored as read.
        var buff_v23 = new Buff159();
        buff_v23.SetTiming(1, SkillConditionUnit.Battle);
        buff_v23.below = PP_WhereV(pp, 0, 50) / 100;
        buff_v23.heal = PP_WhereV(pp, 1, 10);
        buff_v23.round = (int) PP_WhereV(pp, 2, 3);
        return buff_v23;
    }

    // 殉爆
    public Status_Buff SAC153(Pet pet, EffectProperty_v2 pp, bool is158 = false)
    {
        // When is158 is set, only the buff's `unit` field becomes Move. SetTiming still fixes one
        // battle.
        var buff_v24 = new Buff153();
        buff_v24.SetTiming(1, SkillConditionUnit.Battle);
        buff_v24.every = (int) PP_WhereV(pp, 0, 3);
        buff_v24.round = (int) PP_WhereV(pp, 1, 3);
        if (is158) buff_v24.unit = SkillConditionUnit.Move;

        return buff_v24;
    }

    // 示弱
    public Status_Buff SAC154(Pet pet, EffectProperty_v2 pp)
    {
        // `extra` is stored negated, so a read of 2 becomes -2. The buff cannot be removed by
        // skills.
        var v25 = new Buff154();
        v25.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
        v25.extra = -1 * (int) PP_WhereV(pp, 0, 1);
        v25.couldNotRemoveBySkill = true;

        return v25;
    }

    // 逼迫
    public Status_Buff SAC155(Pet pet, EffectProperty_v2 pp)
    {
        // Both the count (V index 0) and the unit (U index 0) of the lifetime come from the data.
        var v26 = new Buff155();
        v26.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, 4));
        return v26;
    }

    // v28
    public bool SAC160Any(Pet pet, EffectProperty_v2 pp)
    {
        // Each of three pet ids must appear on the caster's team. An id of 0 counts as already
        // met. With ids 101, 0, 0, it returns true only if some teammate's pet_id is "101".
        var v28 = ((int) PP_WhereV(pp, 0, 0)).ToString();
        var v28p2 = ((int) PP_WhereV(pp, 1, 0)).ToString();
        var v28p3 = ((int) PP_WhereV(pp, 2, 0)).ToString();

        // The ids are compared as strings against PetData.pet_id, so each is truncated to int and
        // formatted before comparison.
        var b1 = v28 == "0";
        var b2 = v28p2 == "0";
        var b3 = v28p3 == "0";

        foreach (var p in GetTeam(pet.IsPlayer, pet.IsEnemy))
        {
            b1 |= p.PetData.pet_id == v28;
            b2 |= p.PetData.pet_id == v28p2;
            b3 |= p.PetData.pet_id == v28p3;
        }

        return b1 && b2 && b3;
    }

    // v28
    public List<Pet> SAC160(Pet pet, EffectProperty_v2 pp)
    {
        // Shuffles a copy of the team with the target random table keyed by Mode.actionTotal, then
        // keeps the first howMany. If howMany exceeds the team size, Take returns the whole team.
        var howMany = (int) PP_WhereV(pp, 3, 1);
        return new List<Pet>(ShuffleList(new List<Pet>(GetTeam(pet.IsPlayer, pet.IsEnemy)), RandomTable.RT_KEY_TARGET,
            Mode.actionTotal).Take(howMany));
    }

    /// <summary>
    /// Builds the buff from an id (S index 0) with value V index 4 and unit U index 0, and its
    /// lifetime uses V index 5 and U index 1.
    /// </summary>
    public Status_Buff SAC160(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var id = PP_WhereS(pp, 0, 0);
        var v = PP_WhereV(pp, 4, 0);
        var u = PP_WhereU(pp, 0, 0);
        var v28 = BuffFromID(pet, target, id, v, u);
        v28.SetTiming((int) PP_WhereV(pp, 5, 3), PP_WhereU(pp, 1, 4));
        return v28;
    }

    // v31
    public List<Pet> SAC162(Pet pet, EffectProperty_v2 pp, bool success)
    {
        // `success` selects which F/M pair drives the target search: index 0 on success, index 1
        // otherwise.
        var force = 0;
        var middle = 0;
        if (success)
        {
            force = PP_WhereF(pp, 0, 2);
            middle = PP_WhereM(pp, 0, 1);
        }
        else
        {
            force = PP_WhereF(pp, 1, 2);
            middle = PP_WhereM(pp, 1, 1);
        }

        return SC_FindTargets(pet, force, middle, 0, 0, true);
    }

    // v31
    public Status_Buff SAC162(Pet pet, EffectProperty_v2 pp, Pet target, bool success)
    {
        // Both branches overwrite every initial value. Success reads S0, V1, U0, V2, U1, and
        // failure reads S1, V3, U2, V4, U3, for the id, amount, unit, round count and round unit.
        var bid = 0;
        var v = 1;
        var u = 1;
        var round = 1;
        var unit = 4;
        if (success)
        {
            bid = PP_WhereS(pp, 0, 0);
            v = (int) PP_WhereV(pp, 1, 0);
            u = PP_WhereU(pp, 0, 0);
            round = (int) PP_WhereV(pp, 2, 0);
            unit = PP_WhereU(pp, 1, 0);
        }
        else
        {
            bid = PP_WhereS(pp, 1, 0);
            v = (int) PP_WhereV(pp, 3, 0);
            u = PP_WhereU(pp, 2, 0);
            round = (int) PP_WhereV(pp, 4, 0);
            unit = PP_WhereU(pp, 3, 0);
        }

        // BuffFromID builds the buff from the chosen id and amount, then the chosen lifetime is
        // applied.
        var v31 = BuffFromID(pet, target, bid, v, u);
        v31.SetTiming(round, unit);
        return v31;
    }

    // v39/v152
    public List<Pet> SAC163(Pet pet, EffectProperty_v2 pp)
    {
        // Same search as SAC162's success branch: F and M index 0 passed to SC_FindTargets, with
        // the other arguments fixed.
        var force = 0;
        var middle = 0;

        force = PP_WhereF(pp, 0, 2);
        middle = PP_WhereM(pp, 0, 1);

        return SC_FindTargets(pet, force, middle, 0, 0, true);
    }
}

#endregion
