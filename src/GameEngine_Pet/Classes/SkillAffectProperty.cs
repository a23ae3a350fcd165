/*
 * Wraps a string property id, as read from JSON by EffectProperty, and an optional description
 * stored as empty when null; ToString joins them as "id. text".
 */
namespace GameEngine_Pet.Classes
{
    public class SkillAffectProperty : SkillTypeParameter
    {
        private string id;

        private string description;

        public string ID => id;

        public override string Description => description;

        public SkillAffectProperty(string id, string description = null)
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
