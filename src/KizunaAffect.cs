/*
 * Defines the kinds of bond effect and the factory that maps a numeric effect id to one, with
 * inPercent fixed per id. Stat effects work in three ways: AffectTo adds to a live Pet's Ability
 * and BubbyAbility, IncreaseProperty rounds and adds to a PetData's Property, and GetAddAffect
 * returns a rounded AddStatus from bases the caller supplies. Skill effects change no stats;
 * GetBoost instead sums the bonus of one skill subclass across a pet's bond entries. In every case
 * the first number of the value list is the amount, read as a percent of the base when inPercent
 * is set.
 */
using System;
using System.Collections.Generic;
using Selvotro;

[Serializable]
public abstract class KizunaAffect
{
    // ** 數值類

    // 血量效果
    public class AffectHP : KizunaAffect
    {
        public override string GetDesc(List<float> value)
        {
            // The amount is formatted with a percent sign only when inPercent is set.
            return Localization.Format("buddy_inc_hp", value.At(0), inPercent ? "%" : string.Empty);
        }
        public override void IncreaseProperty(PetData pet, List<float> value)
        {
            // With fullHp 1200 and a value of 5 percent, the bonus is 60, so fullHp becomes 1260;
            // hp is then set to the new maximum, refilling the pet.
            float count = GetAffect(pet.Property.fullHp, value, inPercent);
            UnityEngine.Debug.Log("hp " + count);
            pet.Property.fullHp += RoundHalfAwayFromZeroToInt(count);
            pet.Property.hp = pet.Property.fullHp;
        }

        public override void AffectTo(Pet pet, List<float> value)
        {
            // The base AffectTo does nothing, so calling it first has no effect on the result.
            base.AffectTo(pet, value);
            // The base is cast to int before the percent is taken, and the float result is added
            // unrounded to both hpMax and the bond hp.
            float count = GetAffect((int)pet.PetData.FullHP, value, inPercent);
            pet.Ability.hpMax += count;
            pet.BubbyAbility.hp += count;
        }

        /// <summary>
        /// Percent mode scales the first value by the base, so base 1000 and 5 give 50; otherwise
        /// that value is returned as a flat amount of 5.
        /// </summary>
        public static float GetAffect(int @base, List<float> value, bool inPercent = true)
        {
            float num = value.At(0);
            if (inPercent) {
                // The float cast keeps fractions, so base 333 at 5 percent gives 16.65, not 16.
                num = (float)@base * num / 100f;
            }
            return num;
        }

        public override AddStatus GetAddAffect(AddStatusParam _atk, AddStatusParam _hp, AddStatusParam _def)
        {
            AddStatus addStatus = new AddStatus();
            // Uses only the hp parameter, so the returned AddATK and AddDEF stay zero.
            float hp = GetAffect(_hp.Base, _hp.Value, inPercent);
            addStatus.AddHP = RoundHalfAwayFromZeroToInt(hp);
            return addStatus;
        }
    }

    // 攻擊力效果
    public class AffectATK : KizunaAffect
    {
        public override string GetDesc(List<float> value)
        {
            return Localization.Format("buddy_inc_atk", value.At(0), inPercent ? "%" : string.Empty);
        }

        public override void AffectTo(Pet pet, List<float> value)
        {
            base.AffectTo(pet, value);
            // Adds the unrounded amount to both attack totals, as AffectHP does for hp, but
            // without refilling anything.
            float count = GetAffect((int)pet.PetData.Attack, value, inPercent);
            pet.Ability.atk += count;
            pet.BubbyAbility.atk += count;
        }

        public override void IncreaseProperty(PetData pet, List<float> value)
        {
            // Base 250 at 10 percent gives 25; a fractional result such as 12.5 is rounded to 13
            // before it is added.
            float count = GetAffect(pet.Property.atk, value, inPercent);
            UnityEngine.Debug.Log("atk " + count);
            pet.Property.atk += RoundHalfAwayFromZeroToInt(count);
        }

        public static float GetAffect(int @base, List<float> value, bool inPercent = true)
        {
            float num = value.At(0);
            if (inPercent) {
                num = (float)@base * num / 100f;
            }
            return num;
        }

        public override AddStatus GetAddAffect(AddStatusParam _atk, AddStatusParam _hp, AddStatusParam _def)
        {
            AddStatus addStatus = new AddStatus();
            // Reads only the atk parameter.
            float atk = GetAffect(_atk.Base, _atk.Value, inPercent);
            addStatus.AddATK = RoundHalfAwayFromZeroToInt(atk);
            return addStatus;
        }
    }

    // 中途恢復量效果
    public class AffectRHP : KizunaAffect
    {
        public override string GetDesc(List<float> value)
        {
            return Localization.Format("buddy_inc_rev", value.At(0), inPercent ? "%" : string.Empty);
        }

        public override void IncreaseProperty(PetData pet, List<float> value)
        {
            // Here the bonus is computed from Property.def and added back to it.
            float count = GetAffect(pet.Property.def, value, inPercent);
            UnityEngine.Debug.Log("Def " + count);
            pet.Property.def += RoundHalfAwayFromZeroToInt(count);
        }

        public override void AffectTo(Pet pet, List<float> value)
        {
            base.AffectTo(pet, value);
            // On a live pet the bonus is computed from RecoveryHP and added to rhp instead.
            float count = GetAffect((int)pet.PetData.RecoveryHP, value, inPercent);
            pet.Ability.rhp += count;
            pet.BubbyAbility.rhp += count;
        }

        public static float GetAffect(int @base, List<float> value, bool inPercent = true)
        {
            float num = value.At(0);
            if (inPercent) {
                num = (float)@base * num / 100f;
            }
            return num;
        }

        public override AddStatus GetAddAffect(AddStatusParam _atk, AddStatusParam _hp, AddStatusParam _def)
        {
            AddStatus addStatus = new AddStatus();
            // Takes the def parameter and fills only AddDEF.
            float rhp = GetAffect(_def.Base, _def.Value, inPercent);
            addStatus.AddDEF = RoundHalfAwayFromZeroToInt(rhp);
            return addStatus;
        }
    }

    // 全屬性效果
    public class Affect3Wei : KizunaAffect
    {
        public override string GetDesc(List<float> value)
        {
            return Localization.Format("buddy_inc_3wei", value.At(0), inPercent ? "%" : string.Empty);
        }

        public override void AffectTo(Pet pet, List<float> value)
        {
            base.AffectTo(pet, value);
            // One percentage scales all three bases separately: with FullHP 1000, Attack 200,
            // RecoveryHP 50 and 10 percent, it adds 100, 20 and 5.
            float count1 = GetAffect((int)pet.PetData.FullHP, value, inPercent);
            float count2 = GetAffect((int)pet.PetData.Attack, value, inPercent);
            float count3 = GetAffect((int)pet.PetData.RecoveryHP, value, inPercent);
            pet.Ability.hpMax += count1;
            pet.Ability.atk += count2;
            pet.Ability.rhp += count3;
            pet.BubbyAbility.hp += count1;
            pet.BubbyAbility.atk += count2;
            pet.BubbyAbility.rhp += count3;
        }

        public static float GetAffect(int @base, List<float> value, bool inPercent = true)
        {
            float num = value.At(0);
            if (inPercent) {
                num = (float)@base * num / 100f;
            }
            return num;
        }

        public override AddStatus GetAddAffect(AddStatusParam _atk, AddStatusParam _hp, AddStatusParam _def)
        {
            AddStatus addStatus = new AddStatus();
            // Each stat uses its own parameter and its own value list, so the three amounts can
            // differ; the rhp amount is written to AddDEF.
            float atk = GetAffect(_atk.Base, _atk.Value, inPercent);
            float hp = GetAffect(_hp.Base, _hp.Value, inPercent);
            float rhp = GetAffect(_def.Base, _def.Value, inPercent);
            addStatus.AddATK = RoundHalfAwayFromZeroToInt(atk);
            addStatus.AddHP = RoundHalfAwayFromZeroToInt(hp);
            addStatus.AddDEF = RoundHalfAwayFromZeroToInt(rhp);
            return addStatus;
        }
    }

    // 技能CD效果
    public class AffectCD : KizunaAffect
    {
        public override string GetDesc(List<float> value)
        {
            return Localization.Format("buddy_ski_cd", value.At(0));
        }

        public override void AffectTo(Pet pet, List<float> value)
        {
            base.AffectTo(pet, value);
            // Pets without a runtime skill are left unchanged.
            if (pet.runtimeSkill != null) {
                int count = (int)pet.runtimeSkill.skill.cdMax;
                float num = value.At(0);
                if (inPercent) {
                    // FromID creates this effect with inPercent false, so for id 4 this branch is
                    // skipped and the first value is the amount.
                    num = (float)count * num;
                }
                // The amount is floored and negated to shorten the cooldown, so a value of 2.7
                // reduces it by 2.
                pet.runtimeSkill.AddExtraCD(-UnityEngine.Mathf.FloorToInt(num));
            }
        }
    }

    // 技能效果
    public abstract class AffectSkill : KizunaAffect
    {
        public virtual float Boost(float v, float boost = 1f)
        {
            // Percent mode turns a boost of 15 into 0.15, so v of 200 yields 30; flat mode
            // multiplies by the boost directly, so a boost of 2 yields 400.
            if (inPercent) {
                boost /= 100f;
            }
            return v * boost;
        }

        public static float GetBoost<T>(Pet pet, float v)
            where T : AffectSkill
        {
            float num = 0f;
            // The result stays 0 unless the pet's bonds are open; the bonuses of matching entries
            // are summed, so the result is the extra amount, not v plus it.
            if (pet.kizunaOpen) {
                foreach (var i in pet.kizuna) {
                    // The as-cast gives null for affects that are not T or derived from it, and
                    // those entries are skipped.
                    var t = i.affect as T;
                    if (t != null) {
                        num += t.Boost(v, i.value.First(0f));
                    }
                }
            }
            return num;
        }

        // 傷害增加
        public class DamageUp : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                // Skill descriptions print the amount without a percent sign, whatever inPercent
                // is.
                return Localization.Format("buddy_ski_dmg_up", value.At(0));
            }
        }

        // 傷害減少
        public class DamageReduce : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_dmg_down", value.At(0));
            }
        }

        // 受傷上限
        public class DamageLimit : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_dmg_limit", value.At(0));
            }
        }

        // 攻擊力增加
        public class AttackUp : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_atk_up", value.At(0));
            }
        }

        // 回復效果增加
        public class Heal : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_heal_up", value.At(0));
            }
        }

        // 額外半徑+1
        public class ExtraMove : AffectSkill
        {
            /// <summary>
            /// Ignores v and returns the raw value, so GetBoost&lt;ExtraMove&gt; sums the bond
            /// values as a count: two bonds of 1 give 2.
            /// </summary>
            public override float Boost(float v, float boost = 1f)
            {
                return boost;
            }
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_move_up", value.At(0));
            }
        }

        // 移除負面狀態
        public class RemoveNegative : AffectSkill
        {
            /// <summary>
            /// Like ExtraMove, returns the value itself, which GetBoost then sums.
            /// </summary>
            public override float Boost(float v, float boost = 1f)
            {
                return boost;
            }
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_remove", value.At(0));
            }
        }

        // 受擊攻擊
        public class DefenceAttack : AffectSkill
        {
            /// <summary>
            /// FromID leaves this at its default value.
            /// </summary>
            public BlockType rune;
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_hit", value.At(0));
            }
        }

        // 歡天喜地
        public class ComboHeal : AffectSkill
        {
            /// <summary>
            /// Starts at 3 and FromID does not change it.
            /// </summary>
            public int combo = 3;
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_combo_heal", value.At(0));
            }
        }

        // 換珠
        public class SwapBlockCount : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_rune_exchange", value.At(0));
            }
        }

        // 作用時間
        public class BuffTiming : AffectSkill
        {
            public override string GetDesc(List<float> value)
            {
                return Localization.Format("buddy_ski_time", value.At(0));
            }
        }
    }

    // 加法
    public struct AddStatus
    {
        /// <summary>
        /// 增加攻击力
        /// </summary>
        public float AddATK;

        /// <summary>
        /// 增加生命
        /// </summary>
        public float AddHP;

        /// <summary>
        /// 増加防禦力
        /// </summary>
        public float AddDEF;
    }

    #region Affect
    /// <summary>
    /// 绊加法参数
    /// </summary>
    public struct AddStatusParam
    {
        /// <summary>
        /// 基础數值
        /// </summary>
        public int Base;

        /// <summary>
        /// 绊效果数值
        /// </summary>
        public List<float> Value;
    }
    #endregion

    /// <summary>
    /// ID
    /// </summary>
    public virtual int id { get; protected set; }
    /// <summary>
    /// Set by FromID for each id; when true, GetAffect reads the first value as a percent of the
    /// base and Boost divides it by 100.
    /// </summary>
    public bool inPercent;

    /// <summary>
    /// 描述
    /// </summary>
    public virtual string GetDesc(List<float> value)
    {
        // Default for effects without their own description; Pair.GetDesc still combines it with
        // the requirement text.
        return string.Empty;
    }

    /// <summary>
    /// 取得绊额外增加的状态
    /// </summary>
    /// <param name="_atk">当前的攻击力基础值</param>
    /// <param name="_hp">当前的生命基础值</param>
    /// <param name="_def">当前的防御力基础值</param>
    public virtual AddStatus GetAddAffect(AddStatusParam _atk, AddStatusParam _hp, AddStatusParam _def)
    {
        // Zeroed by default, so effects that do not override it, such as AffectCD and the skill
        // effects, add no stats here.
        return new AddStatus();
    }

    /// <summary>
    /// 添加属性
    /// </summary>
    public virtual void AffectTo(Pet pet, List<float> value)
    {

    }

    /// <summary>
    /// 處理PetData屬性
    /// </summary>
    public virtual void IncreaseProperty(PetData pet, List<float> value)
    {

    }

    protected int RoundHalfAwayFromZeroToInt(float value)
    {
        // Values whose fraction is 0.5 or more go up: 2.5 gives 3 and 2.4 gives 2, while -2.5
        // gives -2 because its floor is -3 and its fraction is 0.5.
        int floor = UnityEngine.Mathf.FloorToInt(value);
        if (value - floor >= 0.5) {
            return UnityEngine.Mathf.CeilToInt(value);
        }
        return floor;
    }

    #region Enum & KizunaAffect Creator
    public static KizunaAffect FromID(int id)
    {
        // Ids 0 to 3, 8, 13, 19 and 24, and any id not listed, yield null, which Kizuna pairs
        // treat as no effect; every other call returns a new instance.
        switch (id) {
            case 0:
            case 1:
            case 2:
            case 3:
            case 8:
            case 13:
            case 19:
            case 24: {
                    return null;
                }
            case 4: {
                    return new AffectCD() { id = id, inPercent = false };
                }
            case 5: {
                    return new AffectHP() { id = id, inPercent = true };
                }
            case 6: {
                    return new AffectATK() { id = id, inPercent = true };
                }
            case 7: {
                    return new AffectRHP() { id = id, inPercent = true };
                }
            case 9: {
                    return new Affect3Wei() { id = id, inPercent = true };
                }
            case 10: {
                    return new AffectSkill.ComboHeal() { id = id, inPercent = true };
                }
            case 11: {
                    return new AffectSkill.DamageReduce() { id = id, inPercent = true };
                }
            case 12: {
                    return new AffectSkill.Heal() { id = id, inPercent = false };
                }
            case 14: {
                    return new AffectSkill.DamageLimit() { id = id, inPercent = false };
                }
            case 15: {
                    return new AffectSkill.SwapBlockCount() { id = id, inPercent = false };
                }
            // Three ids share BuffTiming, and the id property records which one was given.
            case 16:
            case 21:
            case 23: {
                    return new AffectSkill.BuffTiming() { id = id, inPercent = false };
                }
            case 17: {
                    return new AffectSkill.AttackUp() { id = id, inPercent = true };
                }
            case 18: {
                    return new AffectSkill.ExtraMove() { id = id, inPercent = false };
                }
            case 20: {
                    return new AffectSkill.DamageUp() { id = id, inPercent = false };
                }
            case 22: {
                    return new AffectSkill.DefenceAttack() { id = id, inPercent = true };
                }
            case 25: {
                    return new AffectSkill.RemoveNegative() { id = id, inPercent = false };
                }
        }
        return null;
    }

    protected static string GetPropertyString(BlockType rune)
    {
        // Returns a fixed Chinese label for each color rune and for ANY_COLOR, and an empty string
        // for any other BlockType.
        switch (rune) {
            case BlockType.COLOR_RED: {
                    return "火屬性";
                }
            case BlockType.COLOR_BLUE: {
                    return "水屬性";
                }
            case BlockType.COLOR_YELLOW: {
                    return "雷屬性";
                }
            case BlockType.COLOR_GREEN: {
                    return "風屬性";
                }
            case BlockType.COLOR_DARK: {
                    return "虛無屬性";
                }
            case BlockType.ANY_COLOR: {
                    return "任何屬性";
                }
        }
        return string.Empty;
    }
    #endregion
}
