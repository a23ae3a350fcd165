/*
 * Turns numeric buff ids from skill effect data into status objects for battle pets. SAC449 rolls
 * a chance through the shared _arcR generator. On success it asks the six-argument BuffFromID for
 * a damage-over-time status, then rewrites that status's sender, ability, timing and id. The
 * six-argument BuffFromID builds statuses that carry the value v and unit u. For ids it does not
 * produce, it falls back to the three-argument overload, then stamps buffCaster and affectId on
 * whatever comes back. Several negative statuses are blocked by flags in the target's
 * negativeImmune, and a blocked status shows a localized message instead of being created.
 */
using System;
using GameEngine_Pet.Skill;
using PlayerDataSystems_Models;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    protected StatusLimit SAC449(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // Chance is read as a float and truncated toward zero by the int cast before the roll, so
        // 37.9 becomes 37.
        var chance = (int)PP_WhereV(pp, 0, 100f);
        // v and u are passed straight into BuffFromID as the status value and unit. The DOT
        // classes store them as v2 and u2.
        var v = PP_WhereV(pp, 1, 1f);
        var u = PP_WhereU(pp, 1, 4);
        var whichAbility = PP_WhereB(pp, 0, 1);
        var id = PP_WhereS(pp, 0, 0);
        var timing = (int)PP_WhereV(pp, 2, 0f);
        // The roll is made with 100 and chance before any status is built. A false result shows
        // the miss text on the target and returns null.
        var random = _arcR.NextSuccess("Buff442", 100, chance);

        if (!random)
        {
            displayBuffText(Localization.Get("buff_miss"), target);
            return null;
        }

        // The as DOT cast turns any non-DOT status into null. Only ids that yield a DOT subclass
        // (1, 3, 9998 and 133) give a result here. Other ids return null, and so does an immune
        // target, for which BuffFromID has already shown its own immunity text.
        var buff = BuffFromID(pet, target, id, v, u) as DOT;

        if (!(buff is null))
        {
            // Replaces the sender that BuffFromID set to pet, so the returned DOT holds the target
            // as its sender.
            buff.sender = target;
            // Overrides the ability chosen inside BuffFromID, which is Attack for burn and poison
            // and Recovery for plague.
            buff.whichAbility = (BuffAbility.Which)whichAbility;
            // Replaces the SetTiming(1, 11) applied inside BuffFromID. The configured timing value
            // is used with unit 4.
            buff.SetTiming(timing, 4);
            buff.affectId = id;
            
            // isEffect is set by the effect builders SAC449, SAC11, SAC12 and SAC13, but not by
            // BuffFromID itself. Code that calls BuffFromID directly leaves it untouched.
            buff.isEffect = true;
        }

        return buff;
    }
    
    /// <summary>
    /// 根据ID获得一个Buff
    /// </summary>
    public static StatusLimit BuffFromID(Pet pet, Pet target, int b, float v, int u)
    {
        StatusLimit statusLimit = null;

        switch (b)
        {
            case 1:
                // When the Burning immunity flag is set, the message is shown through the caster's
                // core and the result stays null. The fallback overload has no case for 1, 3 or
                // 9998, so an immune target ends with null.
                if (!target.negativeImmune.Burning)
                {
                    // The sender is the caster here. SAC449 later rewrites it.
                    var burn = new DOT.Burn()
                    {
                        sender = pet,
                        whichAbility = BuffAbility.Which.Attack,
                        v2 = v,
                        u2 = u
                    };
                    // Each DOT built in this method starts with SetTiming(1, 11). Callers such as
                    // SAC449 may replace it.
                    burn.SetTiming(1, 11);
                    statusLimit = burn;
                }
                else
                {
                    pet.core.displayBuffText(Localization.Get("buff_no_burn"), target);
                }

                break;

            case 3:
                if (!target.negativeImmune.Poisoned)
                {
                    var poison = new DOT.Poison()
                    {
                        sender = pet,
                        whichAbility = BuffAbility.Which.Attack,
                        v2 = v,
                        u2 = u
                    };
                    poison.SetTiming(1, 11);
                    statusLimit = poison;
                }
                else
                {
                    pet.core.displayBuffText(Localization.Get("buff_no_poison"), target);
                }

                break;
            
            // Plague follows the same immunity pattern as burn and poison, but its ability is
            // Recovery rather than Attack.
            case 9998:
                if (!target.negativeImmune.Plagued)
                {
                    var plague = new DOT.Plague()
                    {
                        sender = pet,
                        whichAbility = BuffAbility.Which.Recovery,
                        v2 = v,
                        u2 = u
                    };
                    plague.SetTiming(1, 11);
                    statusLimit = plague;
                }
                else
                {
                    pet.core.displayBuffText(Localization.Get("buff_no_plague"), target);
                }

                break;

            case 9:
                if (pet.kizunaOpen)
                {
                    // With kizunaOpen, the AttackUp boost for the caster, computed from the
                    // current v, is added to v. For example, v 20 with a boost of 5 builds the
                    // status with v 25. Id 116 builds the same class without this boost.
                    v += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.AttackUp>(pet, v);
                }
                statusLimit = new BuffAbility.Up()
                {
                    v = v,
                    u = u
                };
                break;

            case 10:
                // every and unit fix the repeat interval at one Round. v and u come from the
                // caller unchanged.
                statusLimit = new BuffPositive.KeepHeal()
                {
                    v = v,
                    u = u,
                    every = 1,
                    unit = SkillConditionUnit.Round
                };
                break;

            case 11:
                statusLimit = new BuffAttackDamage.Up()
                {
                    v = v,
                    u = u,
                };
                break;
            
            // Each pair (33/45, 34/46, 35/47, 36/48, 70/73) builds the same BuffAttackDamage.Up,
            // differing only in p, which runs 1 to 5. Id 11 above leaves p at its default.
            case 33:
            case 45:
                statusLimit = new BuffAttackDamage.Up()
                {
                    p = 1,
                    v = v,
                    u = u,
                };
                break;
            
            case 34:
            case 46:
                statusLimit = new BuffAttackDamage.Up()
                {
                    p = 2,
                    v = v,
                    u = u,
                };
                break;
            
            case 35:
            case 47:
                statusLimit = new BuffAttackDamage.Up()
                {
                    p = 3,
                    v = v,
                    u = u,
                };
                break;
            
            case 36:
            case 48:
                statusLimit = new BuffAttackDamage.Up()
                {
                    p = 4,
                    v = v,
                    u = u,
                };
                break;
            
            case 70:
            case 73:
                statusLimit = new BuffAttackDamage.Up()
                {
                    p = 5,
                    v = v,
                    u = u,
                };
                break;

            // 42 is the Down counterpart of id 9 but gets no kizuna boost.
            case 42:
                statusLimit = new BuffAbility.Down()
                {
                    v = v,
                    u = u,
                };
                break;
            
            case 43:
                statusLimit = new BuffAttackDamage.Down()
                {
                    v = v,
                    u = u,
                };
                break;
            
            // Ids 59 to 63 set p 1 to 5 on BuffAttackDamage.Down. Id 43 leaves p at its default.
            case 59:
                statusLimit = new BuffAttackDamage.Down()
                {
                    p = 1,
                    v = v,
                    u = u,
                };
                break;
            
            case 60:
                statusLimit = new BuffAttackDamage.Down()
                {
                    p = 2,
                    v = v,
                    u = u,
                };
                break;
            
            case 61:
                statusLimit = new BuffAttackDamage.Down()
                {
                    p = 3,
                    v = v,
                    u = u,
                };
                break;
            
            case 62:
                statusLimit = new BuffAttackDamage.Down()
                {
                    p = 4,
                    v = v,
                    u = u,
                };
                break;
            
            case 63:
                statusLimit = new BuffAttackDamage.Down()
                {
                    p = 5,
                    v = v,
                    u = u,
                };
                break;

            // 44 and 96 are the Up and Down forms of the heal status. Both take v and u as given.
            case 44:
                statusLimit = new BuffHeal.Up()
                {
                    v = v,
                    u = u,
                };
                break;
            
            case 96:
                statusLimit = new BuffHeal.Down()
                {
                    v = v,
                    u = u,
                };
                break;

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

                // The whole group shares one BuffSelfDamage.Down. The kizuna DefenceAttack boost
                // is added to v first, then the id picks the color filter.
                if (pet.kizunaOpen)
                {
                    v += KizunaAffect.AffectSkill.GetBoost<KizunaAffect.AffectSkill.DefenceAttack>(pet, v);
                }
                var forBreaks = new BuffSelfDamage.Down()
                {
                    v = v,
                    u = u,
                };
                // Two ids map to each color: 24/28 red, 25/29 blue, 23/27 green, 26/30 yellow and
                // 57/72 dark. Ids 12 and 13 match no branch and leave typeOnly unset.
                if (b == 24 || b == 28)
                {
                    forBreaks.typeOnly = BlockType.COLOR_RED;
                }
                else if (b == 25 || b == 29)
                {
                    forBreaks.typeOnly = BlockType.COLOR_BLUE;
                }
                else if (b == 23 || b == 27)
                {
                    forBreaks.typeOnly = BlockType.COLOR_GREEN;
                }
                else if (b == 26 || b == 30)
                {
                    forBreaks.typeOnly = BlockType.COLOR_YELLOW;
                }
                else if (b == 57 || b == 72)
                {
                    forBreaks.typeOnly = BlockType.COLOR_DARK;
                }
                statusLimit = forBreaks;
                break;

            case 15:
            case 37:
            case 38:
            case 39:
            case 40:
            case 41:
            case 58:
                // This Up group gets no kizuna boost, unlike the Down group above. Ids 38 to 41
                // and 58 set one color each, while 15 and 37 leave typeOnly unset.
                var buff = new BuffSelfDamage.Up()
                {
                    v = v,
                    u = u,
                };
                if (b == 38)
                {
                    buff.typeOnly = BlockType.COLOR_RED;
                }
                else if (b == 39)
                {
                    buff.typeOnly = BlockType.COLOR_BLUE;
                }
                else if (b == 40)
                {
                    buff.typeOnly = BlockType.COLOR_GREEN;
                }
                else if (b == 41)
                {
                    buff.typeOnly = BlockType.COLOR_YELLOW;
                }
                else if (b == 58)
                {
                    buff.typeOnly = BlockType.COLOR_DARK;
                }
                statusLimit = buff;
                break;

            case 14:
                // Only v is set. u is not passed to this status.
                statusLimit = new Buff14()
                {
                    v = v,
                };
                break;
            
            case 98:
            case 99:
            case 100:
            case 101:
                // Ids 98 to 101 select clans 1 to 4 from PetClan.Get in that order. Ids 102 to 105
                // below do the same for the Up status.
                var buffFromClanDown = new BuffSelfDamageFromClan.Down
                {
                    v = v,
                    u = u
                };
                if (b == 98)
                {
                    buffFromClanDown.clanOnly = GameEngine_Pet.PetClan.Get(1);
                }
                else if (b == 99)
                {
                    buffFromClanDown.clanOnly = GameEngine_Pet.PetClan.Get(2);
                }
                else if (b == 100)
                {
                    buffFromClanDown.clanOnly = GameEngine_Pet.PetClan.Get(3);
                }
                else if (b == 101)
                {
                    buffFromClanDown.clanOnly = GameEngine_Pet.PetClan.Get(4);
                }
                statusLimit = buffFromClanDown;
                break;
            
            case 102:
            case 103:
            case 104:
            case 105:
                var buffFromClanUp = new BuffSelfDamageFromClan.Up
                {
                    v = v,
                    u = u
                };
                if (b == 102)
                {
                    buffFromClanUp.clanOnly = GameEngine_Pet.PetClan.Get(1);
                }
                else if (b == 103)
                {
                    buffFromClanUp.clanOnly = GameEngine_Pet.PetClan.Get(2);
                }
                else if (b == 104)
                {
                    buffFromClanUp.clanOnly = GameEngine_Pet.PetClan.Get(3);
                }
                else if (b == 105)
                {
                    buffFromClanUp.clanOnly = GameEngine_Pet.PetClan.Get(4);
                }
                statusLimit = buffFromClanUp;
                break;
            
            case 106:
                // Ids 106 and 107 reuse BuffSelfDamage.Down and differ only in which of
                // affectNormal and affectSkill is true. BuffTypeFromID reports both under that
                // class.
                statusLimit = new BuffSelfDamage.Down()
                {
                    v = v,
                    u = u,
                    affectNormal = false,
                    affectSkill = true
                };
                break;
            
            case 107:
                statusLimit = new BuffSelfDamage.Down()
                {
                    v = v,
                    u = u,
                    affectNormal = true,
                    affectSkill = false
                };
                break;
            
            case 108:
                // Ids 108, 109 and 113 each build one of the three reflect classes from v and u
                // with no other settings.
                statusLimit = new BuffDamageReflect.SkillReflect
                {
                    v = v,
                    u = u
                };
                break;
            
            case 109:
                statusLimit = new BuffDamageReflect.NormalReflect
                {
                    v = v,
                    u = u
                };
                break;
            
            case 85:
                // A positive v builds a Vampire with v read as a percentage, so 25 gives percent
                // 0.25. A zero or negative v leaves the result null, and the fallback then returns
                // a Vampire fixed at 10 / 100f, which is 0.1.
                if (v.CompareTo(0) > 0)
                {
                    statusLimit = new BuffPositive.Vampire
                    {
                        percent = (SecretFloat)(v / 100f)
                    };
                }
                break;
            
            case 111:
                // The raw v is stored in lost, without flooring or division.
                statusLimit = new BuffNegative.Penalty
                {
                    lost = v
                };
                break;
            
            case 112:
                // v becomes percent, and the repeat interval is fixed at every 1 Round. u is not
                // used.
                statusLimit = new Buff66
                {
                    percent = v,
                    everyV = 1,
                    everyU = SkillConditionUnit.Round
                };
                break;
            
            case 113:
                var runeReflect = new BuffDamageReflect.RuneReflect
                {
                    v = v,
                    u = u
                };
                statusLimit = runeReflect;
                break;
            
            case 116:
                // Same class as id 9, but the ability is set to Recovery and no kizuna boost is
                // added.
                statusLimit = new BuffAbility.Up
                {
                    whichAbility = BuffAbility.Which.Recovery,
                    v = v,
                    u = u,
                };
                break;
            
            case 117:
                // Ids 117 to 120 set c from 1 to 4 on BuffAttackDamage.Up, in contrast to the p
                // settings above. Id 122 sits between them in the switch and builds an unrelated
                // status.
                statusLimit = new BuffAttackDamage.Up
                {
                    c = 1,
                    v = v,
                    u = u
                };
                break;
            
            case 118:
                statusLimit = new BuffAttackDamage.Up
                {
                    c = 2,
                    v = v,
                    u = u
                };
                break;
            
            case 122:
                // Ids 122, 128 and 140 build statuses with no settings, ignoring v and u.
                statusLimit = new BuffStealth();
                break;
            
            case 119:
                statusLimit = new BuffAttackDamage.Up
                {
                    c = 3,
                    v = v,
                    u = u
                };
                break;
            
            case 120:
                statusLimit = new BuffAttackDamage.Up
                {
                    c = 4,
                    v = v,
                    u = u
                };
                break;
            
            case 121:
                // v is floored before the int cast, so 12.7 gives damageValue 12.
                statusLimit = new BloodCost
                {
                    damageValue = (int)Mathf.Floor(v)
                };
                break;
            
            case 123:
                // Both value fields take the floored v and both unit fields take u. limit and
                // times are fixed here.
                statusLimit = new Buff67
                {
                    v1 = (int)Mathf.Floor(v),
                    u1 = u,
                    v2 = (int)Mathf.Floor(v),
                    u2 = u,
                    limit = 5000,
                    times = 2
                };
                break;
            case 128:
                statusLimit = new Buff140();
                break;
            
            case 129:
                // absorbPercent takes v unchanged, without the division by 100 that id 85 applies
                // for Vampire.
                statusLimit = new BuffAbsorbDamage
                {
                    absorbPercent = v
                };
                break;
            
            case 130:
                // 130 and 131 split the attack damage bonus into the NormalUp and SkillUp classes,
                // each taking v and u.
                statusLimit = new BuffAttackDamage.NormalUp()
                {
                    v = v,
                    u = u
                };
                break;
            
            case 131:
                statusLimit = new BuffAttackDamage.SkillUp()
                {
                    v = v,
                    u = u
                };
                break;
            
            case 132:
                statusLimit = new BuffHealAffect
                {
                    v = v,
                    u = u
                };
                break;
            
            case 133:
                // Same Burn construction as id 1, but without the Burning immunity check, so it
                // applies even to a target immune to id 1.
                var skillBurn = new DOT.Burn()
                {
                    sender = pet,
                    whichAbility = BuffAbility.Which.Attack,
                    v2 = v,
                    u2 = u
                };
                skillBurn.SetTiming(1, 11);
                statusLimit = skillBurn;
                break;
            
            case 134:
                // Ids 134 to 138 differ only in targetProperty: red, blue, green, yellow and dark,
                // in that order.
                statusLimit = new BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_RED,
                    v = v,
                    u = u
                };
                break;
            
            case 135:
                statusLimit = new BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_BLUE,
                    v = v,
                    u = u
                };
                break;
            
            case 136:
                statusLimit = new BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_GREEN,
                    v = v,
                    u = u
                };
                break;
            
            case 137:
                statusLimit = new BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_YELLOW,
                    v = v,
                    u = u
                };
                break;
            
            case 138:
                statusLimit = new BuffDamageDownFromOtherProperty
                {
                    targetProperty = BlockType.COLOR_DARK,
                    v = v,
                    u = u
                };
                break;
            
            case 139:
                statusLimit = new Buff434
                {
                    v2 = v,
                    u2 = u
                };
                break;
            
            case 140:
                statusLimit = new BuffNegative.Restrict2();
                break;
        }

        // Ids with no case here, and cases that left the result null, are retried with the
        // value-free overload below. That overload handles immunity for its own ids.
        if (statusLimit is null)
        {
            statusLimit = BuffFromID(pet, target, b);
        }
        
        if (statusLimit != null)
        {
            // Caster and id are stamped on every non-null result, including ones from the
            // fallback. The status therefore keeps the requested id even where several ids share
            // one class, as 33 and 45 do.
            statusLimit.buffCaster = pet;
            statusLimit.affectId = b;
        }
        
        return statusLimit;
    }
    
    /// <summary>
    /// Maps an id to the class used for it, without building an instance or checking immunity. Ids
    /// it does not list fall to the base StatusLimit type; these include 121 and 129 to 138, which
    /// the factory above does build. Several ids share one type: 87 to 90 give the combo shield,
    /// and 80 to 84 give the property replace.
    /// </summary>
    private static Type BuffTypeFromID(int b)
    {
        switch (b)
        {
            case 2: return typeof(BuffPositive.Burn);
            case 4: return typeof(BuffPositive.Poison);
            case 7: return typeof(BuffNegative.Silence);
            case 74: return typeof(BuffPositive.Silence);
            case 31: return typeof(BuffNegative.Corruption);
            case 32: return typeof(BuffPositive.Sleep);
            // 1050 is the negative sleep. 32 and 1051 both give the positive one.
            case 1050: return typeof(BuffNegative.Sleep);
            case 1051: return typeof(BuffPositive.Sleep);
            case 64: return typeof(BuffNegative.Darkness);
            case 76: return typeof(BuffPositive.Darkness);
            case 66: return typeof(BuffNegative.Paralysis); 
            case 75: return typeof(BuffPositive.Paralysis); 
            case 55: return typeof(BuffNegative.Taunt);
            case 56: return typeof(BuffPositive.Taunt);
            case 65: return typeof(BuffNegative.Gravity);
            case 54: return typeof(BuffPositive.Death);
            case 87: return typeof(BuffPositive.BuffShield.Combo);
            case 88: return typeof(BuffPositive.BuffShield.Combo);
            case 89: return typeof(BuffPositive.BuffShield.Combo);
            case 90: return typeof(BuffPositive.BuffShield.Combo);
            case 80: return typeof(StatusPetProperty.Replace);
            case 81: return typeof(StatusPetProperty.Replace);
            case 82: return typeof(StatusPetProperty.Replace);
            case 83: return typeof(StatusPetProperty.Replace);
            case 84: return typeof(StatusPetProperty.Replace);
            case 91: return typeof(BuffDamageCharger);
            case 93: return typeof(BuffDamageCharger);
            case 94: return typeof(BuffPositive.NoDamageReduce);
            case 95: return typeof(BuffPositive.Death);
            case 97: return typeof(BuffChaseAttack);
            case 110: return typeof(BuffNegative.Restrict);
            case 140: return typeof(BuffNegative.Restrict2);
            case 124: return typeof(Buff151);
            case 9998: return typeof(DOT.Plague);
            case 1: return typeof(DOT.Burn);
            case 3: return typeof(DOT.Poison);
            case 9:
            case 116:
                return typeof(BuffAbility.Up);
            case 10: return typeof(BuffPositive.KeepHeal);
            case 11: return typeof(BuffAttackDamage.Up);
            case 33: case 34: case 35: case 36:
            case 45: case 46: case 47: case 48:
            case 70: case 73:
            case 117: case 118: case 119: case 120:
                return typeof(BuffAttackDamage.Up);
            case 42: return typeof(BuffAbility.Down);
            case 43:
            case 59: case 60: case 61: case 62: case 63:
                return typeof(BuffAttackDamage.Down);
            case 44: return typeof(BuffHeal.Up);
            case 96: return typeof(BuffHeal.Down);
            
            case 12: case 13:
            case 23: case 24: case 25: case 26: case 27: case 28: case 29: case 30:
            case 57: case 72:
            case 106: case 107:
                return typeof(BuffSelfDamage.Down);
            case 15:
            case 37: case 38: case 39: case 40: case 41: case 58:
                return typeof(BuffSelfDamage.Up);
  
            case 14: return typeof(Buff14);
            
            case 98: case 99: case 100: case 101:
                return typeof(BuffSelfDamageFromClan.Down);
            case 102: case 103: case 104: case 105:
                return typeof(BuffSelfDamageFromClan.Up);

            case 108: return typeof(BuffDamageReflect.SkillReflect);
            case 109: return typeof(BuffDamageReflect.NormalReflect);
            case 113: return typeof(BuffDamageReflect.RuneReflect);
            
            case 85: return typeof(BuffPositive.Vampire);

            case 111: return typeof(BuffNegative.Penalty);
            case 112: return typeof(Buff66);

            case 122: return typeof(BuffStealth);
            case 123: return typeof(Buff67);
            case 128: return typeof(Buff140);
            
            case 139: return typeof(Buff434);
            
            default:
                return typeof(StatusLimit);
        }
    }
    
    /// <summary>
    /// Builds statuses that need no value or unit, with settings fixed per id. Negative statuses
    /// check the matching negativeImmune flag and, if the target is immune, show a localized
    /// message and fall through to return null. This overload sets neither buffCaster nor affectId.
    /// The six-argument overload and SAC11 set those themselves.
    /// </summary>
    private static StatusLimit BuffFromID(Pet pet, Pet target, int b)
    {
        switch (b)
        {
            case 2:
                // The positive variants, such as 2, 4, 74, 32, 76, 75 and 56, are returned without
                // any immunity check.
                return new BuffPositive.Burn();

            case 4:
                return new BuffPositive.Poison();

            case 7:
                if (!target.negativeImmune.Silenced) return new BuffNegative.Silence();
                pet.core.displayBuffText(Localization.Get("buff_no_silence"), target);
                break;

            case 74:
                return new BuffPositive.Silence();

            case 31:
                if (!target.negativeImmune.Corruption) return new BuffNegative.Corruption();
                pet.core.displayBuffText(Localization.Get("buff_no_decay"), target);
                break;

            case 32:
                return new BuffPositive.Sleep();

            case 1050:
                // Id 1050 is guarded by the Sleep flag and shows the faint message when blocked.
                if (!target.negativeImmune.Sleep) return new BuffNegative.Sleep();
                pet.core.displayBuffText(Localization.Get("buff_no_faint"), target);
                break;

            case 1051:
                return new BuffPositive.Sleep();

            case 64:
                if (!target.negativeImmune.Darkening) return new BuffNegative.Darkness();
                pet.core.displayBuffText(Localization.Get("buff_no_dark"), target);
                break;

            case 76:
                return new BuffPositive.Darkness();
            
            case 66:
                if (!target.negativeImmune.Paralysis) return new BuffNegative.Paralysis();
                pet.core.displayBuffText(Localization.Get("buff_no_para"), target);
                break;

            case 75:
                return new BuffPositive.Paralysis();

            case 55:
                if (!target.negativeImmune.Taunt) return new BuffNegative.Taunt();
                pet.core.displayBuffText(Localization.Get("buff_no_taunt"), target);
                break;

            case 56:
                return new BuffPositive.Taunt();

            case 65:
                if (!target.negativeImmune.Gravity) return new BuffNegative.Gravity();
                pet.core.displayBuffText(Localization.Get("buff_no_gravity"), target);
                break;

            case 85:
                // This Vampire is reached directly for id 85 only through the fallback, when the
                // caller's v was not above zero.
                return new BuffPositive.Vampire
                {
                    percent = 10 / 100f
                };
            
            case 54:
                return new BuffPositive.Death();

            case 87:
                // Ids 87 to 90 give combo values 3 to 6 on the same shield class.
                return new BuffPositive.BuffShield.Combo()
                {
                    combo = 3
                };

            case 88:
                return new BuffPositive.BuffShield.Combo()
                {
                    combo = 4
                };

            case 89:
                return new BuffPositive.BuffShield.Combo()
                {
                    combo = 5
                };

            case 90:
                return new BuffPositive.BuffShield.Combo()
                {
                    combo = 6
                };

            case 80:
                // Ids 80 to 84 map to blue, red, green, yellow and dark in that order, so 80 is
                // blue and 81 is red.
                return new StatusPetProperty.Replace()
                {
                    property = BlockType.COLOR_BLUE
                };

            case 81:
                return new StatusPetProperty.Replace()
                {
                    property = BlockType.COLOR_RED
                };

            case 82:
                return new StatusPetProperty.Replace()
                {
                    property = BlockType.COLOR_GREEN
                };

            case 83:
                return new StatusPetProperty.Replace()
                {
                    property = BlockType.COLOR_YELLOW
                };

            case 84:
                return new StatusPetProperty.Replace()
                {
                    property = BlockType.COLOR_DARK
                };

            case 91:
                // Ids 91 and 93 differ only in onlyMe.
                return new BuffDamageCharger()
                {
                    onlyMe = true
                };

            case 93:
                return new BuffDamageCharger()
                {
                    onlyMe = false
                };

            case 94:
                return new BuffPositive.NoDamageReduce();

            case 95:
                // Id 95 is the same Death class as 54, with couldNotRemoveBySkill set.
                return new BuffPositive.Death()
                {
                    couldNotRemoveBySkill = true
                };

            case 97:
                return new BuffChaseAttack();

            case 110:
                // Restrict records both pets: the caster in A and the target in B.
                return new BuffNegative.Restrict()
                {
                    A = pet,
                    B = target
                };

            case 111:
                return new BuffPositive.Restrict();

            case 124:
                var b151 = new Buff151();
                // The timing is set here, at creation, using the SkillConditionUnit.Battle
                // overload with value 1. Callers that call SetTiming again replace it.
                b151.SetTiming(1, SkillConditionUnit.Battle);
                return b151;
        }

        // Reached by immune targets after their message, and by any id with no case.
        return null;
    }
}
