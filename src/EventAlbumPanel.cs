using UnityEngine;

/// <summary>
/// Full view of one event album artwork: a CG picture, or a Spine scene built from the pet's
/// skeleton bundle for that artwork (asset "Pet" + petId + "_" + cgId + ".prefab").
/// </summary>
public class EventAlbumPanel : PageControllerBase
{
    public UITexture cgTexture;
    public Transform spineRoot;

    Texture2D loadedTexture;
    GameObject spineObject;

    public override void pageSignature()
    {
        signature = PageSignature.EventAlbumPanel;
    }

    public void importData(string petId, string cgId, EventAlbumBox.AlbumItemType itemType)
    {
        Clear();
        if (itemType == EventAlbumBox.AlbumItemType.CG)
        {
            loadedTexture = AssetsManager.CreateTextureFromDocumentPath(string.Format("/pets/Pet{0}/cg/{1}", petId, cgId), TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
            cgTexture.mainTexture = loadedTexture;
            cgTexture.gameObject.SetActive(loadedTexture != null);
        }
        else if (itemType == EventAlbumBox.AlbumItemType.Spine)
        {
            cgTexture.gameObject.SetActive(false);
            // Without its bundle the scene is a blank one (missing art), as a companion's clips are.
            AssetBundle bundle = AssetsManager.LoadPetBundleWithSkeletonId(petId, "_" + cgId);
            GameObject prefab = bundle != null ? bundle.LoadAsset<GameObject>("Pet" + petId + "_" + cgId + ".prefab") : Resources.Load<GameObject>("Pet" + petId + "_" + cgId);
            if (prefab != null)
            {
                spineObject = Instantiate(prefab, spineRoot);
            }
        }
    }

    void Clear()
    {
        if (loadedTexture != null)
        {
            Destroy(loadedTexture);
            loadedTexture = null;
        }
        if (spineObject != null)
        {
            Destroy(spineObject);
            spineObject = null;
        }
    }

    void OnDestroy()
    {
        Clear();
    }
}
