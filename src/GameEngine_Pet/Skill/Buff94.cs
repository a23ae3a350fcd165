using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 강제로 힐
    /// </summary>
    public class Buff94 : BuffDropHeal.Force
    {

    }
}
