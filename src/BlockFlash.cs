/*
 * After each Flash call, fades a highlight widget from full alpha to zero over duration seconds,
 * then deactivates the widget's object.
 */
using UnityEngine;

/// <summary>Flashes a block's highlight texture once (fade out), then hides it.</summary>
public class BlockFlash : MonoBehaviour
{
    public UIWidget widget;
    public float duration = 0.3f;

    /// <summary>
    /// A negative value means idle. Flash sets it to 0 to start the fade.
    /// </summary>
    private float _elapsed = -1f;

    public void Flash()
    {
        if (widget == null)
            widget = GetComponent<UIWidget>();
        _elapsed = 0f;
        if (widget != null)
            widget.alpha = 1f;
    }

    private void Update()
    {
        if (_elapsed < 0f)
            return;
        _elapsed += Time.deltaTime;
        // For example, with duration 0.3, alpha is 0.5 at 0.15 s.
        float t = Mathf.Clamp01(_elapsed / duration);
        if (widget != null)
            widget.alpha = 1f - t;
        if (t >= 1f)
        {
            _elapsed = -1f;
            if (widget != null)
                widget.gameObject.SetActive(false);
        }
    }
}
