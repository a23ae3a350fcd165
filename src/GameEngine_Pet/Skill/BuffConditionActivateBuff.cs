/*
 * Abstract status that wraps one inner buff, built in Setup from buffId, buffV and buffU, and
 * forwards attack and heal hooks to it only while a condition holds. Subclasses supply the
 * condition through the two CheckCondition overloads, and isActive is recomputed on many lifecycle
 * hooks. GetBuff exposes the inner buff only while active. EnemyStatusConditionBuff makes the
 * condition a chance roll followed by a check of the target's buffs.
 */
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    public abstract class ConditionActivateBuff : StatusLimit
    {
        /// <summary>
        /// The inner buff that BeforeAttack and BeforeHeal delegate to; Setup also adds it to
        /// buffContainer.
        /// </summary>
        protected Status_Buff owx;
        public float buffV;
        public int buffU;
        public int buffId;
        public bool isActive;
        public List<Status_Buff> buffContainer = new List<Status_Buff>();

        public void UpdateCondition(Pet target)
        {
            isActive = CheckCondition(target);
        }

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);

            // The inner buff uses the holder as both source and target and is marked as a glyph
            // effect, which lets counts such as Buff151's skip it.
            var buff = CoreGameSystem.BuffFromID(pet, pet, buffId, buffV, buffU);
            buff.Setup(core, pet, passive);
            buff.isPassive = true;
            buff.isGlyphEffect = true;

            owx = buff;
            buffContainer.Add(buff);
        }

        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            if (attacker == pet)
            {
                // The condition is checked against the hit target at call time, and 0 is returned
                // when the holder is not the attacker or the condition fails.
                isActive = CheckCondition(hitter);

                if (isActive)
                {
                    return owx.BeforeAttack(attacker, hitter, damage, isSkill);
                }
            }
            return 0;
        }

        public override int BeforeHeal(Pet affectPet, int heal)
        {
            if (pet == affectPet)
            {
                isActive = CheckCondition(affectPet);

                if (isActive == true)
                {
                    return owx.BeforeHeal(affectPet, heal);
                }
            }
            return 0;
        }

        public override void WhenAddBuff(Status_Buff buff)
        {
            base.WhenAddBuff(buff);

            isActive = CheckCondition();
        }

        public override void WhenMoveStart()
        {
            isActive = CheckCondition();
            base.WhenMoveStart();
        }

        public override void WhenMoveEnd()
        {
            base.WhenMoveEnd();

            isActive = CheckCondition();
        }

        public override void BeforeAttackFlow()
        {
            isActive = CheckCondition();
            base.BeforeAttackFlow();
        }

        public override void AfterAttackFlow()
        {
            isActive = CheckCondition();
            base.AfterAttackFlow();
        }

        public override void AfterReflect(Pet pet, int damage)
        {
            isActive = CheckCondition(pet);

            base.AfterReflect(pet, damage);
        }

        public override int AfterHeal(Pet pet, int heal)
        {
            isActive = CheckCondition(pet);

            return base.AfterHeal(pet, heal);
        }

        /// <summary>
        /// The round, move, attack-flow and add-buff hooks call this overload. A subclass that
        /// overrides only the Pet overload, like EnemyStatusConditionBuff, gets false from each of
        /// those hooks.
        /// </summary>
        protected virtual bool CheckCondition()
        {
            return false;
        }
        public virtual bool CheckCondition(Pet target)
        {
            return false;
        }

        public override void WhenRoundEnd()
        {
            isActive = CheckCondition();
            base.WhenRoundEnd();
        }

        public IEnumerable<Status_Buff> GetBuff()
        {
            // When inactive or empty, a single null is yielded instead of an empty sequence, so
            // callers must skip null entries.
            if (isActive && buffContainer.Count > 0)
            {
                foreach (var buff in buffContainer)
                {
                    yield return buff;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Ability gainer. 적 버프 상태에 따른 버프 발동
    /// </summary>
    public class EnemyStatusConditionBuff : ConditionActivateBuff
    {
        Status_Buff buff;
        public SecretFloat activePercent;
        public bool targetPositive = true;

        public override bool CheckCondition(Pet target)
        {
            // Short-circuiting makes exactly one roll per call, whichever branch targetPositive
            // selects. Each hook that calls this draws a fresh result.
            if (targetPositive && core._arcR.NextSuccess("EnemyStatusConditionBuff", 100, activePercent))
            {
                // The result is true when any StatusLimit found on the target with pets set to
                // false is positive.
                isActive = target.GetAllBuffs<StatusLimit>(pets: false).Any(x => x.isPositive);
                return isActive;
            }
            else if (!targetPositive && core._arcR.NextSuccess("EnemyStatusConditionBuff", 100, activePercent))
            {
                isActive = target.GetAllBuffs<StatusLimit>(pets: false).Any(x => x.isNegative);
                return isActive;
            }

            // A failed roll leaves the condition false whatever buffs the target has.
            isActive = false;
            return false;
        }
    }
}
