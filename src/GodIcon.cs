using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// A god pet's icon: its picture, level and star row. A tap opens nothing unless the icon was set
/// clickable (its collider then stays on for the owner's handlers).
/// </summary>
public class GodIcon : MonoBehaviour
{
    public UI2DSprite icon;

    public UILabel levelLabel;

    /// <summary>One sprite per star, left to right.</summary>
    public UISprite[] stars;

    public GodBaseInfo godData;

    public void SetGodIcon(GodBaseInfo god, bool showLevel = true, float scale = 1f, bool clickable = true)
    {
        godData = god;
        if (icon != null) icon.sprite2D = god != null ? AssetsManager.CreateGodIconSpriteWithPetId(god.pet_id) : null;
        GodSerializedData serial = god != null ? god.SerialGodData : null;
        if (levelLabel != null)
        {
            levelLabel.gameObject.SetActive(showLevel && serial != null);
            if (serial != null) levelLabel.text = "Lv." + (int)serial.currentLv;
        }
        SetStar(serial != null ? serial.starData.Id + 1 : 0);
        transform.localScale = new Vector3(scale, scale, 1f);
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null) box.enabled = clickable;
    }

    public void SetStar(int star)
    {
        if (stars == null) return;
        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i] != null) stars[i].gameObject.SetActive(i < star);
        }
    }

    /// <summary>Moves every widget of the icon so the lowest one sits at depth, keeping their order.</summary>
    public void SetDepth(int depth)
    {
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
        int min = int.MaxValue;
        foreach (UIWidget w in widgets) min = Mathf.Min(min, w.depth);
        foreach (UIWidget w in widgets) w.depth = depth + (w.depth - min);
    }
}
