/*
 * Targeting buffs that change which candidates an attack prefers. Every instance takes the next
 * number from a static counter in Setup, which gives all targeting buffs a global creation order.
 * The two WhenRenewTargets hooks take a candidate list, as indices or as pets, and reorder it in
 * place. FirstTarget moves its listed indices to the front; FirstPet and ForcePet end themselves
 * when their target pet dies. The remaining subclasses only supply descriptions from p and c.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Pet.Skill
{
    public class BuffTargeting : StatusLimit
    {
        /// <summary>
        /// Shared by every instance and never reset in this class, so order numbers keep rising for
        /// the whole process.
        /// </summary>
        private static int _buffOrdering = 0;

        public int buffOrder = 0;

        /// <summary>
        /// Prefix increment, so the first buff gets order 1.
        /// </summary>
        public static int NextOrdering() { return ++_buffOrdering; }

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            // The order number is assigned before base.Setup runs, so it already exists during the
            // base setup.
            buffOrder = NextOrdering();
            base.Setup(core, pet, passive);
        }

        /// <summary>
        /// Both overloads are empty here. Callers pass the candidate list, which overriding classes
        /// reorder in place.
        /// </summary>
        public virtual void WhenRenewTargets(List<int> list) { }

        public virtual void WhenRenewTargets(List<Pet> list) { }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["normal"] = new JSONData(withNormal);
            writer["skill"] = new JSONData(withSkill);
            writer["f"] = new JSONData(f.Value);
            writer["m"] = new JSONData(m.Value);
            writer["p"] = new JSONData(p.Value);
            writer["c"] = new JSONData(c.Value);
        }

        public bool withNormal = true;

        public bool withSkill = true;

        public SecretInt f = 0;

        public SecretInt m = 0;
        
        public SecretInt p = 0;
        
        public SecretInt c = 0;

        public class SelectTargets : BuffTargeting // 优先打谁 - 已知p、c
        {
            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = true;   // 对自己有利
                isNegative = false;  // 对敌方不利
                defaultIcon = "s3";
            }

            public override string GetDescription()
            {
                // p is shown as a block type and c as a clan.
                return Localization.Format("buff_target_select", new object[]{GetBlockName((BlockType)p.Value), Pet.GetClanName(c)});
            }
        }

        public class FirstTarget : BuffTargeting // 神通吸引 - 已知first list
        {
            public List<int> first = new List<int>();

            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = false;
                isNegative = true;
                defaultIcon = "s4";
            }

            public override void WhenRenewTargets(List<int> list)
            {
                base.WhenRenewTargets(list);
                
                // Moves the listed indices to the front in first's own order. For example, list
                // [3,1,2] with first [2] becomes [2,3,1]. An index in first that is missing from
                // list is still inserted.
                list.RemoveAll((i) => { return first.Contains(i); });
                list.InsertRange(0, first);
            }

            public override void WhenRenewTargets(List<Pet> list)
            {
                base.WhenRenewTargets(list);

                List<Pet> es = new List<Pet>();
                // Matching pets are pulled out in list order, not first's order, and put back at
                // the front. For example, pets with indices [0,1,2] and first [2,0] give [0,2,1].
                // Pets not already in the list are never added.
                for (int i = 0; i < list.Count; )
                {
                    if (first.Contains(list[i].listIndex))
                    {
                        es.Add(list[i]);
                        list.RemoveAt(i);
                    }
                    else i++;
                }

                list.InsertRange(0, es);
            }

            public override string GetDescription()
            {
                return Localization.Get("buff_target_first");
            }
        }

        public class FirstPet : BuffTargeting // 神通吸引 指定宠物 - 已知target
        {
            public Pet target = null;

            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = true;   // 对自己有利
                isNegative = false;  // 对敌方不利
                defaultIcon = "s3";
            }

            public override void SomeoneDead(Pet who)
            {
                base.SomeoneDead(who);

                // The buff deactivates and ends once its target dies.
                if (who == target)
                {
                    ActiveBuff(false);
                    SetRemain(0);
                }
            }

            // 没有自定义target switch 直接用父类默认更新列表
            
            public override string GetDescription()
            {
                // With no target the description is empty.
                if (target == null)
                    return string.Empty;
                   
                return Localization.Format("buff_target_pet", target.PetData.Name);
            }
        }

        public class ForceTarget : BuffTargeting // 强制锁定 - 已知p、c
        {
            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = false;
                isNegative = true;  // 被嘲讽、针对
                defaultIcon = "s4";
            }

            public override string GetDescription()
            {
                return Localization.Format("buff_target_force", new object[] { Pet.GetRuneName(p), Pet.GetClanName(c) });
            }
        }

        public class ForceTargetBuff : BuffTargeting // 强制锁定 - 已知p、c
        {
            public override string GetDescription()
            {
                return Localization.Format("buff_target_force", new object[] { Pet.GetRuneName(p), Pet.GetClanName(c) });
            }
        }

        public class NewTargetBuff : BuffTargeting
        {
            /// <summary>
            /// p1 and p2 are only written to the serialized state in this class.
            /// </summary>
            public int p1;

            public int p2;

            public override string GetDescription()
            {
                return Localization.Format("buff_target_force", new object[] { Pet.GetRuneName(p), Pet.GetClanName(c) });
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["p1"] = new JSONData(p1);
                writer["p2"] = new JSONData(p2);
            }
        }

        public class ForcePet : BuffTargeting // 强制锁定 指定宠物 - 已知target
        {
            public Pet target = null;

            public override void Setup(CoreGameSystem core, Pet pet, bool passive)
            {
                base.Setup(core, pet, passive);
                isPositive = true;   // 对自己有利
                isNegative = false;  // 对敌方不利
                defaultIcon = "s3";
            }

            public override void SomeoneDead(Pet who)
            {
                base.SomeoneDead(who);

                // Same as FirstPet: the buff deactivates and ends once its target dies.
                if (who == target)
                {
                    ActiveBuff(false);
                    SetRemain(0);
                }
            }

            // 没有自定义target switch 直接用父类默认更新列表

            public override string GetDescription()
            {
                // With no target the description is empty.
                if(target == null)
                    return string.Empty;

                return Localization.Format("buff_target_pet", target.PetData.Name);
            }
        }
    }
}
