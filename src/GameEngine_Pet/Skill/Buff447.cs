/*
 * Holds an immunity chance for buff immuneBuffId that callers roll through skillActive; the
 * description removes every "0" character from immuneBuffName.
 */
using System;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
[Serializable]
public class Buff447 : StatusLimit
{
    public int immuneBuffId;
    public string immuneBuffName;
    public SecretFloat activePercent;
    public bool skillActive()
    {
        return core._arcR.NextSuccess("Buff447", 100, activePercent);
    }
    public override string GetDescription()
    {
        return Localization.Format("buff_447_desc", activePercent, immuneBuffName.Replace("0",""));
    }
}
}
