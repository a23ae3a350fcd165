/*
 * Parses one property entry: its pair-up id plus two collections, conditions and affects, whose
 * children become EffectProperty_v2 objects. Entries without a skill type are dropped, so both
 * lists hold only typed effects, in source order.
 */
using SimpleJSON;
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
    public class SkillProperty_v2
    {
        public string PairUpId;

        public List<EffectProperty_v2> Conditions = new List<EffectProperty_v2>();

        public List<EffectProperty_v2> Affects = new List<EffectProperty_v2>();

        public SkillProperty_v2()
        {
        }

        public SkillProperty_v2(JSONNode dataNode)
        {
            PairUpId = dataNode["pair_up_id"].Value;
            foreach (JSONNode node in dataNode["conditions"].GetNodes())
            {
                EffectProperty_v2 effectProperty_v = new EffectProperty_v2(node);
                // Type is null when skill_type_id was "null", and such conditions are skipped;
                // affects below are filtered the same way.
                if (effectProperty_v.Type != null)
                {
                    Conditions.Add(effectProperty_v);
                }
            }
            foreach (JSONNode node2 in dataNode["affects"].GetNodes())
            {
                EffectProperty_v2 effectProperty_v2 = new EffectProperty_v2(node2);
                if (effectProperty_v2.Type != null)
                {
                    Affects.Add(effectProperty_v2);
                }
            }
        }
    }
}
