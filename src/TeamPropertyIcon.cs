using UnityEngine;

/// <summary>
/// One team figure with its icon: the sprite named after the property type ("TeamProperty_Speed")
/// and the value in the label.
/// </summary>
public class TeamPropertyIcon : MonoBehaviour
{
    public UISprite icon;

    public UILabel valueLabel;

    public TeamPropertyType type;

    public int value;

    public void Show(TeamPropertyType type, int value)
    {
        this.type = type;
        this.value = value;
        gameObject.SetActive(true);
        if (icon != null) icon.spriteName = "TeamProperty_" + type;
        if (valueLabel != null) valueLabel.text = value.ToString();
    }
}
