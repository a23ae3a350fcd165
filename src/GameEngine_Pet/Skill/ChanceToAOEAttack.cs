/*
 * Exposes two helpers for other code: RetriveTarget passes targetF and targetM to
 * core.SC_FindTargets for this pet, and Active rolls activePercent under the "ChanceToAOE" key.
 */
using System;
using System.Collections.Generic;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class ChanceToAOEAttack : StatusLimit
{

    public SecretFloat activePercent;
    public SecretFloat v;
    public SecretInt u;
    public SecretInt targetCount;
    public int targetF;
    public int targetM;

    public List<Pet> RetriveTarget()
    {
        return core.SC_FindTargets(pet, targetF, targetM, 0, 0, true, false, false, false);
    }

    public bool Active()
    {
        return core._arcR.NextSuccess("ChanceToAOE", 100, activePercent);
    }


}
}
