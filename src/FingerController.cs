using UnityEngine;

/// <summary>
/// The tutorial finger: points at a target widget by moving over it.
/// </summary>
public class FingerController : MonoBehaviour
{
    public Transform target;

    public void PointAt(Transform newTarget)
    {
        target = newTarget;
        gameObject.SetActive(newTarget != null);
        if (newTarget != null)
        {
            transform.position = newTarget.position;
        }
    }

    public void Hide()
    {
        target = null;
        gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
