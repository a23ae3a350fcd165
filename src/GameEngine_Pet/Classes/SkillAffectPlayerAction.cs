/*
 * Wraps an integer player-action id and an optional description; a null description becomes empty,
 * so ToString yields "id. text", for example "2. " when no description is given.
 */
namespace GameEngine_Pet.Classes
{
    public class SkillAffectPlayerAction : SkillTypeParameter
    {
        private int id;

        private string description;

        public int ID => id;

        public override string Description => description;

        public SkillAffectPlayerAction(int id, string description = null)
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
