/*
 * Rescales every incoming heal to CalcVU of v and u on the heal amount, truncated to int, and
 * shows the effect only when it is a glyph effect.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class BuffHealAffect : StatusLimit
{
    public SecretFloat v;
    public SecretInt u;

    public override int BeforeHeal(Pet pet, int heal)
    {
        if (isGlyphEffect)
            core.ShowPassiveEffect(pet);
        return (int)this.CalcVU(v, u, heal);
    }
}
}
