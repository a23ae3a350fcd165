using UnityEngine;

/// <summary>
/// On the battle's damage-number label (CoreGameSystem.prefabDamageLabel): the number rises by
/// riseDistance over duration seconds, fades out in the second half, and is then destroyed. A
/// label that must stay (Buff78's shield counter) removes this component.
/// </summary>
public class FlyDamage : MonoBehaviour
{
    public float duration = 1f;
    public float riseDistance = 60f;

    private float elapsed;
    private Vector3 startPosition;
    private UIWidget widget;

    void Start()
    {
        startPosition = transform.localPosition;
        widget = GetComponent<UIWidget>();
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        transform.localPosition = startPosition + new Vector3(0f, riseDistance * t, 0f);
        if (widget != null)
            widget.alpha = t < 0.5f ? 1f : 1f - (t - 0.5f) * 2f;
        if (t >= 1f)
            Destroy(gameObject);
    }
}
