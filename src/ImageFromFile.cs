using UnityEngine;

/// <summary>
/// Shows a downloaded image file (a document path such as "/pets/Pet1028/1028_Icon.png") in the
/// UITexture on its object. A missing file leaves the texture empty and HasImage false.
/// </summary>
public class ImageFromFile : MonoBehaviour
{
    public string filePath;
    public TextureWrapMode wrapMode = TextureWrapMode.Clamp;
    public FilterMode filterMode = FilterMode.Bilinear;

    private Texture2D loaded;

    /// <summary>The image loaded from filePath; null when none is (yet) loaded or the file is missing.</summary>
    public Texture2D tex
    {
        get { return loaded; }
    }

    public bool HasImage
    {
        get { return loaded != null; }
    }

    /// <summary>The UITexture that shows the image: the one on this object unless set.</summary>
    public UITexture ui1;

    UITexture Target
    {
        get
        {
            if (ui1 == null)
            {
                ui1 = NGUITools.AddMissingComponent<UITexture>(gameObject);
            }
            return ui1;
        }
    }

    public void LoadTex(string path)
    {
        filePath = path;
        LoadTex();
    }

    /// <summary>Loads filePath, replacing (and freeing) the image shown before.</summary>
    public void LoadTex()
    {
        Texture2D texture = AssetsManager.CreateTextureFromDocumentPath(filePath, wrapMode, filterMode, 4);
        Unload();
        loaded = texture;
        Target.mainTexture = texture;
    }

    /// <summary>Width over height of the loaded image; the UITexture's own ratio while none is loaded.</summary>
    public float GetAspectRatio()
    {
        if (loaded == null || loaded.height <= 0)
        {
            return Target.aspectRatio;
        }
        return (float)loaded.width / loaded.height;
    }

    public void Unload()
    {
        if (loaded != null)
        {
            if (Target.mainTexture == loaded)
            {
                Target.mainTexture = null;
            }
            Destroy(loaded);
            loaded = null;
        }
    }

    void OnDestroy()
    {
        if (loaded != null)
        {
            Destroy(loaded);
        }
    }
}
