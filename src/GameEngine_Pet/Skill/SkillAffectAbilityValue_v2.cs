/*
 * Holds a skill effect's ability id and description. ToString joins them as "id. description", so
 * 4 with "Attack up" gives "4. Attack up".
 */
namespace GameEngine_Pet.Skill
{

    public class SkillAffectAbilityValue_v2 : SkillTypeParameter_v2
    {
        private int id;
        private string description;
        public int ID { get { return this.id; } }
        public override string Description { get { return this.description; } }

        public SkillAffectAbilityValue_v2(int id, string description = null)
        {
            this.id = id;
            // A null description becomes empty, so id 3 alone prints "3. ".
            this.description = description ?? string.Empty;
        }

        // Token: 0x060008C4 RID: 2244 RVA: 0x0000BA2D File Offset: 0x00009C2D
        public override string ToString()
        {
            return this.ID + ". " + this.Description;
        }
    }
}
