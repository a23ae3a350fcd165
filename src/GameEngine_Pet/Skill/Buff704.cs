/*
 * A positive buff, with dontRemove set when passive, that periodically clears control debuffs
 * outside PVP. At each round end it counts the rounds since the pet entered. Every each rounds,
 * RemoveControls gathers the pets from core.GetTeam that carry a control buff, randomly keeps at
 * most howMany of them, strips their control buffs and shows a text for each buff removed.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using GameEngine_Pet;
namespace GameEngine_Pet.Skill
{
    public class Buff704 : StatusLimit
    {
        public SecretInt each = 0;
        public SecretInt howMany = 0;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            isPositive = true;
            isNegative = false;
            defaultIcon = "s3";
            showOnDetail = true;
            dontRemove = passive;
        }

        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();

            if(!core.IsPVP)
            {
                // Example: with each 3 and the pet entering at round 2, it fires at roundTotal 5,
                // 8 and 11, and r 0 never fires. each must be non-zero because it is the modulus.
                int r = core.Mode.roundTotal - pet.petEntryRound;
                if (r > 0 && r % each == 0) RemoveControls();
            }
        }

        public void RemoveControls()
        {
            List<Pet> target = new List<Pet>();
            foreach(Pet p in core.GetTeam(pet.IsPlayer, pet.IsEnemy, true))
            {
                bool has = false;
                // One control buff is enough to qualify a pet, so the scan stops at the first one
                // found.
                foreach (BuffNegative buff in p.GetAllBuffs<BuffNegative>(true, true, true))
                    if (BuffNegative.IsControlBuff(buff))
                    {
                        has = true;
                        break;
                    }

                if (has) target.Add(p);
            }

            if(target.Count > howMany)
            {
                // The shuffle draws from the RT_KEY_AFFECT random table with moveTotal, and the
                // list is then cut to howMany.
                core.ShuffleList<Pet>(target, RandomTable.RT_KEY_AFFECT, core.Mode.moveTotal);
                target.RemoveExcess(howMany);
            }

            foreach(Pet p in target)
                foreach(BuffNegative buff in p.RemoveControlBuffs())
                    core.displayBuffText(GetDisplay(buff), p, 0f);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_704_desc", each, howMany);
        }

        public string GetDisplay(BuffNegative buff)
        {
            return Localization.Get("buff_remove_control");
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);

            writer["each"] = new JSONData(each.Value);
            writer["howMany"] = new JSONData(howMany.Value);
        }

    }
}
