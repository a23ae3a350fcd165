// Stand-in for the "Thunder and Lightning" asset's bolt script: keeps the bolts asked for; draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltParameters
    {
        public Vector3 Start, End;
        public int Generations;
        public float LifeTime, Delay, ChaosFactor, TrunkWidth, GlowIntensity, GlowWidthMultiplier, Forkedness, FadePercent, GrowthMultiplier;
    }

    public class LightningBoltScript : MonoBehaviour
    {
        public readonly List<LightningBoltParameters> Bolts = new List<LightningBoltParameters>();

        public void CreateLightningBolts(ICollection<LightningBoltParameters> parameters)
        {
            Bolts.AddRange(parameters);
        }
    }
}
