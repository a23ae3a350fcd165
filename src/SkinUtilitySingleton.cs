using UnityEngine;

/// <summary>
/// Opens the skin system's pages: the skin album, a skin's detail popup and the album's bonus-tier
/// popup. One shared instance, created on first use.
/// </summary>
public class SkinUtilitySingleton
{
    private const string PREFAB_DIR = "Prefabs/Pages UI/Skin/";

    private static SkinUtilitySingleton instance;

    public static SkinUtilitySingleton Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SkinUtilitySingleton();
            }
            return instance;
        }
    }

    /// <summary>Pushes the album of all skins as a new page over the page under parent.</summary>
    public SkinAlbumPage PushSkinAlbumPage(Transform parent)
    {
        GameObject prefab = Resources.Load(PREFAB_DIR + "SkinAlbumPage") as GameObject;
        if (prefab == null)
        {
            return null;
        }
        SkinAlbumPage page = Object.Instantiate(prefab).GetComponent<SkinAlbumPage>();
        MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page, parent, true);
        return page;
    }

    /// <summary>Shows one skin of one pet: picture, level, stat gains, equip and level-up.</summary>
    public SkinDetailPage PushSkinDetailPage(Transform parent, string skinId, string petId)
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.popup_show_normal);
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load(PREFAB_DIR + "SkinDetailPage") as GameObject, false);
        if (go == null)
        {
            return null;
        }
        SkinDetailPage page = go.GetComponent<SkinDetailPage>();
        page.Setup(skinId, petId);
        return page;
    }

    public SkinAlbumBonusInfoPopup PushSkinAlbumBonusInfoPopup()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
        GameObject go = CommonMethod.ShowPopUpPage(Resources.Load(PREFAB_DIR + "SkinAlbumBonusInfoPopup") as GameObject, false);
        return go != null ? go.GetComponent<SkinAlbumBonusInfoPopup>() : null;
    }
}
