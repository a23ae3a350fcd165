using UnityEngine;

/// <summary>
/// A trail that follows the finger (or mouse) across the screen while it is pressed, in the world
/// space of the main camera; hidden (its renderers off) while nothing is pressed.
/// </summary>
public class FingerTrail : MonoBehaviour
{
    public float depth = 10f;

    void Update()
    {
        bool pressed = Input.GetMouseButton(0);
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = pressed;
        }
        Camera cam = Camera.main;
        if (pressed && cam != null)
        {
            Vector3 screen = Input.mousePosition;
            screen.z = depth;
            transform.position = cam.ScreenToWorldPoint(screen);
        }
    }
}
