/*
 * A stored-damage shield that blocks both normal and skill hits, is sized from the pet's HP, and
 * shows its remaining points in a label under the pet. Setup sets point to CalcVU of percent
 * against floor(HP) and builds the label, and ReduceShieldStorage refreshes the label after each
 * hit. BeforeRemove deals any leftover points, split evenly, to the targets from
 * SC_FindTargets(pet, 2, 2, 0, 0, true) and then destroys the label.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff78 : BuffPositive.BuffShield.Store
    {
        public SecretFloat v = 0f;
        public SecretInt u = 1;
        private NumberLabel pointLabel;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);

            blockNormal = true;
            blockSkill = true;
            int max = Mathf.FloorToInt(pet.GetHP());
            point = Mathf.FloorToInt(CalcVU(percent, 1, max));
            core.DivineShieldExploreEffect(pet);
            ShowPointRemind();
        }

        public override void BeforeRemove()
        {
            base.BeforeRemove();

            if(point > 0)
            {
                int giveDamage = Mathf.FloorToInt(point);
                List<Pet> targets = core.SC_FindTargets(pet, 2, 2, 0, 0, true);
                if(targets != null && targets.Count > 0)
                {
                    // Integer division drops the remainder: 100 points over 3 targets deals 33 to
                    // each.
                    giveDamage /= targets.Count;
                    foreach(Pet p in targets)
                        GiveDamage(p, giveDamage);
                    core.DivineShieldExploreEffect(pet);
                }
            }

            // This expects the label that Setup built through ShowPointRemind to still exist.
            Object.DestroyImmediate(pointLabel.gameObject);
        }

        public override int ReduceShieldStorage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
        {
            int d = base.ReduceShieldStorage(attacker, victim, damage, rune, isSkill);
            ShowPointRemind();
            return d;
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_78_desc");
        }

        private void ShowPointRemind()
        {
            // The label is built once from the damage-label prefab and reused for every later
            // update.
            if(pointLabel == null)
            {
                GameObject obj = Object.Instantiate(core.prefabDamageLabel) as GameObject;
                obj.transform.parent = pet.transform;
                obj.name = "DivineShieldPoint";
                // The label is parented to the pet, so it follows the pet, and it sits 50 units
                // below the pet's origin.
                obj.transform.localPosition = new Vector3(0f, -50f, 0f);
                obj.transform.localScale = Vector3.one;
                pointLabel = obj.AddComponent<NumberLabel>();
                pointLabel.label = obj.GetComponent<UILabel>();
                pointLabel.label.fontSize = 30;
                pointLabel.label.color = new Color32(73, 169, 236, 255);
                Object.Destroy(obj.GetComponent<FlyDamage>());
            }

            pointLabel.SetNumberTo(point);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }
    }
}
