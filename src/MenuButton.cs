using UnityEngine;

/// <summary>
/// A menu button that leads to a page or popup (connectPagePrefab, which the menu opens). A tap
/// tells the menu above it: btn_clicked(button).
/// </summary>
public class MenuButton : MonoBehaviour
{
    public GameObject connectPagePrefab;

    protected virtual void OnClick()
    {
        SendMessageUpwards("btn_clicked", this, SendMessageOptions.DontRequireReceiver);
    }
}
