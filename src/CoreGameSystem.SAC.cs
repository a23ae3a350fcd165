/*
 * The skill-effect builders that checkAffectProperties (CoreGameSystem.AffectById) calls and the other
 * parts do not define. They follow CoreGameSystem.BuffDelegation: values come from the EffectProperty_v2 slots
 * through PP_WhereV/U/R/S/..., the result is the BuffNNN of the same number with its fields set,
 * and a buff's duration is read from the value/unit pair after its values (data unit 4 = round).
 * Builders of the "battle start" passives (4xx, 7xx, 8xx) last the whole battle. A builder whose
 * number has no BuffNNN and no other clue follows the nearest builder of its family; each says so.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    #region Shared

    // The generic "buff id in S" effect (as SAC14 and SAC449): S[s] is the buff id, V[v]/U[v] its
    // value and unit, V[t]/U[t] its duration. Null when BuffFromID gives nothing (unknown id or an
    // immune target); callers' addBuff ignores null.
    private StatusLimit SAC_BuffFromSlots(Pet pet, Pet target, EffectProperty_v2 pp, int s, int v, int t)
    {
        var id = PP_WhereS(pp, s, 0);
        var buff = BuffFromID(pet, target, id, PP_WhereV(pp, v, 0f), PP_WhereU(pp, v, 1));
        if (buff == null) return null;
        buff.SetTiming((int) PP_WhereV(pp, t, 1f), PP_WhereU(pp, t, 4));
        buff.affectId = id;
        buff.isEffect = true;
        return buff;
    }

    // Flags every buff of the target that the filter picks (and a skill may remove) as ended, at
    // most howMany of them (all when howMany is 0 or less), then takes them off. Returns the count.
    private int SAC_EndBuffs(Pet target, System.Func<Status_Buff, bool> pick, int howMany)
    {
        var cum = 0;
        foreach (var buff in target.GetAllBuffs<Status_Buff>(false, true, false))
        {
            if (buff.couldNotRemoveBySkill || !pick(buff)) continue;
            buff.isEnd = true;
            if (buff is StatusLimit) ((StatusLimit) buff).SetRemain(0);
            cum++;
            if (howMany > 0 && cum >= howMany) break;
        }
        if (cum > 0) target.RemoveEndedBuffs();
        return cum;
    }

    #endregion

    #region 2 - 99

    // 牽制
    public List<Pet> SAC2(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    public Buff2 SAC2(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // V0/U0/B0 is the base ability change; V1/U1 when it starts and V2/U2 how often it grows.
        var buff = new Buff2();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.startV = (int) PP_WhereV(pp, 1, 0);
        buff.startU = (SkillConditionUnit) PP_WhereU(pp, 1, (int) SkillConditionUnit.Round);
        buff.everyV = Mathf.Max(1, (int) PP_WhereV(pp, 2, 1));
        buff.everyU = (SkillConditionUnit) PP_WhereU(pp, 2, (int) SkillConditionUnit.Round);
        buff.SetTiming((int) PP_WhereV(pp, 3, 1), PP_WhereU(pp, 3, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // 封印
    public List<Pet> SAC6(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // The seal pushes the target's skill cooldown back by V0 turns (Buff423 holders are filtered
    // out by the caller, as Buff426 does for its own delay).
    public static void SAC6(CoreGameSystem core, Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var delay = Mathf.Max(1, (int) core.PP_WhereV(pp, 0, 1));
        target.IncSkillCD(delay);
        core.displayBuffText(Localization.Format("buff_cd_add", "+" + delay), target);
    }

    // 造成傷害: the buff id in S0 (139 destroys blocks), value V0/U0, duration V1/U1.
    public StatusLimit SAC10(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        return SAC_BuffFromSlots(pet, target, pp, 0, 0, 1);
    }

    // firmDef: damage taken down, as BuffFromID 12.
    public Status_Buff SAC62(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new BuffSelfDamage.Down();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // breakBarrier: ends the target's shields (V0 of them, all when 0).
    public void SAC63(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var howMany = (int) PP_WhereV(pp, 0, 0);
        if (SAC_EndBuffs(target, b => b is BuffPositive.BuffShield, howMany) > 0)
            displayBuffText(Localization.Get("buff_shield_break"), target);
    }

    // restrictDivine: V0 is the HP check the caller makes. At or above it the buff in S0 is given
    // (value V1/U1), below it the one in S1 (value V2/U2); both last V3/U3.
    public StatusLimit SAC64A(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        return SAC_BuffFromSlots(pet, target, pp, 0, 1, 3);
    }

    public StatusLimit SAC64B(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        return SAC_BuffFromSlots(pet, target, pp, 1, 2, 3);
    }

    // dmg received: damage taken up, as BuffFromID 15.
    public Status_Buff SAC66(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new BuffSelfDamage.Up();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    public Status_Buff SAC67(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Cut V0/U0 of each hit (capped at V2), heal back V1/U1 of the cut; ends after V3 attackers.
        var buff = new Buff67();
        buff.v1 = (int) PP_WhereV(pp, 0, 10);
        buff.u1 = PP_WhereU(pp, 0, 1);
        buff.v2 = (int) PP_WhereV(pp, 1, 10);
        buff.u2 = PP_WhereU(pp, 1, 1);
        buff.limit = (int) PP_WhereV(pp, 2, 5000);
        buff.times = (int) PP_WhereV(pp, 3, 2);
        buff.SetTiming((int) PP_WhereV(pp, 4, 1), PP_WhereU(pp, 4, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // 移動中廻避%up. No Buff68/Buff69: both build the dodge of SAC172, 68 against normal attacks
    // and 69 against skills.
    public Status_Buff SAC68(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = SAC172(pet, pp, target);
        buff.dodgeAttack = true;
        return buff;
    }

    public Status_Buff SAC69(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = SAC172(pet, pp, target);
        buff.dodgeAttack = false;
        return buff;
    }

    // dmg dealt: damage dealt up, against property P0 / clan C0 when set, as BuffFromID 11.
    public Status_Buff SAC70(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new BuffAttackDamage.Up();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.p = PP_WhereP(pp, 0, 0);
        buff.c = PP_WhereC(pp, 0, 0);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    public Status_Buff SAC72(Pet pet, EffectProperty_v2 pp)
    {
        // Buff72 times itself (one battle). U0 picks the step (12 a move, 4 a round), V1 the step
        // size and V2 the cap.
        var buff = new Buff72();
        buff.v1 = (int) PP_WhereV(pp, 0, 1);
        buff.u1 = PP_WhereU(pp, 0, 4);
        buff.v2 = (int) PP_WhereV(pp, 1, 5);
        buff.v3 = (int) PP_WhereV(pp, 2, 100);
        return buff;
    }

    public Status_Buff SAC73(Pet pet, EffectProperty_v2 pp)
    {
        // Drain V0 percent of the damage dealt, at most V1 a round, for V2/U2.
        var buff = new Buff73();
        buff.percent = PP_WhereV(pp, 0, 10) / 100f;
        buff.limit = (int) PP_WhereV(pp, 1, 0);
        buff.SetTiming((int) PP_WhereV(pp, 2, 1), PP_WhereU(pp, 2, 4));
        return buff;
    }

    public Status_Buff SAC74(Pet pet, EffectProperty_v2 pp)
    {
        // The passive copy of SAC73: same values, for the whole battle.
        var buff = new Buff74();
        buff.percent = PP_WhereV(pp, 0, 10) / 100f;
        buff.limit = (int) PP_WhereV(pp, 1, 0);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // 周りの衰弱: called once for each side of the pair; the caller links the two.
    public Buff75 SAC75(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff75();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // ターゲット衰弱. No Buff76: follows SAC75 with a plain ability cut on each team member.
    public Status_Buff SAC76(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new BuffAbility.Down();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // unlucky buff: extra damage V0/U0 against rune P0 and clan C0 (Buff79 has no timing).
    public Status_Buff SAC79(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff79();
        buff.p = PP_WhereP(pp, 0, 0);
        buff.c = PP_WhereC(pp, 0, 0);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        return buff;
    }

    public List<Pet> SAC89(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    public Status_Buff SAC89(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // An ability up that names the clan in C1 (C0 filters the targets).
        var buff = new Buff89();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        var clan = PP_WhereC(pp, 1, 0);
        if (clan > 0) buff.targetClan = PetClan.Get(clan);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // Damage from rune P0 / clan C0 cut by V0/U0 for the battle.
    public Status_Buff SAC91(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff91();
        var p = PP_WhereP(pp, 0, 0);
        buff.blockPetType = p > 0 ? (BlockType) p : BlockType.ANY_COLOR;
        buff.blockPetClan = PP_WhereC(pp, 0, 0);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // 강제로 힐: forced drop heal of V0 percent.
    public Status_Buff SAC94(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff94();
        buff.percent = PP_WhereV(pp, 0, 10);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    #endregion

    #region 106 - 172

    // No Buff106: the buff id in S0 on the caster, as SAC14 (value V0/U0, duration V1/U1).
    public StatusLimit SAC106(Pet pet, EffectProperty_v2 pp)
    {
        return SAC_BuffFromSlots(pet, pet, pp, 0, 0, 1);
    }

    public List<Pet> SAC113(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // No Buff113: the buff id in S0 on each target, as SAC14 (null-checked by the caller).
    public StatusLimit SAC113(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        return SAC_BuffFromSlots(pet, target, pp, 0, 0, 1);
    }

    // No Buff114: the buff id in S0 on the caster, as SAC106; the caller starts it at once.
    public StatusLimit SAC114(Pet pet, EffectProperty_v2 pp)
    {
        return SAC_BuffFromSlots(pet, pet, pp, 0, 0, 1);
    }

    // Cooldown up (115) and down (118) by V0; the caller changes the cooldowns.
    public List<Pet> SAC115(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    public List<Pet> SAC118(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Extra moves V0 (116 and 2015): a Status_Move, as Buff154; null with no value to give.
    public Status_Move SAC116(Pet pet, EffectProperty_v2 pp)
    {
        var extra = (int) PP_WhereV(pp, 0, 0);
        if (extra == 0) return null;
        var buff = new Status_Move();
        buff.extra = extra;
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // Damage for destroyed runes: BloodCost carries buff_121_desc. Every V0 runes R0 destroyed
    // deal V1 percent of the player's max HP.
    public Status_Buff SAC121(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new BloodCost();
        buff.runeNum = Mathf.Max(1, (int) PP_WhereV(pp, 0, 1));
        buff.targetRune = PP_WhereR(pp, 0, 17);
        buff.damageValue = (int) PP_WhereV(pp, 1, 10);
        return buff;
    }

    // 에이셔의 거울
    public Status_Buff SAC138(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff138();
        buff.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // 암의 저주: the attack-scaled DOT of BuffFromID 128 with V0/U0, for V1/U1.
    public Status_Buff SAC140(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff140();
        buff.sender = pet;
        buff.whichAbility = BuffAbility.Which.Attack;
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.v2 = buff.v;
        buff.u2 = buff.u;
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        buff.affectId = 128;
        return buff;
    }

    // v39/v152, as the older copy in CoreGameSystem_SAC.cs builds it: a BloodCost of V0 runes R0
    // dealing V1, timed V2 in unit U0. The timing takes once BloodCost is a StatusLimit (BuffFromID
    // case 121 already treats it as one).
    public Status_Buff SAC163(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var state = new BloodCost();
        state.runeNum = (int) PP_WhereV(pp, 0, 0f);
        state.targetRune = PP_WhereR(pp, 0);
        state.damageValue = (int) PP_WhereV(pp, 1, 0f);
        if ((Status_Buff) state is StatusLimit limit) limit.SetTiming((int) PP_WhereV(pp, 2, 0f), PP_WhereU(pp, 0));
        return state;
    }

    public List<Pet> SAC168(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Up to three buffs: S0..S2 with V0..V2/U0..U2, sharing the duration V3/U3 (as case 141). An
    // id of 0 or 999 marks an empty slot.
    public IEnumerable<Status_Buff> SAC168(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var list = new List<Status_Buff>();
        for (var i = 0; i < 3; i++)
        {
            var id = PP_WhereS(pp, i, 0);
            if (id <= 0 || id == 999) continue;
            var buff = BuffFromID(pet, target, id, PP_WhereV(pp, i, 1f), PP_WhereU(pp, i, 1));
            if (buff == null) continue;
            buff.SetTiming((int) PP_WhereV(pp, 3, 1f), PP_WhereU(pp, 3, 4));
            buff.affectId = id;
            buff.isEffect = true;
            list.Add(buff);
        }
        return list;
    }

    public List<Pet> SAC170(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Unmovable: the restrict of BuffFromID 140, for V0/U0.
    public Status_Buff SAC170(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new BuffNegative.Restrict2();
        buff.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, 4));
        buff.affectId = 140;
        return buff;
    }

    public List<Pet> SAC171(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Block Skill: the silence of BuffFromID 7 (immunity checked there), for V0/U0.
    public StatusLimit SAC171(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = BuffFromID(pet, target, 7, 0f, 1);
        if (buff == null) return null;
        buff.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, 4));
        buff.affectId = 7;
        return buff;
    }

    public List<Pet> SAC172(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Dodge: V0 percent chance (A0 the dodge kind), for V1/U1. Case 446 reuses it for skills.
    public BuffDodge SAC172(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new BuffDodge();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.activeType = PP_WhereA(pp, 0, 0);
        buff.dodgeAttack = true;
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    #endregion

    #region 202 - 216

    public List<Pet> SAC202(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Combo power V0/U0 capped at V1, for V2/U2.
    public Status_Buff SAC202(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff202();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.upper = (int) PP_WhereV(pp, 1, 100);
        buff.SetTiming((int) PP_WhereV(pp, 2, 1), PP_WhereU(pp, 2, 4));
        return buff;
    }

    public List<Pet> SAC205(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Attack up by V0 for each share of the base stat B0 (HP by default), for V1/U1.
    public Status_Buff SAC205(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff205();
        buff.baseAbility = (BuffAbility.Which) PP_WhereB(pp, 0, (int) BuffAbility.Which.HP);
        buff.each = PP_WhereV(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // Healing: V0/U0 of the caster's stat B0 (recovery by default), times the moves left for a
    // player caster.
    public float SAC206(Pet pet, EffectProperty_v2 pp)
    {
        var power = SDC_Damage(pet, PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, 1),
            (BuffAbility.Which) PP_WhereB(pp, 0, (int) BuffAbility.Which.Recovery));
        if (pet.IsPlayer) power *= Mathf.Max(1, MoveGetRemain());
        return power;
    }

    public List<Pet> SAC207(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    public Status_Buff SAC207(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff207();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    public List<Pet> SAC208(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Max cooldown up by V0; the caller runs CheckOver once it is attached.
    public Buff208 SAC208(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var inc = (int) PP_WhereV(pp, 0, 0);
        if (inc == 0) return null;
        var buff = new Buff208();
        buff.incCD = inc;
        return buff;
    }

    // 異なる属性/タイプ数による強化: V0/U0 of ability B0 per property P0 / clan C0 counted.
    public Status_Buff SAC209(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff209();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.p = PP_WhereP(pp, 0, 0);
        buff.c = PP_WhereC(pp, 0, 0);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // ClearChainLink. No Buff210: the buff id in S0 on the caster, as SAC106.
    public StatusLimit SAC210(Pet pet, EffectProperty_v2 pp)
    {
        return SAC_BuffFromSlots(pet, pet, pp, 0, 0, 1);
    }

    // No Buff211: the buff id in S0 on the caster, as SAC106 (null-checked by the caller).
    public StatusLimit SAC211(Pet pet, EffectProperty_v2 pp)
    {
        return SAC_BuffFromSlots(pet, pet, pp, 0, 0, 1);
    }

    // Renew: heals V0/U0 after every move, for V1/U1.
    public Status_Buff SAC212(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff212();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    public List<Pet> SAC213(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // 集中排除: ends the target's forced-targeting buffs (V0 of them, all when 0).
    public void SAC213(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        SAC_EndBuffs(target, b => b is BuffTargeting, (int) PP_WhereV(pp, 0, 0));
    }

    public List<Pet> SAC214(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Damage up V0/U0 once combo V1 is reached V2 times, for V3/U3.
    public Status_Buff SAC214(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff214();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.needCombo = (int) PP_WhereV(pp, 1, 1);
        buff.needTimes = (int) PP_WhereV(pp, 2, 1);
        buff.SetTiming((int) PP_WhereV(pp, 3, 1), PP_WhereU(pp, 3, 4));
        return buff;
    }

    // 增幅: each V0 runes R0 destroyed add V1 percent, at most V2, for V3/U3.
    public Status_Buff SAC215(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff215();
        buff.need = Mathf.Max(1, (int) PP_WhereV(pp, 0, 1));
        buff.r = PP_WhereR(pp, 0, 1);
        buff.extra = PP_WhereV(pp, 1, 100);
        buff.extraLimit = PP_WhereV(pp, 2, 100);
        buff.u = 1;
        buff.SetTiming((int) PP_WhereV(pp, 3, 1), PP_WhereU(pp, 3, 4));
        return buff;
    }

    public List<Pet> SAC216(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // No Buff216: a per-target action with no buff, following SAC51 with the other polarity: ends
    // up to V0 positive buffs of the target.
    public void SAC216(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        SAC_EndBuffs(target, b => b.isPositive && !b.isPassive, Mathf.Max(1, (int) PP_WhereV(pp, 0, 1)));
    }

    #endregion

    #region 401 - 449 (passives, battle start)

    // Chance V0 to add V1/U1 damage.
    public Status_Buff SAC401(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff401();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff402/Buff403: SAC401's chance, for normal attacks only (402) and skills only (403).
    public Status_Buff SAC402(Pet pet, EffectProperty_v2 pp)
    {
        var buff = (Buff401) SAC401(pet, pp);
        buff.effectSkill = false;
        return buff;
    }

    public Status_Buff SAC403(Pet pet, EffectProperty_v2 pp)
    {
        var buff = (Buff401) SAC401(pet, pp);
        buff.effectNormal = false;
        return buff;
    }

    // Chance V0 to add V1/U1 damage against properties P0 / P1.
    public Status_Buff SAC404(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff404();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.p1 = (BlockType) PP_WhereP(pp, 0, 0);
        buff.p2 = pp.AffectPropertys.Count > 1 ? (BlockType) PP_WhereP(pp, 1, 0) : BlockType.IGNORE;
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 to add V1/U1 damage against clans C0 / C1.
    public Status_Buff SAC405(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff405();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.clan1 = PP_WhereC(pp, 0, 0);
        buff.clan2 = PP_WhereC(pp, 1, 0);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 to take V1/U1 less damage from properties P0 / P1.
    public Status_Buff SAC406(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff406();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.property1 = (BlockType) PP_WhereP(pp, 0, 0);
        buff.property2 = (BlockType) PP_WhereP(pp, 1, (int) BlockType.NONE);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 to take V1/U1 less damage from clans C0 / C1.
    public Status_Buff SAC407(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff407();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.clan1 = PP_WhereC(pp, 0, 0);
        buff.clan2 = PP_WhereC(pp, 1, 0);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Ability B0 changed by V0/U0 for the battle.
    public Status_Buff SAC408(EffectProperty_v2 pp)
    {
        var buff = new Buff408();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff409: follows SAC408.
    public Status_Buff SAC409(EffectProperty_v2 pp)
    {
        return SAC408(pp);
    }

    // Chance V0 before each action to gain the buff id S0 (V1/U1) for V2 rounds.
    public Status_Buff SAC410(EffectProperty_v2 pp)
    {
        var buff = new Buff410();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.buffId = PP_WhereS(pp, 0, 0);
        buff.buffV = PP_WhereV(pp, 1, 10);
        buff.buffU = PP_WhereU(pp, 1, 1);
        buff.buffDuration = (int) PP_WhereV(pp, 2, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff411: follows SAC410, and gives nothing without a buff id.
    public Status_Buff SAC411(EffectProperty_v2 pp, Pet pet)
    {
        if (PP_WhereS(pp, 0, 0) <= 0) return null;
        return SAC410(pp);
    }

    // No Buff412 and nothing is added: the skill goes on only when the V0 percent roll succeeds.
    public bool SAC412(EffectProperty_v2 pp, Pet pet)
    {
        return _arcR.NextSuccess("Buff412", 100, PP_WhereV(pp, 0, 100));
    }

    // Takes V0/U0 less damage, V1 times.
    public Status_Buff SAC413(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff413();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), SkillConditionUnit.Count);
        return buff;
    }

    // No Buff414: follows SAC413.
    public Status_Buff SAC414(EffectProperty_v2 pp, Pet pet)
    {
        return SAC413(pp, pet);
    }

    // After a block, critical rate V0 for the next V1 actions.
    public Status_Buff SAC415(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff415();
        buff.critPercentWhenActivate = (int) PP_WhereV(pp, 0, 100);
        buff.affectCount = (int) PP_WhereV(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // When hit critically, chance V0 to give the buff id S0 (V1/U1) for V2 rounds, to the owner or
    // (F0 = 2) to the attacker.
    public Status_Buff SAC416(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff416();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.buffId = PP_WhereS(pp, 0, 0);
        buff.buffV = PP_WhereV(pp, 1, 10);
        buff.buffU = PP_WhereU(pp, 1, 1);
        buff.buffDuration = (int) PP_WhereV(pp, 2, 1);
        buff.targetSelf = PP_WhereF(pp, 0, 1) != 2;
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Critical hits drain V0 percent.
    public Status_Buff SAC417(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff417();
        buff.lifeStealPercent = PP_WhereV(pp, 0, 10);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // On a critical hit, chance V0 to give the buff id S0 (V1/U1) for V2 rounds.
    public Status_Buff SAC418(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff418();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.buffId = PP_WhereS(pp, 0, 0);
        buff.buffV = PP_WhereV(pp, 1, 10);
        buff.buffU = PP_WhereU(pp, 1, 1);
        buff.buffDuration = (int) PP_WhereV(pp, 2, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // On a critical hit, chance V0 to act on V1 percent of HP.
    public Status_Buff SAC419(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff419();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.HpPercent = PP_WhereV(pp, 1, 10);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // On a blocked hit, chance V0 to heal V1/U1.
    public Status_Buff SAC420(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff420();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // The next V2 attacks give the buff id S0 (V0/U0) for V1 rounds.
    public Status_Buff SAC421(EffectProperty_v2 pp, Pet pet)
    {
        var buff = new Buff421();
        buff.buffId = PP_WhereS(pp, 0, 0);
        buff.buffV = (int) PP_WhereV(pp, 0, 10);
        buff.buffU = PP_WhereU(pp, 0, 1);
        buff.duration = (int) PP_WhereV(pp, 1, 1);
        buff.SetTiming((int) PP_WhereV(pp, 2, 1), SkillConditionUnit.Count);
        return buff;
    }

    // Chance V0 to shake off an incoming buff of affect id S0.
    public Status_Buff SAC422(EffectProperty_v2 pp)
    {
        var buff = new Buff422();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.targetAffectId = PP_WhereS(pp, 0, 0);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 to resist seals and cooldown delays.
    public Status_Buff SAC423(EffectProperty_v2 pp)
    {
        var buff = new Buff423();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 to revive with V1 percent HP.
    public Status_Buff SAC424(EffectProperty_v2 pp)
    {
        var buff = new Buff424();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.revivePercent = PP_WhereV(pp, 1, 50) / 100f;
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // At or below V0 percent HP, gain the buff id S0 (V1/U1) for V2 rounds, V3 times.
    public Status_Buff SAC425(EffectProperty_v2 pp)
    {
        var buff = new Buff425();
        buff.percent = PP_WhereV(pp, 0, 30);
        buff.buffId = PP_WhereS(pp, 0, 0);
        buff.buffV = PP_WhereV(pp, 1, 10);
        buff.buffU = PP_WhereU(pp, 1, 1);
        buff.duration = (int) PP_WhereV(pp, 2, 1);
        buff.SetTiming((int) PP_WhereV(pp, 3, 1), SkillConditionUnit.Count);
        return buff;
    }

    // On a critical hit, chance V0 to delay the victim's skill by V1.
    public Status_Buff SAC426(EffectProperty_v2 pp)
    {
        var buff = new Buff426();
        buff.percentActive = PP_WhereV(pp, 0, 100);
        buff.cdDelay = (int) PP_WhereV(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // A kill heals V0/U0.
    public Status_Buff SAC427(EffectProperty_v2 pp)
    {
        var buff = new Buff427();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // A kill gives ability up V0/U0 for V1 rounds.
    public Status_Buff SAC428(EffectProperty_v2 pp)
    {
        var buff = new Buff428();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.duration = (int) PP_WhereV(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 to turn away a critical hit.
    public Status_Buff SAC429(EffectProperty_v2 pp)
    {
        var buff = new Buff429();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Chance V0 of a chase attack of V1/U1.
    public Status_Buff SAC430(EffectProperty_v2 pp)
    {
        var buff = new Buff430();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.v = PP_WhereV(pp, 1, 100);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // When a normal attack is blocked, chance V0 to give the attacker the buff id S0 (V1/U1) for V2
    // rounds.
    public Status_Buff SAC431(EffectProperty_v2 pp)
    {
        var buff = new Buff431();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.buffId = PP_WhereS(pp, 0, 0);
        buff.buffV = PP_WhereV(pp, 1, 10);
        buff.buffU = PP_WhereU(pp, 1, 1);
        buff.buffDuration = (int) PP_WhereV(pp, 2, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff432: follows SAC431.
    public Status_Buff SAC432(EffectProperty_v2 pp)
    {
        return SAC431(pp);
    }

    // 신성한 보호막: built from the pet that carries it; V0/U0 and V1/U1 size it, V2/U2 time it.
    public Status_Buff SAC435(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff435();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.v2 = PP_WhereV(pp, 1, 10);
        buff.u2 = PP_WhereU(pp, 1, 1);
        buff.SetTiming((int) PP_WhereV(pp, 2, 1), PP_WhereU(pp, 2, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // Heal V0/U0 of the healed pet's stat B0 (max HP by default).
    public float SAC437Heal(Pet pet, EffectProperty_v2 pp)
    {
        return SDC_Damage(pet, PP_WhereV(pp, 0, 0), PP_WhereU(pp, 0, 1),
            (BuffAbility.Which) PP_WhereB(pp, 0, (int) BuffAbility.Which.MaxHP));
    }

    // With the heal, the buff id S0 (V1/U1) for V2/U2.
    public StatusLimit SAC437Buff(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        return SAC_BuffFromSlots(pet, target, pp, 0, 1, 2);
    }

    // No Buff438: the buff id in S0 on the caster, as SAC106.
    public StatusLimit SAC438(Pet pet, EffectProperty_v2 pp)
    {
        return SAC_BuffFromSlots(pet, pet, pp, 0, 0, 1);
    }

    // buff_first + reduce part: called once for each side of the pair; the caller links the two.
    public Buff440 SAC440(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff440();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // The V0 percent roll of SAC449 ("Buff442"), for any buff id S0 (V1/U1), for V2 rounds.
    public StatusLimit SAC442(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        if (!_arcR.NextSuccess("Buff442", 100, (int) PP_WhereV(pp, 0, 100f)))
        {
            displayBuffText(Localization.Get("buff_miss"), target);
            return null;
        }
        var id = PP_WhereS(pp, 0, 0);
        var buff = BuffFromID(pet, target, id, PP_WhereV(pp, 1, 1f), PP_WhereU(pp, 1, 4));
        if (buff == null) return null;
        buff.SetTiming((int) PP_WhereV(pp, 2, 1f), 4);
        buff.affectId = id;
        buff.isEffect = true;
        return buff;
    }

    // No Buff443/444/445: per-target actions with no buff; they follow SAC41, which hands the
    // target to SAC40's rolled dispel (Skill40 slots: chance V0, count V1).
    public void SAC443(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        SAC40(pet, pp, target);
    }

    public void SAC444(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        SAC40(pet, pp, target);
    }

    public void SAC445(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        SAC40(pet, pp, target);
    }

    // Chance V0 to resist the buff id S0.
    public Status_Buff SAC447(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var buff = new Buff447();
        buff.activePercent = PP_WhereV(pp, 0, 100);
        buff.immuneBuffId = PP_WhereS(pp, 0, 0);
        buff.immuneBuffName = BuffTypeFromID(buff.immuneBuffId).Name;
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // erase debuff: ends up to V0 negative buffs of the target (all when 0), then gives the buff
    // id S0 (V1/U1) for V2/U2 when one is set.
    public StatusLimit SAC448(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        SAC_EndBuffs(target, b => b.isNegative, (int) PP_WhereV(pp, 0, 0));
        if (PP_WhereS(pp, 0, 0) <= 0) return null;
        return SAC_BuffFromSlots(pet, target, pp, 0, 1, 2);
    }

    #endregion

    #region 700 - 710 (block arrival)

    // Defend: hits the owner's side with V0 every V1 rounds.
    public Status_Buff SAC700(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff700();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.everyV = Mathf.Max(1, (int) PP_WhereV(pp, 1, 1));
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Only Value: damage taken down by V0.
    public Status_Buff SAC701(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff701();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // CMD Value: attack bonus V1 in a move that destroys at least V0 runes of R0.
    public Status_Buff SAC702(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff702();
        buff.a = (int) PP_WhereV(pp, 0, 1);
        buff.b = PP_WhereR(pp, 0, 0);
        buff.c = PP_WhereV(pp, 1, 10);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    public List<Pet> SAC703(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    // Team Value. No Buff703: SAC702's bonus on each team member.
    public Status_Buff SAC703(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        return SAC702(target, pp);
    }

    // Every V0 rounds, V1 control effects are removed.
    public Status_Buff SAC704(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff704();
        buff.each = Mathf.Max(1, (int) PP_WhereV(pp, 0, 1));
        buff.howMany = (int) PP_WhereV(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No damage from attacks and skills (705), normal attacks (706), skills (707), for V0/U0.
    public Status_Buff SAC705(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new BuffPositive.NoDamage.Both();
        buff.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, (int) SkillConditionUnit.Battle));
        return buff;
    }

    public Status_Buff SAC706(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new BuffPositive.NoDamage.NormalOnly();
        buff.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, (int) SkillConditionUnit.Battle));
        return buff;
    }

    public Status_Buff SAC707(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new BuffPositive.NoDamage.SkillOnly();
        buff.SetTiming((int) PP_WhereV(pp, 0, 1), PP_WhereU(pp, 0, (int) SkillConditionUnit.Battle));
        return buff;
    }

    // Poison (708) and burn (709) damage taken at V0 percent.
    public Status_Buff SAC708(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new BuffPositive.PoisonReduce();
        buff.percent = PP_WhereV(pp, 0, 100) / 100f;
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    public Status_Buff SAC709(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new BuffPositive.BurnReduce();
        buff.percent = PP_WhereV(pp, 0, 100) / 100f;
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff710 and nothing is added: a board action, following SAC136's rune helpers. V0 runes
    // of R0 on the board turn into R1.
    public void SAC710(Pet pet, EffectProperty_v2 pp)
    {
        SAC_RuneChange(pet, pp);
    }

    private void SAC_RuneChange(Pet pet, EffectProperty_v2 pp)
    {
        var from = SC_RunesInBoard(PP_WhereR(pp, 0, 0));
        var to = SC_RuneSR(PP_WhereR(pp, 1, 0));
        var howMany = (int) PP_WhereV(pp, 0, from.Count);
        if (from.Count == 0 || howMany <= 0) return;
        SC_RuneSwapAuto(pet, from, howMany, to);
    }

    #endregion

    #region 801 - 833 (block action)

    // defend / GET / CMD at block action: the counterparts of SAC700 / SAC701 / SAC702 (block
    // arrival); no Buff801..803.
    public Status_Buff SAC801(Pet pet, EffectProperty_v2 pp)
    {
        return SAC700(pet, pp);
    }

    public Status_Buff SAC802(Pet pet, EffectProperty_v2 pp)
    {
        return SAC701(pet, pp);
    }

    public Status_Buff SAC803(Pet pet, EffectProperty_v2 pp)
    {
        return SAC702(pet, pp);
    }

    // 伤人法阵1: hits V0/U0 from move/round V1, every V2 of unit U2.
    public Status_Buff SAC804(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff804();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.startV = (int) PP_WhereV(pp, 1, 1);
        buff.everyV = Mathf.Max(1, (int) PP_WhereV(pp, 2, 1));
        buff.everyU = (SkillConditionUnit) PP_WhereU(pp, 2, (int) SkillConditionUnit.Round);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // 束缚: SAC2's growing ability change (Buff806 is a Buff2) for the battle.
    public Status_Buff SAC806(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff806();
        buff.whichAbility = (BuffAbility.Which) PP_WhereB(pp, 0, 1);
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.startV = (int) PP_WhereV(pp, 1, 0);
        buff.startU = (SkillConditionUnit) PP_WhereU(pp, 1, (int) SkillConditionUnit.Round);
        buff.everyV = Mathf.Max(1, (int) PP_WhereV(pp, 2, 1));
        buff.everyU = (SkillConditionUnit) PP_WhereU(pp, 2, (int) SkillConditionUnit.Round);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff815: follows SAC814.
    public Status_Buff SAC815(Pet pet, EffectProperty_v2 pp)
    {
        return SAC814(pet, pp);
    }

    // No Buff817: follows SAC816.
    public Status_Buff SAC817(Pet pet, EffectProperty_v2 pp)
    {
        return SAC816(pet, pp);
    }

    // 隐藏结界2: hides V0 blocks each round.
    public Status_Buff SAC818(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff818();
        buff.howMany = (int) PP_WhereV(pp, 0, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // 伤人法阵3: burns V0 blocks each round, each hitting V1/U1.
    public Status_Buff SAC819(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff819();
        buff.howMany = (int) PP_WhereV(pp, 0, 5);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Flames on V0 columns, hitting V1/U1 and lasting V2 rounds.
    public Status_Buff SAC820(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff820();
        buff.line = (int) PP_WhereV(pp, 0, 1);
        buff.v = PP_WhereV(pp, 1, 10);
        buff.u = PP_WhereU(pp, 1, 1);
        buff.round = (int) PP_WhereV(pp, 2, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // Builds a wall every V0 rounds.
    public Status_Buff SAC821(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff821();
        buff.wallRound = Mathf.Max(1, (int) PP_WhereV(pp, 0, 1));
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff822/Buff823: follow SAC821.
    public Status_Buff SAC822(Pet pet, EffectProperty_v2 pp)
    {
        return SAC821(pet, pp);
    }

    public Status_Buff SAC823(Pet pet, EffectProperty_v2 pp)
    {
        return SAC821(pet, pp);
    }

    // Three Buff824 hits each round, one per value slot (A: V0/U0, B: V1/U1, C: V2/U2).
    private Status_Buff SAC824(EffectProperty_v2 pp, int slot)
    {
        var buff = new Buff824();
        buff.v = PP_WhereV(pp, slot, 10);
        buff.u = PP_WhereU(pp, slot, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    public Status_Buff SAC824A(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 0); }
    public Status_Buff SAC824B(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 1); }
    public Status_Buff SAC824C(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 2); }

    // No Buff825..829: follow SAC824A (one hit from V0/U0).
    public Status_Buff SAC825(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 0); }
    public Status_Buff SAC826(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 0); }
    public Status_Buff SAC827(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 0); }
    public Status_Buff SAC828(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 0); }
    public Status_Buff SAC829(Pet pet, EffectProperty_v2 pp) { return SAC824(pp, 0); }

    // Attack scaled by V0.
    public Status_Buff SAC830(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Buff830();
        buff.v = PP_WhereV(pp, 0, 10);
        buff.u = PP_WhereU(pp, 0, 1);
        buff.SetTiming(1, SkillConditionUnit.Battle);
        return buff;
    }

    // No Buff833 and nothing is added: follows SAC710's rune change.
    public void SAC833(Pet pet, EffectProperty_v2 pp)
    {
        SAC_RuneChange(pet, pp);
    }

    #endregion

    #region 2010 - 98009201

    // No Buff2010/Buff2012 and nothing is added: follow SAC710's rune change.
    public void SAC2010(Pet pet, EffectProperty_v2 pp)
    {
        SAC_RuneChange(pet, pp);
    }

    public void SAC2012(Pet pet, EffectProperty_v2 pp)
    {
        SAC_RuneChange(pet, pp);
    }

    // No Buff2021: follows SAC116 (the 2015 extra moves), without the move change the caller
    // makes for 2015; gives an empty move buff when V0 is 0, since the caller does not null-check.
    public Status_Move SAC2021(Pet pet, EffectProperty_v2 pp)
    {
        var buff = new Status_Move();
        buff.extra = (int) PP_WhereV(pp, 0, 0);
        buff.SetTiming((int) PP_WhereV(pp, 1, 1), PP_WhereU(pp, 1, 4));
        return buff;
    }

    // Block destroy triggers: BloodCost is the one BlockDestroyTrigger (SAC121's values).
    public BlockDestroyTrigger SAC2022(Pet pet, EffectProperty_v2 pp)
    {
        var buff = (BloodCost) SAC121(pet, pp);
        buff.buffCaster = pet;
        return buff;
    }

    public BlockDestroyTrigger SAC2023(Pet pet, EffectProperty_v2 pp)
    {
        return SAC2022(pet, pp);
    }

    public BlockDestroyTrigger SAC98009201(Pet pet, EffectProperty_v2 pp)
    {
        return SAC2022(pet, pp);
    }

    // buff debug: any buff id S0 (V0/U0, V1/U1) on the entry's targets; a passive one stays.
    public List<Pet> SAC9999(Pet pet, EffectProperty_v2 pp)
    {
        return SC_FindTargets(pet, pp);
    }

    public StatusLimit SAC9999(Pet pet, EffectProperty_v2 pp, Pet target, bool isPassive)
    {
        var buff = SAC_BuffFromSlots(pet, target, pp, 0, 0, 1);
        if (buff != null && isPassive) buff.dontRemove = true;
        return buff;
    }

    #endregion
}
