using UnityEngine;

/// <summary>
/// Base of the raid buff icons in the raid UI: icon texture and countdown label.
/// </summary>
public class RaidUIIcon : MonoBehaviour
{
    public ImageFromFile tex;
    public UILabel timer;
    public RaidUI ui;

    /// <summary>False while the icon is hidden; subclasses then skip their update.</summary>
    public virtual bool Refresh()
    {
        return gameObject.activeInHierarchy;
    }
}
