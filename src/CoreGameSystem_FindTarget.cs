using System.Collections.Generic;
using GameEngine_Pet.Skill;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>
    /// Each of the three lists must hold at least one entry; there is no count check here as there
    /// is in SAC12 and SAC13.
    /// </summary>
    protected List<Pet> SAC11(Pet pet, EffectProperty_v2 pp)
    {
        var f = pp.AffectFactions[0].ID;
        var c = pp.AffectCharacteristics[0].ID;
        var p = pp.AffectPropertys[0].ID;
        return SC_FindTargets(pet, f, c, p);
    }
    
    /// <summary>
    /// Uses the overload without value and unit, so ids that only the value-taking switch handles
    /// give null here. Duration comes from slot 1, floored: 2.9 gives 2.
    /// </summary>
    protected Status_Buff SAC11(Pet pet, EffectProperty_v2 pp, Pet target)
    {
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

    /// <summary>
    /// Runs two target queries, one from index 0 and one from index 1 of the faction,
    /// characteristic, property and clan collections, and adds both results to one list through
    /// AddUnqiue. Each of those four collections needs at least two entries.
    /// </summary>
    protected List<Pet> SAC14(Pet pet, EffectProperty_v2 pp)
    {
        List<Pet> list = new List<Pet>();
        int factionesId = pp.AffectFactions[0].ID;
        int characteristicesId = pp.AffectCharacteristics[0].ID;
        int propertyId = pp.AffectPropertys[0].ID;
        int clanId = pp.AffectClans[0].ID;
        list.AddUnqiue(SC_FindTargets(pet, factionesId, characteristicesId, propertyId, clanId,
                true, false, false, false, null));
        int factionesId2 = pp.AffectFactions[1].ID;
        int characteristicesId2 = pp.AffectCharacteristics[1].ID;
        int propertyId2 = pp.AffectPropertys[1].ID;
        int clanId2 = pp.AffectClans[1].ID;
        list.AddUnqiue(SC_FindTargets(pet, factionesId2, characteristicesId2, propertyId2, clanId2,
                true, false, false, false, null));
        return list;
    }

    /// <summary>
    /// Builds the buff for one target through the five-argument overload, so every ID in both
    /// switches can produce an object. Index 0 holds the buff's value and value unit, and index 1
    /// holds its duration. For example, AffectValues = [15, 3.0] gives v = 15 and 3 turns.
    /// </summary>
    protected StatusLimit SAC14(Pet pet, EffectProperty_v2 pp, Pet target)
    {
        int turns = Mathf.FloorToInt((float)pp.AffectValues[1].Value);
        int unit = pp.AffectUnits[1].ID;
        int buffId = pp.AffectBuffs[0].ID;
        float v = (float)pp.AffectValues[0].Value;
        int valueUnit = pp.AffectUnits[0].ID;
        // The result already carries buffCaster and affectId from that overload. The block below
        // re-sets affectId and applies timing after the defaults set inside BuffFromID, such as
        // the DOTs' SetTiming(1, 11).
        StatusLimit statusLimit = CoreGameSystem.BuffFromID(pet, target, buffId, v, valueUnit);
        if (statusLimit != null)
        {
            statusLimit.SetTiming(turns, unit);
            statusLimit.affectId = buffId;
            statusLimit.isEffect = true;
        }
        return statusLimit;
    }
}
