using UnityEngine;

/// <summary>
/// The "level up" burst effect (prefab Prefabs/Other/LvUp): Init puts it on a target at a scale,
/// Play shows it once and it removes itself when done.
/// </summary>
public class Lvup : MonoBehaviour
{
    public float duration = 1.5f;

    public void Init(Transform target, float scale)
    {
        transform.SetParent(target, false);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one * scale;
    }

    public void Play()
    {
        gameObject.SetActive(true);
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            ps.Play();
        Destroy(gameObject, duration);
    }
}
