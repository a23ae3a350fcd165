/*
 * Mirrors SkillType for the list-based skill model. It is a skill type identified by a string,
 * with a name, priority, description and icon URL fixed at construction. The id-only constructor
 * leaves priority at 0 and the text fields null, so ToString then gives, for example, "16. ".
 */
namespace GameEngine_Pet.Skill
{
    public class SkillType_v2 : SkillTypeParameter_v2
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

        public SkillType_v2(string id)
        {
            this.id = id;
        }

        public SkillType_v2(string id, string name, int priority, string description, string icon_url)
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
    /// <summary>
    /// Base for v2 skill descriptors: each subclass must supply a read-only Description, and the
    /// protected constructor means instances come only from subclasses.
    /// </summary>
    public abstract class SkillTypeParameter_v2
    {
        public abstract string Description
        {
            get;
        }

        protected SkillTypeParameter_v2()
        {
        }
    }
}
