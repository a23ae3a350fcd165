using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Pet
{
    /// <summary>
    /// Base information of one god, as the server's god settings give it: the pet fields of
    /// CharacterBaseInfo_v2 (its id under "pet_god_id"), its level-up material type and the rune
    /// cost of each skill level.
    /// </summary>
    public class GodBaseInfo : CharacterBaseInfo_v2
    {
        /// <summary>Runes one skill level-up takes.</summary>
        public class SkillConsum
        {
            public SecretInt runeR = 0;
            public SecretInt runeB = 0;
            public SecretInt runeG = 0;
            public SecretInt runeY = 0;

            public SkillConsum(JSONNode node)
            {
                runeR.Value = node["rune_r"].AsInt;
                runeB.Value = node["rune_b"].AsInt;
                runeG.Value = node["rune_g"].AsInt;
                runeY.Value = node["rune_y"].AsInt;
            }
        }

        /// <summary>Keyed by skill level minus one ("skill_consum" lists them from level 1 up).</summary>
        public Dictionary<int, SkillConsum> skillConsum = new Dictionary<int, SkillConsum>();
        public string levelMaterialType = "";

        public GodBaseInfo(JSONNode node)
            : base(node)
        {
        }

        public override void setupData(JSONNode node = null)
        {
            base.setupData(node);
            if (node == null)
            {
                return;
            }
            if (node["pet_god_id"] != null) pet_id = node["pet_god_id"].Value;
            if (node["level_material_type"] != null) levelMaterialType = node["level_material_type"].Value;
            if (node["skill_consum"] != null && node["skill_consum"].AsArray != null)
            {
                skillConsum = new Dictionary<int, SkillConsum>();
                int level = 0;
                foreach (JSONNode item in node["skill_consum"].AsArray)
                {
                    skillConsum[level++] = new SkillConsum(item);
                }
            }
        }

        /// <summary>The player's god of this kind, or null when the player has none.</summary>
        public GodSerializedData SerialGodData
        {
            get
            {
                GodSerializedData self = this as GodSerializedData;
                if (self != null)
                {
                    return self;
                }
                if (MainGameController.RunningGame == null || MainGameController.RunningGame.playerInfo == null)
                {
                    return null;
                }
                GodSerializedData god;
                MainGameController.RunningGame.playerInfo.GodPetList.TryGetValue(pet_id, out god);
                return god;
            }
        }
    }
}
