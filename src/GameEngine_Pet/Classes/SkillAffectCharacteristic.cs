/*
 * Wraps an integer characteristic id and an optional description, stored as empty when null, and
 * formats them as "id. text". Unlike the sibling wrappers, its ID has a public setter, so the id
 * can change after construction.
 */
namespace GameEngine_Pet.Classes
{
    public class SkillAffectCharacteristic : SkillTypeParameter
    {
        private int id;

        private string description;

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public override string Description => description;

        public SkillAffectCharacteristic(int id, string description = null)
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
