/*
 * Describes one skill type by a string id, a name, a sort priority, a description and an icon URL,
 * all read-only after construction. The id-only constructor leaves priority at 0 and the text
 * fields null, so ToString gives, for example, "16. " because the null name formats as empty.
 */
namespace GameEngine_Pet.Classes
{
    public class SkillType : SkillTypeParameter
    {
        protected string id;

        protected string name;

        protected int priority;

        protected string description;

        protected string icon_url;

        public string ID => id;

        public int Priority => priority;

        public string Name => name;

        public override string Description => description;

        public string IconUrl => icon_url;

        public SkillType(string id)
        {
            this.id = id;
        }

        public SkillType(string id, string name, int priority, string description, string icon_url)
        {
            this.id = id;
            this.name = name;
            this.priority = priority;
            this.description = description;
            this.icon_url = icon_url;
        }

        public override string ToString()
        {
            return $"{ID}. {Name}";
        }
    }
}
