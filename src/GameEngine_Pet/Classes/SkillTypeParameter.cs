/*
 * Base for each slot type: supplies the text that replaces a placeholder and the column name used
 * on export.
 */
using LitJson;
namespace GameEngine_Pet.Classes
{
    public abstract class SkillTypeParameter
    {
        public abstract string Description
        {
            get;
        }
        public string SqlColumnName
        {
            get;
            set;
        }
    }
}
