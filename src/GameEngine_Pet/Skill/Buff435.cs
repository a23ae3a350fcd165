/*
 * Shield buff that blocks normal and skill damage and stores points computed from the holder's
 * current HP through v and u. A HolyShield prefab, made a child of the pet, shows the remaining
 * points as a fraction of the starting amount. The bar is refreshed on setup and after each
 * storage reduction. On removal, leftover points are dealt out: in PVP straight to the enemy team
 * with a floating number, otherwise split among targets from SC_FindTargets.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 신성한 보호막
    /// </summary>
    public class Buff435 : BuffPositive.BuffShield.Store
    {
        private HolyShield shieldBar;
        /// <summary>
        /// Starting point total, used as the denominator for the shield bar fill.
        /// </summary>
        private int pointMax;

        public SecretFloat v = 0.0f;
        public SecretInt u = 1;
        public SecretFloat v2 = 0.0f;
        public SecretInt u2 = 1;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            blockNormal = true;
            blockSkill = true;
            var curHp = Mathf.FloorToInt(pet.GetHP());
            point = Mathf.FloorToInt(CalcVU(v, u, curHp));
            // pointMax has to be assigned before ShowPointRemind, which divides by it.
            pointMax = point;
            core.DivineShieldExploreEffect(pet);
            ShowPointRemind();
        }

        public override void BeforeRemove()
        {
            base.BeforeRemove();
            if (point > 0)
            {
                var areaDamage = Mathf.FloorToInt(point);
                if (core.IsPVP)
                {
                    core.damageOnEnemyTeam(areaDamage);

                    if (core.ui != null)
                    {
                        var myHpBar = core.ui.enemyHpBar;

                        var trans = myHpBar.healPos;
                        if (trans != null)
                            core.displayDamagePoints(areaDamage, trans.position, new Vector3(0, 30, 0), Vector3.one, trans.gameObject);
                    }
                }
                else
                {
                    var targets = core.SC_FindTargets(pet, 2, 2, AttackAreaTiming.ATTACK);
                    if (targets != null && targets.Count > 0)
                    {
                        // Integer division splits the points evenly and drops the remainder, so
                        // 100 points over 3 targets deal 33 each.
                        areaDamage /= targets.Count;
                        foreach (var t in targets)
                        {
                            GiveDamage(t, areaDamage);
                        }
                    }
                }
                core.DivineShieldExploreEffect(pet);
            }
            // The bar object is destroyed whether or not any points remained.
            Object.Destroy(shieldBar.gameObject);
        }

        public override int ReduceShieldStorage(Pet attacker, Pet victim, int damage, int rune, bool isSkill)
        {
            var r = base.ReduceShieldStorage(attacker, victim, damage, rune, isSkill);
            // Refreshes the bar after the base class has lowered the stored points.
            ShowPointRemind();
            return r;
        }

        public int AddDotDamage(int damage)
        {
            return Mathf.FloorToInt(CalcVU(v2, u2, damage));
        }

        public override string GetDescription()
        {
            return Localization.Get("buff_435_desc");
        }

        private void ShowPointRemind()
        {
            if (shieldBar == null)
            {
                // The prefab is loaded and instantiated only on the first call, and later calls
                // just update that bar.
                var testShield = Resources.Load("Prefabs/Buff/HolyShield") as GameObject;

                var obj = Object.Instantiate(testShield);
                obj.transform.parent = pet.transform;
                obj.transform.localPosition = new Vector3(0, 0, 0);
                obj.transform.localScale = Vector3.one;

                shieldBar = obj.GetComponent<HolyShield>();
            }

            // The float cast avoids integer division, so 40 of 100 points gives a 0.4 fill.
            shieldBar.SetAmount((float)point / pointMax);
        }


    }
}
