using System;
using UnityEngine;

/// <summary>
/// Makes a battle pet icon hop once: up and back down; a skill-ready hop goes higher. whenGround
/// runs when it lands, then the component removes itself.
/// </summary>
public class PetIconBounce : MonoBehaviour
{
    public bool hasSkill;
    public Action whenGround;
    public float duration = 0.3f;

    private Vector3 _origin;
    private float _elapsed;

    private void Start()
    {
        _origin = transform.localPosition;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(_elapsed / duration);
        float height = hasSkill ? 30f : 15f;
        transform.localPosition = _origin + new Vector3(0f, Mathf.Sin(t * Mathf.PI) * height, 0f);
        if (t >= 1f)
        {
            transform.localPosition = _origin;
            if (whenGround != null)
                whenGround();
            Destroy(this);
        }
    }

    /// <summary>Starts the hop again from the ground (a hop already under way restarts).</summary>
    public void Bounce()
    {
        if (_elapsed > 0f)
        {
            transform.localPosition = _origin;
        }
        _elapsed = 0f;
        enabled = true;
    }
}
