/*
 * SAC12 and SAC13 build the same forced-targeting status from an effect. The duration comes from
 * the first value and unit. They differ only in withSkill, which is false for SAC12 and true for
 * SAC13.
 */
using GameEngine_Pet.Skill;
using UnityEngine;

public partial class CoreGameSystem : MonoBehaviour
{
    protected BuffTargeting SAC12(Pet pet, EffectProperty_v2 pp)
    {
        // Floored, so a value of 2.9 gives a duration of 2.
        var v = Mathf.FloorToInt((float) pp.AffectValues[0].Value);
        var u = pp.AffectUnits[0].ID;
        StatusLimit buff = new BuffTargeting.ForceTargetBuff();
        buff.SetTiming(v, u);

        var a = ((BuffTargeting.ForceTargetBuff) buff);
        // Each filter takes the first entry's ID, or 0 when that list is empty. The value and unit
        // lists have no such check and must not be empty.
        a.f = pp.AffectFactions.Count > 0 ? pp.AffectFactions[0].ID : 0;
        a.m = pp.AffectCharacteristics.Count > 0 ? pp.AffectCharacteristics[0].ID : 0;
        a.p = pp.AffectPropertys.Count > 0 ? pp.AffectPropertys[0].ID : 0;
        a.c = pp.AffectClans.Count > 0 ? pp.AffectClans[0].ID : 0;
        a.isEffect = true;
        a.withNormal = true;
        a.withSkill = false;
        return a;
    }
    
    protected BuffTargeting SAC13(Pet pet, EffectProperty_v2 pp)
    {
        var v = Mathf.FloorToInt((float) pp.AffectValues[0].Value);
        var u = pp.AffectUnits[0].ID;
        var buff = new BuffTargeting.ForceTargetBuff();
        buff.SetTiming(v, u);
        var a = buff;
        a.f = pp.AffectFactions.Count > 0 ? pp.AffectFactions[0].ID : 0;
        a.m = pp.AffectCharacteristics.Count > 0 ? pp.AffectCharacteristics[0].ID : 0;
        a.p = pp.AffectPropertys.Count > 0 ? pp.AffectPropertys[0].ID : 0;
        a.c = pp.AffectClans.Count > 0 ? pp.AffectClans[0].ID : 0;
        a.isEffect = true;
        a.withNormal = true;
        a.withSkill = true;
        return a;
    }
}
