/*
 * Turns numeric buff IDs from skill effect data into StatusLimit objects and collects the pets
 * those effects apply to. The public five-argument BuffFromID handles IDs that carry a value and
 * unit. When it produces nothing, it falls back to the private three-argument overload, which
 * handles fixed-value and control effects. Both overloads check the target's negativeImmune flags
 * before building harmful effects, and show a localized message through pet.core.displayBuffText
 * when one is blocked. SAC11 and SAC14 each pair a target-gathering overload (through
 * SC_FindTargets) with a buff-building overload that reads its turns and unit from the second
 * value and unit entries. SAC12 and SAC13 build ForceTargetBuff objects from the same
 * EffectProperty_v2 data, and BuffTypeFromID maps IDs to a runtime type.
 */
using System;
using System.Collections.Generic;
using GameEngine_Pet;
using GameEngine_Pet.Skill;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public partial class CoreGameSystem : MonoBehaviour
{

    /// <summary>
    /// Builds the status object for buff ID b, using v as its value and u as its value unit; pet is
    /// the caster and target is the receiver. IDs this switch does not handle, and IDs whose case
    /// leaves statusLimit null, are passed to the three-argument overload. Any non-null result gets
    /// buffCaster and affectId stamped at the end. The method returns null when the target is
    /// immune or neither switch knows the ID; for example, b = 16 breaks here and has no case in
    /// the fallback either.
    /// </summary>
    public static GameEngine_Pet.Skill.StatusLimit BuffFromID(Pet pet, Pet target, int b, float v, int u)
    {
        // Stays null unless a case assigns it; the null check after the switch depends on that.
        StatusLimit statusLimit = null;
        switch (b)
        {
            // Burn over time. The target's Burning immunity is checked first; a blocked burn shows
            // a message and leaves statusLimit null. The fallback has no case 1, so the caller
            // then gets null.
            case 1:
                if (!target.negativeImmune.Burning)
                {
                    GameEngine_Pet.Skill.DOT.Burn burn = new GameEngine_Pet.Skill.DOT.Burn();
                    burn.sender = pet;
                    burn.whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Attack;
                    burn.v2 = v;
                    burn.u2 = u;
                    // Every DOT built here gets SetTiming(1, 11). Callers such as SAC14 call
                    // SetTiming again afterwards with values from the effect data.
                    burn.SetTiming(1, 11);
                    statusLimit = burn;
                    break;
                }
                pet.core.displayBuffText(Localization.Get("buff_no_burn"), target, 0f);
                break;
            // Same shape as case 1, but guarded by the Poisoned immunity flag and given its own
            // message key.
            case 3:
                if (!target.negativeImmune.Poisoned)
                {
                    GameEngine_Pet.Skill.DOT.Poison poison = new GameEngine_Pet.Skill.DOT.Poison();
                    poison.sender = pet;
                    poison.whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Attack;
                    poison.v2 = v;
                    poison.u2 = u;
                    poison.SetTiming(1, 11);
                    statusLimit = poison;
                    break;
                }
                pet.core.displayBuffText(Localization.Get("buff_no_poison"), target, 0f);
                break;
            // Plague differs from burn and poison only in using the Recovery ability instead of
            // Attack, and in its Plagued immunity flag.
            case 9998:
                if (!target.negativeImmune.Plagued)
                {
                    GameEngine_Pet.Skill.DOT.Plague plague = new GameEngine_Pet.Skill.DOT.Plague();
                    plague.sender = pet;
                    plague.whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Recovery;
                    plague.v2 = v;
                    plague.u2 = u;
                    plague.SetTiming(1, 11);
                    statusLimit = plague;
                    break;
                }
                pet.core.displayBuffText(Localization.Get("buff_no_plague"), target, 0f);
                break;
            // Case 9 leaves whichAbility at its default. Case 116 builds the same type with
            // Recovery and gets no kizuna boost.
            case 9:
                // Only when the caster's kizunaOpen is set, the value returned by
                // GetBoost<AttackUp> is added to v before v is stored. The stored amount is
                // therefore the base value plus the boost.
                if (pet.kizunaOpen)
                {
                    v += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.AttackUp>(pet, v);
                }
                statusLimit = new GameEngine_Pet.Skill.BuffAbility.Up
                {
                    v = v,
                    u = u
                };
                break;
            // Heal over time that repeats every 1 round; only value and unit come from the caller.
            case 10:
                statusLimit = new GameEngine_Pet.Skill.BuffPositive.KeepHeal
                {
                    v = v,
                    u = u,
                    every = 1,
                    unit = SkillConditionUnit.Round
                };
                break;
            case 11:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    v = v,
                    u = u
                };
                break;
            // Twelve IDs share one BuffSelfDamage.Down, and the chain below narrows it to one
            // color through typeOnly. IDs 12 and 13 match no branch and leave typeOnly at its
            // default.
            case 12:
            case 13:
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 57:
            case 72:
                // Uses the DefenceAttack boost, unlike case 9, which uses AttackUp; the condition
                // is the same kizunaOpen flag.
                if (pet.kizunaOpen)
                {
                    v += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DefenceAttack>(pet, v);
                }
                GameEngine_Pet.Skill.BuffSelfDamage.Down down = new GameEngine_Pet.Skill.BuffSelfDamage.Down();
                down.v = v;
                down.u = u;
                // Each color has two IDs: 24 and 28 are red, 25 and 29 blue, 23 and 27 green, 26
                // and 30 yellow, and 57 and 72 dark.
                if (b == 24 || b == 28)
                {
                    down.typeOnly = BlockType.COLOR_RED;
                }
                else if (b == 25 || b == 29)
                {
                    down.typeOnly = BlockType.COLOR_BLUE;
                }
                else if (b == 23 || b == 27)
                {
                    down.typeOnly = BlockType.COLOR_GREEN;
                }
                else if (b == 26 || b == 30)
                {
                    down.typeOnly = BlockType.COLOR_YELLOW;
                }
                else if (b == 57 || b == 72)
                {
                    down.typeOnly = BlockType.COLOR_DARK;
                }
                statusLimit = down;
                break;
            case 14:
                statusLimit = new GameEngine_Pet.Skill.Buff14
                {
                    v = v
                };
                break;
            // Mirrors the Down group above, but with one ID per color (38 red to 41 yellow, 58
            // dark). IDs 15 and 37 leave typeOnly at its default, and no kizuna boost is applied.
            case 15:
            case 37:
            case 38:
            case 39:
            case 40:
            case 41:
            case 58:
                GameEngine_Pet.Skill.BuffSelfDamage.Up up = new GameEngine_Pet.Skill.BuffSelfDamage.Up();
                up.v = v;
                up.u = u;
                if (b == 38)
                {
                    up.typeOnly = BlockType.COLOR_RED;
                }
                else if (b == 39)
                {
                    up.typeOnly = BlockType.COLOR_BLUE;
                }
                else if (b == 40)
                {
                    up.typeOnly = BlockType.COLOR_GREEN;
                }
                else if (b == 41)
                {
                    up.typeOnly = BlockType.COLOR_YELLOW;
                }
                else if (b == 58)
                {
                    up.typeOnly = BlockType.COLOR_DARK;
                }
                statusLimit = up;
                break;
            // These IDs leave statusLimit null. The fallback has no cases for 16 to 22 either, so
            // the method returns null for them.
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
                break;
            // Breaking with null here sends 31 and 32 to the fallback, where 31 becomes Corruption
            // (with its immunity check) and 32 becomes BuffPositive.Sleep.
            case 31:
            case 32:
                break;
            // The Up cases that follow pair two IDs per p value: 33/45 give p = 1, 34/46 give p =
            // 2, and so on up to 70/73 with p = 5.
            case 33:
            case 45:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    p = 1,
                    v = v,
                    u = u
                };
                break;
            case 34:
            case 46:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    p = 2,
                    v = v,
                    u = u
                };
                break;
            case 35:
            case 47:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    p = 3,
                    v = v,
                    u = u
                };
                break;
            case 36:
            case 48:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    p = 4,
                    v = v,
                    u = u
                };
                break;
            case 70:
            case 73:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    p = 5,
                    v = v,
                    u = u
                };
                break;
            case 42:
                statusLimit = new GameEngine_Pet.Skill.BuffAbility.Down
                {
                    v = v,
                    u = u
                };
                break;
            // Plain Down with p left at its default. Cases 59 to 63 set p from 1 to 5 in ID order.
            case 43:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
                {
                    v = v,
                    u = u
                };
                break;
            case 59:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
                {
                    p = 1,
                    v = v,
                    u = u
                };
                break;
            case 60:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
                {
                    p = 2,
                    v = v,
                    u = u
                };
                break;
            case 61:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
                {
                    p = 3,
                    v = v,
                    u = u
                };
                break;
            case 62:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
                {
                    p = 4,
                    v = v,
                    u = u
                };
                break;
            case 63:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Down
                {
                    p = 5,
                    v = v,
                    u = u
                };
                break;
            case 44:
                statusLimit = new GameEngine_Pet.Skill.BuffHeal.Up
                {
                    v = v,
                    u = u
                };
                break;
            case 96:
                statusLimit = new GameEngine_Pet.Skill.BuffHeal.Down
                {
                    v = v,
                    u = u
                };
                break;
            // Clan-restricted damage-taken reduction. The clan index is b minus 97, so b = 100
            // resolves to PetClan.Get(3).
            case 98:
            case 99:
            case 100:
            case 101:
                GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down down2 = new GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down
                {
                    v = v,
                    u = u
                };
                if (b == 98)
                {
                    down2.clanOnly = PetClan.Get(1);
                }
                else if (b == 99)
                {
                    down2.clanOnly = PetClan.Get(2);
                }
                else if (b == 100)
                {
                    down2.clanOnly = PetClan.Get(3);
                }
                else if (b == 101)
                {
                    down2.clanOnly = PetClan.Get(4);
                }
                statusLimit = down2;
                break;
            // Same layout as the Down group, with the clan index at b minus 101, so b = 102
            // resolves to PetClan.Get(1).
            case 102:
            case 103:
            case 104:
            case 105:
                GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up up2 = new GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up
                {
                    v = v,
                    u = u
                };
                if (b == 102)
                {
                    up2.clanOnly = PetClan.Get(1);
                }
                else if (b == 103)
                {
                    up2.clanOnly = PetClan.Get(2);
                }
                else if (b == 104)
                {
                    up2.clanOnly = PetClan.Get(3);
                }
                else if (b == 105)
                {
                    up2.clanOnly = PetClan.Get(4);
                }
                statusLimit = up2;
                break;
            // Cases 106 and 107 build the same type with opposite affectNormal and affectSkill
            // flags. Each reduces only one of the two attack kinds.
            case 106:
                statusLimit = new GameEngine_Pet.Skill.BuffSelfDamage.Down
                {
                    v = v,
                    u = u,
                    affectNormal = false,
                    affectSkill = true
                };
                break;
            case 107:
                statusLimit = new GameEngine_Pet.Skill.BuffSelfDamage.Down
                {
                    v = v,
                    u = u,
                    affectNormal = true,
                    affectSkill = false
                };
                break;
            case 108:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageReflect.SkillReflect
                {
                    v = v,
                    u = u
                };
                break;
            case 109:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageReflect.NormalReflect
                {
                    v = v,
                    u = u
                };
                break;
            // Only a positive v builds Vampire here, with percent = v / 100, so v = 20 gives 0.2.
            // With v of zero or less, statusLimit stays null and the fallback returns Vampire with
            // a fixed percent of 0.1.
            case 85:
                if (v > 0f)
                {
                    statusLimit = new GameEngine_Pet.Skill.BuffPositive.Vampire
                    {
                        percent = v / 100f
                    };
                }
                break;
            // v is stored as lost and u is not used. This case always builds the object here, so
            // the fallback's own case 111 is not reached from this method.
            case 111:
                statusLimit = new GameEngine_Pet.Skill.BuffNegative.Penalty
                {
                    lost = v
                };
                break;
            // v goes to percent unchanged. The repeat interval is fixed at every 1 round, and u is
            // not used.
            case 112:
                statusLimit = new GameEngine_Pet.Skill.Buff66
                {
                    percent = v,
                    everyV = 1,
                    everyU = SkillConditionUnit.Round
                };
                break;
            case 113:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageReflect.RuneReflect
                {
                    v = v,
                    u = u
                };
                break;
            case 116:
                statusLimit = new GameEngine_Pet.Skill.BuffAbility.Up
                {
                    whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Recovery,
                    v = v,
                    u = u
                };
                break;
            // The Up cases for 117 to 120 set c from 1 to 4 in ID order. Case 122 sits between
            // them only in source order, which has no effect on matching.
            case 117:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    c = 1,
                    v = v,
                    u = u
                };
                break;
            case 118:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    c = 2,
                    v = v,
                    u = u
                };
                break;
            case 122:
                statusLimit = new GameEngine_Pet.Skill.BuffStealth();
                break;
            case 119:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    c = 3,
                    v = v,
                    u = u
                };
                break;
            case 120:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.Up
                {
                    c = 4,
                    v = v,
                    u = u
                };
                break;
            // v is floored to an int, so v = 33.9 gives damageValue 33. u is ignored.
            case 121:
                statusLimit = new GameEngine_Pet.Skill.BloodCost
                {
                    damageValue = Mathf.FloorToInt(v)
                };
                break;
            // Both v1 and v2 take the same floored value and both units take u; for example, v =
            // 12.7 stores 12 twice. limit and times are fixed at 5000 and 2.
            case 123:
                statusLimit = new GameEngine_Pet.Skill.Buff67
                {
                    v1 = Mathf.FloorToInt(v),
                    u1 = u,
                    v2 = Mathf.FloorToInt(v),
                    u2 = u,
                    limit = 5000,
                    times = 2
                };
                break;
            // Takes no value or unit from the caller.
            case 128:
                statusLimit = new GameEngine_Pet.Skill.Buff140();
                break;
            case 129:
                statusLimit = new GameEngine_Pet.Skill.BuffAbsorbDamage
                {
                    absorbPercent = v
                };
                break;
            case 130:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.NormalUp
                {
                    v = v,
                    u = u
                };
                break;
            case 131:
                statusLimit = new GameEngine_Pet.Skill.BuffAttackDamage.SkillUp
                {
                    v = v,
                    u = u
                };
                break;
            case 132:
                statusLimit = new GameEngine_Pet.Skill.BuffHealAffect
                {
                    v = v,
                    u = u
                };
                break;
            // Builds the same burn as case 1 but does not consult target.negativeImmune, so it
            // applies regardless of the Burning flag.
            case 133:
                GameEngine_Pet.Skill.DOT.Burn burn2 = new GameEngine_Pet.Skill.DOT.Burn();
                burn2.sender = pet;
                burn2.whichAbility = GameEngine_Pet.Skill.BuffAbility.Which.Attack;
                burn2.v2 = v;
                burn2.u2 = u;
                burn2.SetTiming(1, 11);
                statusLimit = burn2;
                break;
            // Cases 134 to 138 differ only in targetProperty, set to red, blue, green, yellow and
            // dark in ID order.
            case 134:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_RED,
                    v = v,
                    u = u
                };
                break;
            case 135:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_BLUE,
                    v = v,
                    u = u
                };
                break;
            case 136:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_GREEN,
                    v = v,
                    u = u
                };
                break;
            case 137:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_YELLOW,
                    v = v,
                    u = u
                };
                break;
            case 138:
                statusLimit = new GameEngine_Pet.Skill.BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_DARK,
                    v = v,
                    u = u
                };
                break;
            // Value and unit go into the v2 and u2 fields, as with the DOT classes.
            case 139:
                statusLimit = new GameEngine_Pet.Skill.Buff434
                {
                    v2 = v,
                    u2 = u
                };
                break;
            case 140:
                statusLimit = new GameEngine_Pet.Skill.BuffNegative.Restrict2();
                break;
        }
        // The fallback is reached for unknown IDs, for blocked immunities, for IDs whose case
        // deliberately leaves null (16 to 22, 31, 32), and for case 85 with a non-positive v.
        if (statusLimit == null)
        {
            statusLimit = CoreGameSystem.BuffFromID(pet, target, b);
        }
        // Stamped after the fallback, so buffCaster and affectId are also set on objects the
        // three-argument overload builds; that overload does not set them itself.
        if (statusLimit != null)
        {
            statusLimit.buffCaster = pet;
            statusLimit.affectId = b;
        }
        return statusLimit;
    }

    /// <summary>
    /// Gathers targets from the first faction, characteristic and property entries of pp, with clan
    /// fixed at 0. pp must hold at least one entry in each of those three collections. The
    /// remaining arguments to SC_FindTargets are constants.
    /// </summary>
    protected List<Pet> SAC11(Pet pet, EffectProperty_v2 pp)
    {
        int factionesId = pp.AffectFactions[0].ID;
        int characteristicesId = pp.AffectCharacteristics[0].ID;
        int propertyId = pp.AffectPropertys[0].ID;
        return SC_FindTargets(pet, factionesId, characteristicesId, propertyId, 0,
                true, false, false, false, null);
    }

    /// <summary>
    /// Builds the buff for one target through the three-argument overload, so only IDs listed in
    /// that switch produce an object. The value-carrying IDs handled by the five-argument overload
    /// return null here.
    /// </summary>
    protected Status_Buff SAC11(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Timing comes from index 1, not 0; for example, AffectValues[1] = 2.9 becomes 2 turns.
        int turns = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int unit = pp.AffectUnits[1].ID;
        int buffId = pp.AffectBuffs[0].ID;
        // Call ordering matters: the defaults set inside BuffFromID, such as SetTiming(1,
        // SkillConditionUnit.Battle) for Buff151, are followed by the SetTiming call below.
        StatusLimit statusLimit = CoreGameSystem.BuffFromID(pet, target, buffId);
        // A null result (immune target or unknown ID) is returned as is, without timing or flags.
        if (statusLimit != null)
        {
            statusLimit.SetTiming(turns, unit);
            statusLimit.affectId = buffId;
            statusLimit.isEffect = true;
        }
        return statusLimit;
    }

    /// <summary>
    /// Maps a buff ID to the class the builders produce for it. IDs not listed, such as 16, map to
    /// the base StatusLimit type.
    /// </summary>
    private static Type BuffTypeFromID(int b)
    {
        switch (b)
        {
            case 1:
                return typeof(GameEngine_Pet.Skill.DOT.Burn);
            case 2:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Burn);
            case 3:
                return typeof(GameEngine_Pet.Skill.DOT.Poison);
            case 4:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Poison);
            case 9998:
                return typeof(GameEngine_Pet.Skill.DOT.Plague);
            case 7:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Silence);
            case 74:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Silence);
            case 31:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Corruption);
            case 32:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Sleep);
            case 1050:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Sleep);
            case 1051:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Sleep);
            case 64:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Darkness);
            case 76:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Darkness);
            case 66:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Paralysis);
            case 75:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Paralysis);
            case 55:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Taunt);
            case 56:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Taunt);
            case 65:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Gravity);
            case 54:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Death);
            case 9:
                return typeof(GameEngine_Pet.Skill.BuffAbility.Up);
            case 10:
                return typeof(GameEngine_Pet.Skill.BuffPositive.KeepHeal);
            case 11:
                return typeof(GameEngine_Pet.Skill.BuffAttackDamage.Up);
            case 33:
            case 34:
            case 35:
            case 36:
            case 45:
            case 46:
            case 47:
            case 48:
            case 70:
            case 73:
                return typeof(GameEngine_Pet.Skill.BuffAttackDamage.Up);
            case 42:
                return typeof(GameEngine_Pet.Skill.BuffAbility.Down);
            case 43:
            case 59:
            case 60:
            case 61:
            case 62:
            case 63:
                return typeof(GameEngine_Pet.Skill.BuffAttackDamage.Down);
            case 44:
                return typeof(GameEngine_Pet.Skill.BuffHeal.Up);
            case 96:
                return typeof(GameEngine_Pet.Skill.BuffHeal.Down);
            case 87:
                return typeof(GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo);
            case 88:
                return typeof(GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo);
            case 89:
                return typeof(GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo);
            case 90:
                return typeof(GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo);
            case 12:
            case 13:
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 57:
            case 72:
                return typeof(GameEngine_Pet.Skill.BuffSelfDamage.Down);
            case 15:
            case 37:
            case 38:
            case 39:
            case 40:
            case 41:
            case 58:
                return typeof(GameEngine_Pet.Skill.BuffSelfDamage.Up);
            case 14:
                return typeof(GameEngine_Pet.Skill.Buff14);
            case 80:
            case 81:
            case 82:
            case 83:
            case 84:
                return typeof(GameEngine_Pet.Skill.StatusPetProperty.Replace);
            case 91:
            case 93:
                return typeof(GameEngine_Pet.Skill.BuffDamageCharger);
            case 94:
                return typeof(GameEngine_Pet.Skill.BuffPositive.NoDamageReduce);
            case 95:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Death);
            case 97:
                return typeof(GameEngine_Pet.Skill.BuffChaseAttack);
            case 98:
            case 99:
            case 100:
            case 101:
                return typeof(GameEngine_Pet.Skill.BuffSelfDamageFromClan.Down);
            case 102:
            case 103:
            case 104:
            case 105:
                return typeof(GameEngine_Pet.Skill.BuffSelfDamageFromClan.Up);
            case 106:
            case 107:
                return typeof(GameEngine_Pet.Skill.BuffSelfDamage.Down);
            case 108:
                return typeof(GameEngine_Pet.Skill.BuffDamageReflect.SkillReflect);
            case 109:
                return typeof(GameEngine_Pet.Skill.BuffDamageReflect.NormalReflect);
            case 110:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Restrict);
            case 111:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Penalty);
            case 85:
                return typeof(GameEngine_Pet.Skill.BuffPositive.Vampire);
            case 112:
                return typeof(GameEngine_Pet.Skill.Buff66);
            case 113:
                return typeof(GameEngine_Pet.Skill.BuffDamageReflect.RuneReflect);
            case 116:
                return typeof(GameEngine_Pet.Skill.BuffAbility.Up);
            case 117:
            case 118:
            case 119:
            case 120:
                return typeof(GameEngine_Pet.Skill.BuffAttackDamage.Up);
            case 122:
                return typeof(GameEngine_Pet.Skill.BuffStealth);
            case 123:
                return typeof(GameEngine_Pet.Skill.Buff67);
            case 124:
                return typeof(GameEngine_Pet.Skill.Buff151);
            case 128:
                return typeof(GameEngine_Pet.Skill.Buff140);
            case 140:
                return typeof(GameEngine_Pet.Skill.BuffNegative.Restrict2);
            case 139:
                return typeof(GameEngine_Pet.Skill.Buff434);
        }
        return typeof(GameEngine_Pet.Skill.StatusLimit);
    }

    /// <summary>
    /// Handles IDs that need no value or unit: control effects, the positive counterparts of
    /// negative effects, and preset variants. Harmful effects check the target's immunity first. A
    /// blocked effect shows a localized message and then breaks out of the switch to the final
    /// return of null.
    /// </summary>
    private static StatusLimit BuffFromID(Pet pet, Pet target, int b)
    {
        switch (b)
        {
            case 2:
                return new GameEngine_Pet.Skill.BuffPositive.Burn();
            case 4:
                return new GameEngine_Pet.Skill.BuffPositive.Poison();
            // Guarded by Silenced immunity; 74 is the positive Silence and has no check.
            case 7:
                if (!target.negativeImmune.Silenced)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Silence();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_silence"), target, 0f);
                break;
            case 74:
                return new GameEngine_Pet.Skill.BuffPositive.Silence();
            case 31:
                if (!target.negativeImmune.Corruption)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Corruption();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_decay"), target, 0f);
                break;
            // Cases 32 and 1051 both build BuffPositive.Sleep; only 1050 builds the negative Sleep
            // and checks Sleep immunity.
            case 32:
                return new GameEngine_Pet.Skill.BuffPositive.Sleep();
            case 1050:
                if (!target.negativeImmune.Sleep)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Sleep();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_faint"), target, 0f);
                break;
            case 1051:
                return new GameEngine_Pet.Skill.BuffPositive.Sleep();
            case 64:
                if (!target.negativeImmune.Darkening)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Darkness();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_dark"), target, 0f);
                break;
            case 76:
                return new GameEngine_Pet.Skill.BuffPositive.Darkness();
            case 66:
                if (!target.negativeImmune.Paralysis)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Paralysis();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_para"), target, 0f);
                break;
            case 75:
                return new GameEngine_Pet.Skill.BuffPositive.Paralysis();
            case 55:
                if (!target.negativeImmune.Taunt)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Taunt();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_taunt"), target, 0f);
                break;
            case 56:
                return new GameEngine_Pet.Skill.BuffPositive.Taunt();
            case 65:
                if (!target.negativeImmune.Gravity)
                {
                    return new GameEngine_Pet.Skill.BuffNegative.Gravity();
                }
                pet.core.displayBuffText(Localization.Get("buff_no_gravity"), target, 0f);
                break;
            // Reached from the five-argument overload when v is not positive; the percent is fixed
            // at 0.1 here.
            case 85:
                return new GameEngine_Pet.Skill.BuffPositive.Vampire
                {
                    percent = 0.1f
                };
            case 54:
                return new GameEngine_Pet.Skill.BuffPositive.Death();
            // Cases 87 to 90 build the same shield with combo 3, 4, 5 and 6 in ID order.
            case 87:
                return new GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo
                {
                    combo = 3
                };
            case 88:
                return new GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo
                {
                    combo = 4
                };
            case 89:
                return new GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo
                {
                    combo = 5
                };
            case 90:
                return new GameEngine_Pet.Skill.BuffPositive.BuffShield.Combo
                {
                    combo = 6
                };
            // Color order here differs from the other color groups: 80 is blue and 81 is red, then
            // green, yellow and dark.
            case 80:
                return new GameEngine_Pet.Skill.StatusPetProperty.Replace
                {
                    property = BlockType.COLOR_BLUE
                };
            case 81:
                return new GameEngine_Pet.Skill.StatusPetProperty.Replace
                {
                    property = BlockType.COLOR_RED
                };
            case 82:
                return new GameEngine_Pet.Skill.StatusPetProperty.Replace
                {
                    property = BlockType.COLOR_GREEN
                };
            case 83:
                return new GameEngine_Pet.Skill.StatusPetProperty.Replace
                {
                    property = BlockType.COLOR_YELLOW
                };
            case 84:
                return new GameEngine_Pet.Skill.StatusPetProperty.Replace
                {
                    property = BlockType.COLOR_DARK
                };
            // 91 and 93 differ only in onlyMe (true for 91, false for 93).
            case 91:
                return new GameEngine_Pet.Skill.BuffDamageCharger
                {
                    onlyMe = true
                };
            case 93:
                return new GameEngine_Pet.Skill.BuffDamageCharger
                {
                    onlyMe = false
                };
            case 94:
                return new GameEngine_Pet.Skill.BuffPositive.NoDamageReduce();
            // Same type as case 54, with couldNotRemoveBySkill set.
            case 95:
                return new GameEngine_Pet.Skill.BuffPositive.Death
                {
                    couldNotRemoveBySkill = true
                };
            case 97:
                return new GameEngine_Pet.Skill.BuffChaseAttack();
            // Records both the caster as A and the receiver as B. It is the only case that stores
            // the target inside the object, and it performs no immunity check.
            case 110:
                return new GameEngine_Pet.Skill.BuffNegative.Restrict
                {
                    A = pet,
                    B = target
                };
            case 111:
                return new GameEngine_Pet.Skill.BuffPositive.Restrict();
            // Gets a default timing of 1 Battle before returning, unlike the other cases.
            case 124:
                GameEngine_Pet.Skill.Buff151 buff151 = new GameEngine_Pet.Skill.Buff151();
                buff151.SetTiming(1, SkillConditionUnit.Battle);
                return buff151;
        }
        // Reached for unknown IDs and for every blocked immunity case.
        return null;
    }

    /// <summary>
    /// Builds a forced-targeting buff whose timing comes from index 0 of values and units. It
    /// applies to normal attacks only (withNormal true, withSkill false). Each of f, m, p and c
    /// takes the first entry's ID, or 0 when that collection is empty. pet is not used.
    /// </summary>
    protected BuffTargeting SAC12(Pet pet, EffectProperty_v2 pp)
    {
        int turns = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        int unit = pp.AffectUnits[0].ID;
        BuffTargeting.ForceTargetBuff forceTargetBuff = new BuffTargeting.ForceTargetBuff();
        forceTargetBuff.SetTiming(turns, unit);
        forceTargetBuff.f = ((pp.AffectFactions.Count > 0) ? pp.AffectFactions[0].ID : 0);
        forceTargetBuff.m = ((pp.AffectCharacteristics.Count > 0) ? pp.AffectCharacteristics[0].ID : 0);
        forceTargetBuff.p = ((pp.AffectPropertys.Count > 0) ? pp.AffectPropertys[0].ID : 0);
        forceTargetBuff.c = ((pp.AffectClans.Count > 0) ? pp.AffectClans[0].ID : 0);
        forceTargetBuff.isEffect = true;
        forceTargetBuff.withNormal = true;
        forceTargetBuff.withSkill = false;
        return forceTargetBuff;
    }

    /// <summary>
    /// Identical to SAC12 except that withSkill is true, so the buff covers both normal attacks and
    /// skills.
    /// </summary>
    protected BuffTargeting SAC13(Pet pet, EffectProperty_v2 pp)
    {
        int turns = Mathf.FloorToInt((float)pp.AffectValues[0].Value);
        int unit = pp.AffectUnits[0].ID;
        BuffTargeting.ForceTargetBuff forceTargetBuff = new BuffTargeting.ForceTargetBuff();
        forceTargetBuff.SetTiming(turns, unit);
        forceTargetBuff.f = ((pp.AffectFactions.Count > 0) ? pp.AffectFactions[0].ID : 0);
        forceTargetBuff.m = ((pp.AffectCharacteristics.Count > 0) ? pp.AffectCharacteristics[0].ID : 0);
        forceTargetBuff.p = ((pp.AffectPropertys.Count > 0) ? pp.AffectPropertys[0].ID : 0);
        forceTargetBuff.c = ((pp.AffectClans.Count > 0) ? pp.AffectClans[0].ID : 0);
        forceTargetBuff.isEffect = true;
        forceTargetBuff.withNormal = true;
        forceTargetBuff.withSkill = true;
        return forceTargetBuff;
    }

    /// <summary>
    /// Runs two target queries, one from index 0 and one from index 1 of the faction,
    /// characteristic, property and clan collections, and adds both results to one list through
    /// AddUnqiue. Each of those four collections needs at least two entries.
    /// </summary>
    protected List<Pet> SAC14(Pet pet, EffectProperty_v2 pp)
    {
        List<Pet> list = new List<Pet>();
        int factionesId = pp.AffectFactions[0].ID;
        int characteristicesId = pp.AffectCharacteristics[0].ID;
        int propertyId = pp.AffectPropertys[0].ID;
        int clanId = pp.AffectClans[0].ID;
        list.AddUnqiue(SC_FindTargets(pet, factionesId, characteristicesId, propertyId, clanId,
                true, false, false, false, null));
        int factionesId2 = pp.AffectFactions[1].ID;
        int characteristicesId2 = pp.AffectCharacteristics[1].ID;
        int propertyId2 = pp.AffectPropertys[1].ID;
        int clanId2 = pp.AffectClans[1].ID;
        list.AddUnqiue(SC_FindTargets(pet, factionesId2, characteristicesId2, propertyId2, clanId2,
                true, false, false, false, null));
        return list;
    }

    /// <summary>
    /// Builds the buff for one target through the five-argument overload, so every ID in both
    /// switches can produce an object. Index 0 holds the buff's value and value unit, and index 1
    /// holds its duration. For example, AffectValues = [15, 3.0] gives v = 15 and 3 turns.
    /// </summary>
    protected StatusLimit SAC14(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        int turns = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int unit = pp.AffectUnits[1].ID;
        int buffId = pp.AffectBuffs[0].ID;
        float v = (float)pp.AffectValues[0].Value;
        int valueUnit = pp.AffectUnits[0].ID;
        // The result already carries buffCaster and affectId from that overload. The block below
        // re-sets affectId and applies timing after the defaults set inside BuffFromID, such as
        // the DOTs' SetTiming(1, 11).
        StatusLimit statusLimit = CoreGameSystem.BuffFromID(pet, target, buffId, v, valueUnit);
        if (statusLimit != null)
        {
            statusLimit.SetTiming(turns, unit);
            statusLimit.affectId = buffId;
            statusLimit.isEffect = true;
        }
        return statusLimit;
    }

    /// <summary>
    /// Builds a damage-over-time status that may miss. Returns null on a miss, on an immune target,
    /// or when the id does not give a DOT.
    /// </summary>
    protected StatusLimit SAC449(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        var chance = (int)PP_WhereV(pp, 0, 100f);
        var v = PP_WhereV(pp, 1, 1f);
        var u = PP_WhereU(pp, 1, 4);
        var whichAbility = PP_WhereB(pp, 0, 1);
        var id = PP_WhereS(pp, 0, 0);
        var timing = (int)PP_WhereV(pp, 2, 0f);
        // The roll happens before the buff is built, so a miss shows only the miss text and never
        // reaches the immunity check or its notice.
        var random = _arcR.NextSuccess("Buff442", 100, chance);

        if (!random)
        {
            displayBuffText(Localization.Get("buff_miss"), target);
            return null;
        }

        // Only statuses that derive from DOT survive this cast; any other id comes back null here,
        // after BuffFromID has already run and may have shown an immunity notice.
        var buff = BuffFromID(pet, target, id, v, u) as DOT;

        if (!(buff is null))
        {
            buff.sender = target;
            // This replaces the default ability chosen inside BuffFromID (Attack for burn and
            // poison, Recovery for plague).
            buff.whichAbility = (BuffAbility.Which)whichAbility;
            // This must run after BuffFromID, because it replaces the (1, 11) timing set there
            // with the timing from slot 2 of the effect data.
            buff.SetTiming(timing, 4);
            buff.affectId = id;
            
            buff.isEffect = true;
        }

        return buff;
    }
}
