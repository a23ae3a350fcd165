/*
 * Two SAC11 overloads read the first entries of an effect's lists. One finds targets, and the
 * other builds a status for one target.
 */
using System.Collections.Generic;
using GameEngine_Pet.Skill;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    protected List<Pet> SAC11(Pet pet, EffectProperty_v2 pp)
    {
        var f = pp.AffectFactions[0].ID;
        var c = pp.AffectCharacteristics[0].ID;
        var p = pp.AffectPropertys[0].ID;
        return SC_FindTargets(pet, f, c, p);
    }
    
    protected Status_Buff SAC11(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        // The duration comes from index 1 and is floored. An immune target or an unknown id gives
        // null.
        var buffValue = Mathf.FloorToInt((float) pp.AffectValues[1].Value);
        var buffUnit = pp.AffectUnits[1].ID;
        var num = pp.AffectBuffs[0].ID;
        var statusLimit = BuffFromID(pet, target, num);
        if (statusLimit != null)
        {
            statusLimit.SetTiming(buffValue, buffUnit);
            statusLimit.affectId = num;
            statusLimit.isEffect = true;
        }

        return statusLimit;
    }
}
