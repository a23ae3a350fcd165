/*
 * Shows one asset by type and id through one of two children: a currency type maps to an atlas
 * sprite on sprite, and any other type loads a picture into sprite2D. Every change made through
 * AssetType, AssetID or SetAsset calls Refresh at once, and only one of the two children stays
 * active.
 */
using UnityEngine;

/// <summary>
/// Small icon of one asset (a currency, an item, a ticket): shows the atlas sprite of a currency,
/// or the picture of an item / game currency loaded from the downloaded files.
/// </summary>
public class AssetIconModule : MonoBehaviour
{
    public UISprite sprite;
    public UI2DSprite sprite2D;

    [SerializeField]
    private RewardType m_AssetType = RewardType.NONE;
    [SerializeField]
    private string m_AssetID = "";

    public RewardType AssetType
    {
        get { return m_AssetType; }
        set { m_AssetType = value; Refresh(); }
    }

    public string AssetID
    {
        get { return m_AssetID; }
        // Null becomes "", so Refresh always has an id string to look up.
        set { m_AssetID = value ?? ""; Refresh(); }
    }

    public void SetAsset(RewardType type, string assetId)
    {
        // Both values are set before the single Refresh, so no lookup runs with a half-updated
        // pair.
        m_AssetType = type;
        m_AssetID = assetId ?? "";
        Refresh();
    }

    /// <summary>Atlas sprite of a currency, or null when the asset has a picture of its own.</summary>
    public static string CurrencySpriteName(RewardType type)
    {
        // Only these ten types map to atlas sprites; every other type, items included, returns
        // null.
        switch (type)
        {
            case RewardType.Gem: return "UI_Diamond";
            case RewardType.Gold: return "UI_Money";
            case RewardType.Coin: return "UI_EXP";
            case RewardType.AP: return "UI_Icon_AP";
            case RewardType.AccExp: return "UI_PlayerEXP";
            case RewardType.SuccinctStone: return "Icon_WakeStone";
            case RewardType.Honor: return "UI_ArenaCoin";
            case RewardType.GuildCoin: return "Icon_Guild_coin";
            case RewardType.SpiritPoint: return "UI_Fragment";
            case RewardType.GodSpiritPoint: return "UI_SHOP_celestials";
        }
        return null;
    }

    private void Refresh()
    {
        string spriteName = CurrencySpriteName(m_AssetType);
        Sprite picture = null;
        // Only a non-currency asset looks for a picture: an item by its icon path in the item
        // table, otherwise an event currency through Converter.
        if (spriteName == null)
        {
            string path = null;
            if (m_AssetType == RewardType.Item)
            {
                ItemData item;
                if (ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(m_AssetID, out item))
                    path = item.ItemIconPath;
            }
            // An item that is unknown or has no icon path, or any other type, leaves picture null,
            // so sprite2D shows empty.
            if (!string.IsNullOrEmpty(path))
                picture = AssetsManager.CreateSpriteFromDocumentPath(path, true);
            else if (m_AssetType == RewardType.EventCurrecny)
                picture = Converter.GetEventPointIcon(m_AssetID);
        }
        // A currency shows the atlas sprite; otherwise that child is hidden and sprite2D takes
        // over.
        if (sprite != null)
        {
            sprite.gameObject.SetActive(spriteName != null);
            if (spriteName != null) sprite.spriteName = spriteName;
        }
        if (sprite2D != null)
        {
            sprite2D.gameObject.SetActive(spriteName == null);
            sprite2D.sprite2D = picture;
        }
    }
}
