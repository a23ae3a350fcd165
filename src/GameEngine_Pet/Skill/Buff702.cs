/*
 * A positive buff that adds bonus damage once enough accepted runes have been destroyed in the
 * current move. Setup resolves the accepted block types from b, and LetsDestroyBlocks counts
 * matching blocks into destroy. WhenMoveStart zeroes that count, and BeforeAttack adds
 * floor(CalcVU(c, 2, attack)) to this pet's attacks while destroy is at least a.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff702 : StatusLimit
    {
        public SecretInt a;
        public SecretInt b;
        public SecretFloat c;

        private SecretInt destroy = 0;

        private string acceptDesc = string.Empty;
        private List<BlockType> accepts;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s1";
            // accepts is filled only here, so LetsDestroyBlocks relies on Setup having run first.
            accepts = core.SC_AcceptRunes(b, out acceptDesc);
        }

        public override void WhenMoveStart()
        {
            base.WhenMoveStart();
            destroy = 0;
        }

        public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
        {
            base.LetsDestroyBlocks(stack, combo, isTrigger);
            foreach(Block block in stack)
            {
                if(block != null)
                {
                    if(accepts.Contains((BlockType)block._type))
                        destroy++;
                }
            }
        }

        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            // The base result is discarded; only this buff's bonus is returned.
            base.BeforeAttack(attacker, hitter, damage, isSkill);
            // destroy is not reset after an attack, so every attack by this pet in the same move
            // gets the bonus.
            if(attacker == pet && destroy >= a)
                return Mathf.FloorToInt(CalcVU(c, 2, pet.GetAttack(true)));

            return 0;
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["a"] = new JSONData(a.Value);
            writer["b"] = new JSONData(b.Value);
            writer["c"] = new JSONData(c.Value.ToString("0.0##"));

            writer["destroy"] = new JSONData(destroy.Value);
        }

    }
}
