/*
 * Custom Exception subtype with no added members; its three constructors pass the message and
 * inner exception straight to the base class.
 */
using System;

namespace GameEngine_Pet.Classes
{
    public class SkillTypeDescriptionException : Exception
    {
        public SkillTypeDescriptionException()
        {
        }

        public SkillTypeDescriptionException(string message) : base(message)
        {
        }

        public SkillTypeDescriptionException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
