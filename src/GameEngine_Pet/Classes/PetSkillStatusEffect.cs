/*
 * Plain data holder for one status effect from a pet skill; EffectingRate starts at 1 and
 * IsSetInCurrentRound starts true, and every other field starts at its type default.
 */
namespace GameEngine_Pet.Classes
{
    public class PetSkillStatusEffect
    {
        public PetSkillStatusEffectType EffectType;

        public float EffectingRate = 1f;

        public int TurnsCount;

        public int MaxTurnsCount;

        public int EffectingValue;

        public Pet Sender;

        public bool IsSetInCurrentRound = true;

        public int TargetBlockTypeInt;

        public PetSkillStatusEffect()
        {
        }
    }
}
