namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// buff_first + reduce part (case 440): one half of a linked pair, a cut to damage taken. When
    /// either half is removed, its partner ends with it.
    /// </summary>
    public class Buff440 : BuffSelfDamage.Down
    {
        public Buff440 other;

        public override void BeforeRemove()
        {
            base.BeforeRemove();
            if (other == null || other.isEnd) return;
            var partner = other;
            other = null;
            partner.other = null;
            partner.isEnd = true;
            partner.SetRemain(0);
            if (partner.pet != null) partner.pet.RemoveEndedBuffs();
        }
    }
}
