namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 周りの衰弱: one half of a linked pair (case 75). The caster and each target both lower the
    /// ability; when either half is removed, its partner ends with it.
    /// </summary>
    public class Buff75 : BuffAbility.Down
    {
        public Buff75 other;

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
