using UnityEngine;

/// <summary>The link line drawn from the board cell (x, y) toward the next linked cell.</summary>
public class ConnectLines : MonoBehaviour
{
    public int x;
    public int y;
    public UIWidget line;

    /// <summary>Points the line at the cell at localTarget (in the same parent) and shows it.</summary>
    public void Show(Vector3 localTarget)
    {
        Vector3 d = localTarget - transform.localPosition;
        float angle = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        if (line != null)
            line.width = Mathf.RoundToInt(d.magnitude);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
