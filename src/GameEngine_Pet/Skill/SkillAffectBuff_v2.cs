/*
 * Builds a buff effect's description, icon and status from two sources. It reads the running
 * game's skill_affect_buffs setting for this id, then an encrypted data file whose entry "1"
 * overrides description and icon when present. ToString returns the description, which stays null
 * if neither source supplies one.
 */
namespace GameEngine_Pet.Skill
{
    using System;
    using System.IO;
    using SimpleJSON;
    using UnityEngine;

    // Token: 0x02000096 RID: 150
    public class SkillAffectBuff_v2 : SkillTypeParameter_v2
    {
        // Token: 0x0200011B RID: 283
        public enum StatusEffect
        {
            // Token: 0x040006E3 RID: 1763
            buff = 1,
            // Token: 0x040006E4 RID: 1764
            debuff,
            // Token: 0x040006E5 RID: 1765
            passive
        }

        // Token: 0x040004CB RID: 1227
        public int ID;

        // Token: 0x040004CD RID: 1229
        private string description;

        // Token: 0x040004CC RID: 1228
        public string IconId;
        public override string Description { get { return this.description; } }

        public SkillAffectBuff_v2.StatusEffect Status { get { return this.statusEffect; } }

        // Token: 0x040006E1 RID: 1761
        private SkillAffectBuff_v2.StatusEffect statusEffect = SkillAffectBuff_v2.StatusEffect.buff;

        // Token: 0x060008D8 RID: 2264 RVA: 0x0000CECC File Offset: 0x0000B0CC
        public SkillAffectBuff_v2(int id)
        {
            this.ID = id;
            // Each level of the lookup is null-checked, so a missing setting or id leaves the
            // defaults: status buff, with null icon and description.
            if (MainGameController.RunningGame.SkillSetting != null && 
                MainGameController.RunningGame.SkillSetting["skill_affect_buffs"] != null && 
                MainGameController.RunningGame.SkillSetting["skill_affect_buffs"][id.ToString()] != null)
            {
                JSONNode buffNode = MainGameController.RunningGame.SkillSetting["skill_affect_buffs"][id.ToString()];
                if (buffNode["description"] != null)
                {
                    this.description = buffNode["description"].Value;
                }

                if (buffNode["s_icon_id"] != null)
                {
                    this.IconId = buffNode["s_icon_id"].Value;
                }

                if (buffNode["status_effect"] != null)
                {
                    // Enum.Parse accepts a member name or a number string, such as "2" for debuff.
                    // An unknown value throws ArgumentException, which nothing here catches.
                    this.statusEffect = (StatusEffect) Enum.Parse(typeof(StatusEffect), buffNode["status_effect"].Value);
                }
            }
            // The file uses the key icon_id rather than the setting's s_icon_id, and a missing or
            // empty file keeps the values taken from the setting.
            string valueJson = AssetsManager.LoadEncryptedJsonFile(string.Format("{0}/Assets/skill/data/dat_{1}.rpg", Application.persistentDataPath, id), ThreadSave._key, ThreadSave._iv);
            if (!string.IsNullOrEmpty(valueJson))
            {
                JSONNode jsonNode = JSON.Parse(valueJson);
                if (jsonNode != null)
                {
                    jsonNode = jsonNode["1"];
                }

                if (jsonNode != null)
                {
                    this.description = jsonNode["description"].Value;
                    this.IconId = jsonNode["icon_id"].Value;
                    return;
                }
            }
        }

        // Token: 0x060008D9 RID: 2265 RVA: 0x0000B728 File Offset: 0x00009928
        public override string ToString()
        {
            return this.Description;
        }
    }
}
