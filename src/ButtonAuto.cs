using UnityEngine;

/// <summary>
/// A battle play-mode button (auto, semi-auto, pass). It lights up while the core's play mode is
/// its own mode and can be greyed out while input is blocked.
/// </summary>
public class ButtonAuto : MonoBehaviour
{
    public GameSystem_LinkMatch.PlayMode mode = GameSystem_LinkMatch.PlayMode.autoMode;
    public UISprite icon;
    public GameObject on;

    public void Set(GameSystem_LinkMatch.PlayMode current)
    {
        if (on != null)
            on.SetActive(current == mode);
    }

    public void Disable(bool disable)
    {
        UIButton button = GetComponent<UIButton>();
        if (button != null)
            button.isEnabled = !disable;
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
            box.enabled = !disable;
        if (icon != null)
            icon.color = disable ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
    }
}
