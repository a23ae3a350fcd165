/*
 * Holds a chance that is rolled through skillActive; Buff426 checks it on the hitter to block an
 * increase to the skill cooldown.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff423 : StatusLimit
{
    public SecretFloat activePercent;
    public bool skillActive()
    {
        return core._arcR.NextSuccess("Buff423", 100, activePercent);
    }

    public override string GetDescription()
    {
        return Localization.Format("buff_423_desc", activePercent);
    }
}
}
