/*
 * Builds status buffs and target lists from skill effect parameters. Each method reads numbered
 * slots of an EffectProperty_v2 (V, U, R, S, C, B, M, P, F, A) through the PP_Where helpers, fills
 * the fields of a new buff, and sets its length with SetTiming in rounds, moves or battles.
 * Several effects come as same-named pairs: the overload returning List<Pet> picks the pets, and
 * the overload taking a single target builds that pet's buff. A few methods act directly instead.
 * SAC136 clears rune types from the board, SAC137 reloads the blocks once behind the shared
 * blockReloadedOnce flag, and SAC160Any checks which pets are on the team. Buff149 keeps static
 * per-side counters that every call shares.
 */
using System.Collections.Generic;
using System.Linq;
using GameEngine_Pet.Skill;
using UnityEngine;
using EffectP = GameEngine_Pet.Skill.EffectProperty_v2;

public partial class CoreGameSystem : MonoBehaviour
    {
        /// <summary>
        /// Lasts the number of rounds in V slot 1, and the percent comes from V slot 0 with 100 as
        /// the fallback.
        /// </summary>
        public GameEngine_Pet.Skill.Buff78 SAC78(Pet pet, EffectP pp, Pet target)
        {
            var state = new Buff78();
            state.SetTiming((int)PP_WhereV(pp, 1), SkillConditionUnit.Round);
            state.percent = (SecretFloat)PP_WhereV(pp, 0, 100f);
            return state;
        }

        public GameEngine_Pet.Skill.Buff809 SAC809(Pet pet, EffectP pp)
        {
            var state = new Buff809();
            // When AffectValues is empty, list is never assigned here and keeps whatever Buff809
            // starts with.
            if (pp.AffectValues.Count > 0)
            {
                state.list = new SecretInt[pp.AffectValues.Count];
                for (int i = 0; i < pp.AffectValues.Count; i++)
                {
                    // Each value is cast to float and then to int, which truncates toward zero, so
                    // 2.7 becomes 2.
                    state.list[i] = new SecretInt((int)(float)pp.AffectValues[i].Value);
                }
            }
            // The duration is read from V slot 3 after the list is filled.
            state.SetTiming((int)PP_WhereV(pp, 3), SkillConditionUnit.Round);
            return state;
        }

        public GameEngine_Pet.Skill.Buff810 SAC810(Pet pet, EffectP pp)
        {
            // The initializer sets Value on the existing percent member instead of replacing the
            // member, with a fallback of 100.
            var state = new Buff810 { percent = { Value = PP_WhereV(pp, 0, 100f) } };
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming((int)PP_WhereV(pp, 1), unit);
            return state;
        }

        public GameEngine_Pet.Skill.Buff813 SAC813(Pet pet, EffectP pp)
        {
            // The threshold falls back to 10. Unlike most effects here, the duration also has a
            // fallback of 1 round.
            var state = new Buff813 { whenAbove = { Value = PP_WhereV(pp, 0, 10) } };
            state.SetTiming((int)PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
            return state;
        }
        public GameEngine_Pet.Skill.Buff816 SAC816(Pet pet, EffectP pp)
        {
            // Same parameter layout and fallbacks as SAC813, but builds a Buff816.
            var state = new Buff816 { whenAbove = { Value = PP_WhereV(pp, 0, 10) } };
            state.SetTiming((int)PP_WhereV(pp, 1, 1), SkillConditionUnit.Round);
            return state;
        }

        public GameEngine_Pet.Skill.BuffPositive.BuffShield SAC814(Pet pet, EffectP pp)
        {
            // Builds the RunePlus shield subtype. The rune type comes from R slot 0 (fallback 0)
            // and is cast to BlockType, and the threshold comes from V slot 0, truncated.
            var state = new GameEngine_Pet.Skill.BuffPositive.BuffShield.RunePlus
            {
                type = (BlockType)PP_WhereR(pp, 0, 0),
                above = { Value = (int)PP_WhereV(pp, 0) }
            };
            state.SetTiming((int)PP_WhereV(pp, 1), SkillConditionUnit.Round);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC808(Pet pet, EffectP pp)
        {
            // The value falls back to 5 and the unit to 1. The duration is V slot 1 in rounds.
            var state = new Buff808 { v = (SecretFloat)PP_WhereV(pp, 0, 5), u = (SecretInt)PP_WhereU(pp, 0, 1) };
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming((int)PP_WhereV(pp, 1), unit);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC81(Pet pet, EffectP pp) //以固定方式增加寵物屬性(vs/vu)
        {

            // Timed as a single battle-length unit, so no duration parameter is read.
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            var state = new Buff81();
            state.SetTiming(1, unit);
            // Reads three value/unit pairs, with V slots truncated to int. u3 falls back to 4
            // where u1 and u2 fall back to 1, and s2 comes from S slot 0.
            state.v1 = (SecretInt)(int)PP_WhereV(pp, 0);
            state.u1 = (SecretInt)PP_WhereU(pp, 0, 1);
            state.v2 = (SecretInt)(int)PP_WhereV(pp, 1);
            state.u2 = (SecretInt)PP_WhereU(pp, 1, 1);
            state.s2 = (SecretInt)PP_WhereS(pp, 0, 1);
            state.v3 = (SecretInt)(int)PP_WhereV(pp, 2);
            state.u3 = (SecretInt)PP_WhereU(pp, 2, 4);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC82(Pet pet, EffectP pp)//以固定方式增加符石屬性(vs/vu)
        {
            var state = new Buff82();
            SkillConditionUnit unit = SkillConditionUnit.Move;
            // Here the duration comes first (V slot 0) and the amount second (V slot 1), and it
            // counts moves instead of rounds.
            state.SetTiming((int)PP_WhereV(pp, 0), unit);
            state.v1 = (SecretInt)(int)PP_WhereV(pp, 1);
            state.r1 = (SecretInt)PP_WhereR(pp, 0, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC85(Pet pet, EffectP pp)//固定方式降低符石命中率(vs/vu)
        {
            var state = new Buff85();
            SkillConditionUnit unit = SkillConditionUnit.Move;
            state.SetTiming((int)PP_WhereV(pp, 0), unit);
            // Reads two rune/value pairs: V1 with R0, and V2 with R1. Each rune falls back to 1.
            state.v1 = (SecretInt)(int)PP_WhereV(pp, 1);
            state.r1 = (SecretInt)PP_WhereR(pp, 0, 1);
            state.v2 = (SecretInt)(int)PP_WhereV(pp, 2);
            state.r2 = (SecretInt)PP_WhereR(pp, 1, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC84(Pet pet, EffectP pp)
        {
            var state = new Buff84();
            // times, round and every come from V slots 0, 1 and 2 in that order.
            state.times = (SecretInt)(int)PP_WhereV(pp, 0);
            state.round = (SecretInt)(int)PP_WhereV(pp, 1);
            state.every = (SecretInt)(int)PP_WhereV(pp, 2);

            SkillConditionUnit unit = SkillConditionUnit.Round;
            // every must be set before this line because it feeds the fallback: with every = 2 and
            // no V slot 3, the buff lasts 3 rounds.
            state.SetTiming((int)PP_WhereV(pp, 3, (int)state.every + 1), unit);
            // Marked dontRemove, unlike the other buffs built here.
            state.dontRemove = true;
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC86(Pet pet, EffectP pp)//以固定方式增加敵方屬性(vs/vu)
        {
            var state = new Buff86();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            state.every = (SecretInt)(int)PP_WhereV(pp, 0);
            // every is V slot 0, the value falls back to 10 and the unit to 2.
            state.v = (SecretFloat)PP_WhereV(pp, 1, 10);
            state.u = (SecretInt)PP_WhereU(pp, 0, 2);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC87(Pet pet, EffectP pp)
        {
            var state = new Buff87();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            // Reads no parameters and always lasts one round.
            state.SetTiming(1, unit);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC88(Pet pet, EffectP pp) //降低敵方符石盤命中率(vs/vu)
        {
            var state = new Buff88();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            // The first value is stored as an int and the second as a float that falls back to 10.
            state.v1 = (SecretInt)(int)PP_WhereV(pp, 0);
            state.r1 = (SecretInt)PP_WhereR(pp, 0, 1);
            state.v2 = (SecretFloat)PP_WhereV(pp, 1, 10);
            state.u2 = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC92(Pet pet, EffectP pp)//取消戰中所有狀態(vu)
        {
            var state = new Buff92();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC93(Pet pet, EffectP pp)  //固定方式降低敵方該符石命中率(vs/vu/vur)
        {
            var state = new Buff93();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            state.v1 = (SecretInt)(int)PP_WhereV(pp, 0);
            // Same layout as SAC88, except the rune falls back to 0 instead of 1.
            state.r1 = (SecretInt)PP_WhereR(pp, 0, 0);
            state.v2 = (SecretFloat)PP_WhereV(pp, 1, 10);
            state.u2 = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC96(Pet pet, EffectP pp)//遇敵方攻擊，必定移除異常狀態(vs/vu)
        {
            var state = new Buff96();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            state.v = (SecretFloat)PP_WhereV(pp, 0, 10f);
            state.u = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC97(Pet pet, EffectP pp, Pet target)
        {
            var state = new Buff97();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            // who is the casting pet, not the target argument.
            state.who = pet;
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC98(Pet pet, EffectP pp, Pet target)
        {
            var state = new Buff98();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            // The rune falls back to 1. The value has no fallback, and the unit falls back to 1.
            state.rune = (SecretInt)PP_WhereR(pp, 0, 1);
            state.v = (SecretFloat)PP_WhereV(pp, 0);
            state.u = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC99(Pet pet, EffectP pp)//異常解除符石位移 (vs/vur)
        {
            var state = new Buff99();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            // The duration is V slot 0 in rounds, and the rune falls back to 0.
            state.SetTiming((int)PP_WhereV(pp, 0), unit);
            state.r = (SecretInt)PP_WhereR(pp, 0, 0);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC83(Pet pet, EffectP pp) //添加陷阱符石
        {
            var state = new Buff83();
            // The trap count is V slot 0 and the duration is V slot 1. The isSpecial and addTrap
            // flags mark it as a trap-adding buff.
            state.SetTiming((int)PP_WhereV(pp, 1), SkillConditionUnit.Round);
            state.howMany = (int)PP_WhereV(pp, 0);
            state.isSpecial = true;
            state.addTrap = true;
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC95(Pet pet, EffectP pp) //添加爆炸符石
        {
            var state = new Buff95();
            // Bomb layout: V0 is the count, V1 the bomb timer, V2 the value with unit U0, and V3
            // the buff duration in rounds.
            state.SetTiming((int)PP_WhereV(pp, 3), SkillConditionUnit.Round);
            state.howMany = (int)PP_WhereV(pp, 0);
            state.isSpecial = true;
            state.addBomb = true;
            state.bombTime = (SecretInt)(int)PP_WhereV(pp, 1);
            state.v = (SecretFloat)PP_WhereV(pp, 2);
            state.u = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public List<Pet> SAC122(Pet pet, EffectP pp)
        {
            List<Pet> list = new List<Pet>();
            // Two clan ids come from C slots 0 and 1. A pet from the caster's own team qualifies
            // by matching either one.
            int clan1 = PP_WhereC(pp, 0);
            int clan2 = PP_WhereC(pp, 1);
            List<Pet> target = new List<Pet>(GetTeam(pet.IsPlayer, pet.IsEnemy));
            for (int i = 0; i < target.Count; i++)
            {
                if (SC_FindClanPet(target[i], clan1) || SC_FindClanPet(target[i], clan2))
                {
                    // AddUnqiue keeps a pet that matches both clans from being listed twice.
                    list.AddUnqiue(target[i]);
                }
            }

            return list;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC122(Pet pet, EffectP pp, Pet target)
        {
            var state = new Buff122();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming(1, unit);
            // The B slot 0 number (fallback 1) is cast straight to the ability enum. The value
            // falls back to 10 and the unit to 1, for one round.
            state.whichAbility = (BuffAbility.Which)PP_WhereB(pp, 0, 1);
            state.v = (SecretFloat)PP_WhereV(pp, 0, 10f);
            state.u = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public List<Pet> SAC123(Pet pet, EffectP pp) //強制該目標本回合出灰色符石一次
        {
            List<Pet> list = new List<Pet>();
            // Targets are those of the caster's current skill attack. With no current attack, the
            // list is empty.
            var atk = pet.CurrentSkillAttack;
            if (atk != null)
            {
                list.AddRange(atk.targets);
            }
            return list;
        }

        public GameEngine_Pet.Skill.BuffTargeting SAC123(Pet pet, EffectP pp, Pet target) //1.灰.2.m.3.p
        {
            var state = new BuffTargeting.ForceTarget();
            // Lasts V slot 1 rounds, and the mode fields are read from other slots.
            state.SetTiming((int)PP_WhereV(pp, 1), SkillConditionUnit.Round);

            // f is always 2 for this effect, while m (M slot 1, fallback 2) and p (P slot 2) come
            // from parameters.
            state.f = (SecretInt)2;
            state.m = (SecretInt)PP_WhereM(pp, 1, 2);
            state.p = (SecretInt)PP_WhereP(pp, 2);
            //c:降低或增強傷害之族群(0: 所有族群, 大於0: 指定族群)
            state.c = (SecretInt)PP_WhereC(pp, 1);
            // withSkill is always set for targets forced by this effect.
            state.withSkill = true;

            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC126(Pet pet, EffectP pp, Pet target)
        {
            // Returns null when the target is missing or immune to burning, so callers must accept
            // a null buff.
            if (target != null && !target.negativeImmune.Burning)
            {
                int howManyBurn = (int)PP_WhereV(pp, 0);
                var burns = target.GetAllBuffs<GameEngine_Pet.Skill.DOT.Burn>();
                // V slot 0 caps how many burns may stack. With a cap of 2 and two burns already on
                // the target, no new burn is made; with one burn, a third-party burn is added.
                if (burns.Count < howManyBurn)
                {
                    // Burn damage is V slot 1 measured against MaxHP with unit 1, and the burn
                    // records the caster as sender.
                    var state = new GameEngine_Pet.Skill.DOT.Burn { sender = pet, whichAbility = BuffAbility.Which.MaxHP, v2 = (SecretFloat)PP_WhereV(pp, 1), u2 = (SecretInt)1 };
                    SkillConditionUnit unit = SkillConditionUnit.Round;
                    state.SetTiming((int)PP_WhereV(pp, 2), unit);
                    return state;
                }
            }
            return null;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC127(Pet pet, EffectP pp)
        {
            var state = new BuffNegative.IceSeal();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming((int)PP_WhereV(pp, 1), unit);
            // The reduction falls back to 90, and the duration is V slot 1 rounds.
            state.reduce = (SecretFloat)PP_WhereV(pp, 0, 90f);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC128(Pet pet, EffectP pp, Pet target)//增加回魔
        {
            var state = new Buff128();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            // Uses V slot 2 for the duration and V slot 1 for the amount. V slot 0 is not read,
            // and the unit is fixed at 1.
            state.SetTiming((int)PP_WhereV(pp, 2), unit);
            state.v = (SecretFloat)PP_WhereV(pp, 1, 10f);
            state.u = (SecretInt)1;
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC129(Pet pet, EffectP pp, Pet target)//增加回魔的百分比（是binding Pet不是EffectData/Pack，整差了好久）
        {
            // Reuses the generic ability-up buff aimed at Recovery. The value falls back to 10 and
            // the unit to 1, lasting V slot 1 rounds.
            var state = new BuffAbility.Up();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming((int)PP_WhereV(pp, 1), unit);
            state.whichAbility = BuffAbility.Which.Recovery;
            state.v = (SecretFloat)PP_WhereV(pp, 0, 10f);
            state.u = (SecretInt)PP_WhereU(pp, 0, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC130(Pet pet, EffectP pp)
        {
            var state = new Buff130();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            // The buff itself lasts one round, while its round field is taken from V slot 1.
            state.SetTiming(1, unit);
            state.v = (SecretFloat)PP_WhereV(pp, 0, 10f);
            state.u = (SecretInt)1;
            state.round = (SecretInt)(int)PP_WhereV(pp, 1);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC131(Pet pet, EffectP pp)
        {
            var state = new Buff131();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming(1, unit);
            state.times = (SecretInt)(int)PP_WhereV(pp, 0);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC132(Pet pet, EffectP pp)
        {
            var state = new Buff132();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming(1, unit);
            state.times = (SecretInt)(int)PP_WhereV(pp, 0);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC133(Pet pet, EffectP pp)
        {
            var state = new Buff133();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming(1, unit);
            // Converts a whole-number percent to a fraction, so 25 becomes 0.25.
            state.percent = (SecretFloat)(PP_WhereV(pp, 0) * 0.01f);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC134(Pet pet, EffectP pp)
        {
            var state = new Buff134();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming(1, unit);
            // Same conversion as SAC133: a V slot 0 value of 40 gives 0.4.
            state.percent = (SecretFloat)(PP_WhereV(pp, 0) * 0.01f);
            return state;
        }

        protected bool SAC136(Pet pet, EffectP pp)
        {
            // The mode comes from A slot 0 (fallback 2) and the amount to clear from V slot 0.
            int type = PP_WhereA(pp, 0, 2);
            int num = (int)PP_WhereV(pp, 0);

            int main = PP_WhereR(pp, 0, 60 /*BlockPoison*/);
            int sub = PP_WhereR(pp, 1, 70 /*BlockImpurity*/);
            // Collects board positions of the main rune type and the secondary one.
            var runesMain = SC_RunesInBoard(main);
            var runesSub = SC_RunesInBoard(sub);

            if (runesSub.Count > 0)
            {
                // The secondary runes are merged into the main list without duplicates, and only
                // when there are some.
                runesMain.AddUnqiue(runesSub);
            }

            bool result = false;

            //敌人选取方式和你不一样 会选到会要的属性...
            if (pet.IsEnemy)
            {
                type = 2;
            }
            if (type == 1)
            {
                // In mode 1 the result is whatever the removal helper reports.
                result = SC_RuneRemoveNegative(pet, runesMain, num, main, sub);
            }
            else if (type == 2)
            {
                // Mode 2 always reports success. Any mode other than 1 or 2 does nothing and
                // returns false.
                SC_RuneRemoveNegativeAuto(pet, runesMain, num, main, sub);
                result = true;
            }

            return result;
        }

        public bool SAC137(Pet pet, EffectP pp)
        {
            // blockReloadedOnce is shared state on this system, so only the first call while it is
            // false reloads the blocks. The method returns false either way.
            if (!blockReloadedOnce)
            {
                ReloadBlocks();
                blockReloadedOnce = true;
            }
            return false;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC142(Pet Pet, EffectP pp)
        {
            var state = new Buff142();
            state.SetTiming(1, SkillConditionUnit.Battle);
            // The refill amount falls back to 3, and the buff lasts one battle.
            state.refill = (SecretInt)(int)PP_WhereV(pp, 0, 3);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC143(Pet Pet, EffectP pp)
        {
            var state = new Buff143();
            state.SetTiming((int)PP_WhereV(pp, 0), SkillConditionUnit.Battle);
            // Lasts V slot 0 battles. The V slot 1 percent becomes a fraction, so the fallback of
            // 100 gives 1.0.
            state.recovery = (SecretFloat)(PP_WhereV(pp, 1, 100f) / 100f);
            return state;
        }
    public GameEngine_Pet.Skill.Status_Buff SAC156(Pet Pet, EffectP pp)
        {
             var state = new Buff156();
             // SetTiming is not called here, and the buff is marked as not removable by skills.
             // damageOnlyRune comes from P slot 0.
             state.damageOnlyRune = PP_WhereP(pp, 0);  
             state.couldNotRemoveBySkill = true;
            return state;
        }
        public GameEngine_Pet.Skill.Status_Buff SAC157(Pet Pet, EffectP pp)
        {
            var state = new Buff157();
            // Same shape as SAC156, with the clan taken from C slot 0.
            state.damageOnlyClan = PP_WhereC(pp, 0);
            state.couldNotRemoveBySkill = true;
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC145(Pet pet, EffectP pp)//攻击变阿妮
        {
            var state = new Buff145();
            // The duration falls back to 4 rounds.
            state.SetTiming((int)PP_WhereV(pp, 0, 4f), SkillConditionUnit.Round);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC147(Pet pet, EffectP pp)//所有红色符石转阿妮寵物
        {
            // V slot 0 is the last round, inclusive: with V0 = 5 at round 3 the buff lasts 3
            // rounds, and from round 6 on no buff is made and null is returned.
            int reminds = (int)PP_WhereV(pp, 0) - (int)Mode.round + 1;
            if (reminds > 0)
            {
                var state = new Buff147();
                state.SetTiming(reminds, SkillConditionUnit.Round);
                return state;
            }
            return null;
        }

        public List<Pet> SAC149(Pet pet, EffectP pp)//将目前该z区域(全部/友军/敌军)的小怪全部消除（boss类似吕）-initial
        {
            // Passes true as the last argument to the shared target finder.
            return SC_FindTargets(pet, pp, true);
        }

        public GameEngine_Pet.Skill.Status_Buff SAC149(Pet pet, EffectP pp, Pet target)
        {
            var state = new Buff149();
            // The buff lasts V slot 0 rounds, while V slot 1 feeds the static per-side counters.
            state.SetTiming((int)PP_WhereV(pp, 0), SkillConditionUnit.Round);

            if (target.IsPlayer)
            {
                // The counters are static, so each side keeps the largest V slot 1 seen across all
                // casts instead of adding them up. A pet flagged as both player and enemy updates
                // both counters.
                Buff149.remain_player = (SecretInt)Mathf.Max((int)Buff149.remain_player, (int)PP_WhereV(pp, 1));
            }
            if (target.IsEnemy)
            {
                Buff149.remain_enemy = (SecretInt)Mathf.Max((int)Buff149.remain_enemy, (int)PP_WhereV(pp, 1));
            }

            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC151(Pet pet, EffectP pp)//状態異常(vs/vu)
        {
            // The buff is made by BuffFromID with id 124 and then cast to Buff151. The cast throws
            // if that id yields another type.
            Buff151 state = (Buff151)BuffFromID(pet, pet, 124);
            state.v = (SecretFloat)PP_WhereV(pp, 0, 0f);
            // The ability is B slot 0 (fallback 1), the cap is V slot 1 (fallback 100), and the
            // duration is V slot 2 rounds.
            state.which = (BuffAbility.Which)PP_WhereB(pp, 0, 1);
            state.max = (SecretFloat)PP_WhereV(pp, 1, 100f);
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming((int)PP_WhereV(pp, 2), unit);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC159(Pet pet, EffectP pp)
        {
            var state = new Buff159();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            // The threshold becomes a fraction, so the fallback of 50 gives 0.5. The heal falls
            // back to 10 and round to 3.
            state.below = (SecretFloat)(PP_WhereV(pp, 0, 50) / 100f);
            state.heal = (SecretFloat)PP_WhereV(pp, 1, 10f);
            state.round = (SecretInt)(int)PP_WhereV(pp, 2, 3);
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC153(Pet pet, EffectP pp, bool is158 = false)
        {
            var state = new Buff153();
            SkillConditionUnit unit = SkillConditionUnit.Battle;
            state.SetTiming(1, unit);
            // every and round both fall back to 3.
            state.every = (SecretInt)(int)PP_WhereV(pp, 0, 3);
            state.round = (SecretInt)(int)PP_WhereV(pp, 1, 3);

            // For the is158 variant only the unit field switches to moves; the buff length of one
            // battle stays the same.
            if (is158)
            {
                state.unit = SkillConditionUnit.Move;
            }

            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC154(Pet pet, EffectP pp) //敌方攻击力下降(vs/vu)
        {
            var state = new Buff154();
            SkillConditionUnit unit = SkillConditionUnit.Round;
            state.SetTiming((int)PP_WhereV(pp, 1), unit);
            // Stores the amount negated, so a V slot 0 value of 20 becomes -20.
            state.extra = (SecretInt)(-1 * (int)PP_WhereV(pp, 0));
            state.couldNotRemoveBySkill = true;
            return state;
        }

        public GameEngine_Pet.Skill.Status_Buff SAC155(Pet pet, EffectP pp) //攻擊必中-9001專用
        {
            var state = new Buff155();
            // The unit comes from U slot 0 as an int, with 4 as the fallback.
            state.SetTiming((int)PP_WhereV(pp, 0), PP_WhereU(pp, 0, 4));
            return state;
        }

        public bool SAC160Any(Pet pet, EffectP pp)
        {
            // Up to three pet ids are read from V slots 0–2 and compared as strings against
            // pet_id.
            string id1 = ((int)PP_WhereV(pp, 0, 0f)).ToString();
            string id2 = ((int)PP_WhereV(pp, 1, 0f)).ToString();
            string id3 = ((int)PP_WhereV(pp, 2, 0f)).ToString();
            // An id of 0 means that slot is not required and starts out passed.
            bool pass1 = id1 == "0";
            bool pass2 = id2 == "0";
            bool pass3 = id3 == "0";
            List<Pet> target = new List<Pet>(GetTeam(pet.IsPlayer, pet.IsEnemy));
            for (int i = 0; i < target.Count; i++)
            {
                pass1 = pass1 || target[i].PetData.pet_id == id1;
                pass2 = pass2 || target[i].PetData.pet_id == id2;
                pass3 = pass3 || target[i].PetData.pet_id == id3;
            }
            // True only when every required id is found somewhere on the caster's team. For
            // example, ids 12, 0 and 0 pass only if a pet with id 12 is present.
            return pass1 && pass2 && pass3;
        }

        public List<Pet> SAC160(Pet pet, EffectP pp) //所有我方隨機行動兵個
        {
            // The pick count is V slot 3.
            int num = (int)PP_WhereV(pp, 3);
            // Shuffles a copy of the caster's team using the target random key and
            // Mode.actionTotal. Take returns the whole team when the count exceeds its size.
            return ShuffleList(new List<Pet>(GetTeam(pet.IsPlayer, pet.IsEnemy)),
                RandomTable.RT_KEY_TARGET, (int)Mode.actionTotal)
                .Take(num).ToList();
        }

        public GameEngine_Pet.Skill.Status_Buff SAC160(Pet pet, EffectP pp, Pet target)
        {
            // The buff id is S slot 0, its value V slot 4 (fallback 0) and its unit U slot 0.
            int buffID = PP_WhereS(pp, 0);
            float buffV = PP_WhereV(pp, 4, 0f);
            int buffU = PP_WhereU(pp, 0);
            StatusLimit state = BuffFromID(pet, target, buffID, buffV, buffU);
            // The duration is V slot 5 (fallback 3) with unit U slot 1 (fallback 4).
            state.SetTiming((int)PP_WhereV(pp, 5, 3), PP_WhereU(pp, 1, 4));
            return state;
        }

        public List<Pet> SAC162(Pet pet, EffectP pp, bool success)
        {
            int area = 0;
            int suc = 0;
            // Success reads F slot 0 and M slot 0, and failure reads F slot 1 and M slot 1. Both
            // fall back to area 2 and mode 1.
            if (success)
            {
                area = PP_WhereF(pp, 0, 2);
                suc = PP_WhereM(pp, 0, 1);
            }
            else
            {
                area = PP_WhereF(pp, 1, 2);
                suc = PP_WhereM(pp, 1, 1);
            }
            return SC_FindTargets(pet, area, suc, 0, 0);
        }

        public GameEngine_Pet.Skill.Status_Buff SAC162(Pet pet, EffectP pp, Pet target, bool success)
        {
            int p = 0, v = 1, u = 1, t = 1, ut = 4;
            // Success uses S0, V1, U0, V2 and U1, and failure uses S1, V3, U2, V4 and U3. Both
            // branches overwrite every initial value.
            if (success)
            {
                p = PP_WhereS(pp, 0);
                // V values are truncated to int before they reach BuffFromID.
                v = (int)PP_WhereV(pp, 1, 0f);
                u = PP_WhereU(pp, 0);
                t = (int)PP_WhereV(pp, 2, 0f);
                ut = PP_WhereU(pp, 1);
            }
            else
            {
                p = PP_WhereS(pp, 1);
                v = (int)PP_WhereV(pp, 3, 0f);
                u = PP_WhereU(pp, 2);
                t = (int)PP_WhereV(pp, 4, 0f);
                ut = PP_WhereU(pp, 3);
            }
            var state = BuffFromID(pet, target, p, v, u);
            state.SetTiming(t, ut);
            return state;
        }

        public List<Pet> SAC163(Pet pet, EffectP pp)
        {
            int area = 0;
            int suc = 0;
            // Uses the same slots and fallbacks as the success path of SAC162.
            area = PP_WhereF(pp, 0, 2);
            suc = PP_WhereM(pp, 0, 1);
            return SC_FindTargets(pet, area, suc, 0, 0);
        }

        public GameEngine_Pet.Skill.Status_Buff SAC163(Pet pet, EffectP pp, Pet target)
        {
            // The rune count is V slot 0, the rune type R slot 0 and the damage V slot 1, each
            // truncated to int.
            int num = (int)PP_WhereV(pp, 0, 0f);
            int rune = PP_WhereR(pp, 0);
            int damage = (int)PP_WhereV(pp, 1, 0f);
            int key = (int)PP_WhereV(pp, 2, 0f);
            int unit = PP_WhereU(pp, 0);
            var state = new GameEngine_Pet.Skill.BloodCost { runeNum = (SecretInt)num, targetRune = (SecretInt)rune, damageValue = (SecretInt)damage };
            // The duration is V slot 2, in the unit given by U slot 0.
            state.SetTiming(key, unit);
            return state;
        }

    }
