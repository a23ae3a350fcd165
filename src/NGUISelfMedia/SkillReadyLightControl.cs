using System.Collections.Generic;
using UnityEngine;

namespace NGUISelfMedia
{
    /// <summary>
    /// On the battle's pet-icon grid: the skill-ready masks added here glow in step, their alpha
    /// pulsing between minAlpha and 1 once every period seconds while they are shown.
    /// </summary>
    public class SkillReadyLightControl : MonoBehaviour
    {
        public float period = 1.2f;
        public float minAlpha = 0.35f;

        private readonly List<UITexture> masks = new List<UITexture>();

        public void Add(UITexture mask)
        {
            if (mask != null && !masks.Contains(mask))
                masks.Add(mask);
        }

        void Update()
        {
            masks.RemoveAll(m => m == null);
            float phase = (Mathf.Sin(Time.time * 2f * Mathf.PI / period) + 1f) * 0.5f;
            float alpha = Mathf.Lerp(minAlpha, 1f, phase);
            foreach (UITexture mask in masks)
            {
                if (mask.gameObject.activeInHierarchy)
                    mask.alpha = alpha;
            }
        }
    }
}
