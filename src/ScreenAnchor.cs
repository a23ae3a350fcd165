using UnityEngine;

/// <summary>
/// Points at the corners and edge centres of the UI root's visible area, which the nav bars slide
/// from. Refresh places them for the root's current size.
/// </summary>
public class ScreenAnchor : MonoBehaviour
{
    public GameObject TopLeft;
    public GameObject TopCenter;
    public GameObject TopRight;
    public GameObject BottomLeft;
    public GameObject BottomCenter;
    public GameObject BottomRight;

    /// <summary>
    /// For a root of width w and height h, centred on this object: TopLeft (-w/2, h/2),
    /// BottomRight (w/2, -h/2) and so on.
    /// </summary>
    public void Refresh(float width, float height)
    {
        float x = width / 2f;
        float y = height / 2f;
        Place(ref TopLeft, "TopLeft", -x, y);
        Place(ref TopCenter, "TopCenter", 0f, y);
        Place(ref TopRight, "TopRight", x, y);
        Place(ref BottomLeft, "BottomLeft", -x, -y);
        Place(ref BottomCenter, "BottomCenter", 0f, -y);
        Place(ref BottomRight, "BottomRight", x, -y);
    }

    void Place(ref GameObject anchor, string anchorName, float x, float y)
    {
        if (anchor == null)
        {
            anchor = new GameObject(anchorName);
            anchor.transform.SetParent(transform, false);
        }
        anchor.transform.localPosition = new Vector3(x, y, 0f);
    }
}
