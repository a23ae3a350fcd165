/*
 * Wraps a float as a slot whose display text is the value's own string; a value of 0 is treated as
 * missing by SkillTypeDescription.
 */
namespace GameEngine_Pet.Classes
{
    public class SkillValue : SkillTypeParameter
    {
        public SecretFloat Value
        {
            get;
            protected set;
        }
        public override string Description
        {
            get
            {
                return Value.ToString();
            }
        }
        /// <summary>
        /// The float converts implicitly to SecretFloat on assignment.
        /// </summary>
        public SkillValue(float value)
        {
            Value = value;
        }
    }
}
