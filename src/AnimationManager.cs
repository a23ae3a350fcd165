using System.Collections;
using UnityEngine;

/// <summary>
/// Shared one-shot effects started from coroutines.
/// </summary>
public static class AnimationManager
{
    /// <summary>
    /// After delay seconds, plays the level-up effect on target at offset; renderOrder, when given,
    /// is the sorting order it draws at.
    /// </summary>
    public static IEnumerator PlayLevelUpAnimation(Transform target, float delay, Vector3 offset, int renderOrder = 0)
    {
        if (delay > 0f) yield return new WaitForSeconds(delay);
        if (target == null) yield break;
        Lvup lvup = Object.Instantiate(Resources.Load<Lvup>("Prefabs/Other/LvUp"));
        if (renderOrder != 0) Utility.ResetRenderOrder(lvup.gameObject, renderOrder, true);
        lvup.Init(target, 1f);
        lvup.transform.localPosition = offset;
        lvup.Play();
    }
}
