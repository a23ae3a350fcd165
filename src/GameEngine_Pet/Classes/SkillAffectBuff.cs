/*
 * Wraps an integer buff id and an optional description, storing a null description as empty, so
 * ToString always formats as "id. text", for example "7. " with no description passed.
 */
namespace GameEngine_Pet.Classes
{
    public class SkillAffectBuff : SkillTypeParameter
    {
        public enum StatusEffect
        {
            buff,
            debuff,
            passive
        }

        private int id;

        private string description;

        public int ID => id;

        public override string Description => description;

        public SkillAffectBuff(int id, StatusEffect statusEffect = StatusEffect.buff, string description = null)
        {
            this.id = id;
            this.description = (description ?? string.Empty);
        }

        public override string ToString()
        {
            return $"{ID}. {Description}";
        }
    }
}
