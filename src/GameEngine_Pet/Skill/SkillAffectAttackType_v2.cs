/*
 * Stores an attack-type id given at construction and exposes it through ID, alongside the
 * Description override.
 */
namespace GameEngine_Pet.Skill
{

    public class SkillAffectAttackType_v2 : SkillTypeParameter_v2
    {
        // Token: 0x040004C2 RID: 1218
        private int id;

        // Token: 0x040004C3 RID: 1219
        private string description;
        
        public int ID { get { return this.id; } }

        public override string Description { get { return this.description; } }

        // Token: 0x060008B0 RID: 2224 RVA: 0x0000BA70 File Offset: 0x00009C70
        public SkillAffectAttackType_v2(int id)
        {
            this.id = id;
        }
    }
}
