using System.IO;
using UnityEngine;

/// <summary>
/// Loads the downloaded assets kept under Config.PersistentAssetsDirectory. A document path such
/// as "/loading/Background.png" is relative to that folder; a path without an extension is tried
/// as .png and then .jpg. A missing file gives null (texture, bundle) or an empty string (text).
/// </summary>
public class AssetsManager
{
    static readonly string[] imageExtensions = { ".png", ".jpg" };

    /// <summary>
    /// Full file path of a document path, or of an absolute path that already exists.
    /// </summary>
    public static string DocumentPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return Config.PersistentAssetsDirectory;
        }
        if (Path.IsPathRooted(path) && File.Exists(path))
        {
            return path;
        }
        return Config.PersistentAssetsDirectory + (path.StartsWith("/") ? path : "/" + path);
    }

    static string FindImageFile(string path)
    {
        string full = DocumentPath(path);
        if (File.Exists(full))
        {
            return full;
        }
        if (!Path.HasExtension(full))
        {
            foreach (string ext in imageExtensions)
            {
                if (File.Exists(full + ext))
                {
                    return full + ext;
                }
            }
        }
        return null;
    }

    public static Texture2D CreateTextureFromDocumentPath(string path, TextureWrapMode wrap, FilterMode filter, int aniso)
    {
        string file = FindImageFile(path);
        if (file == null)
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        texture.name = Path.GetFileNameWithoutExtension(file);
        texture.LoadImage(File.ReadAllBytes(file));
        texture.wrapMode = wrap;
        texture.filterMode = filter;
        texture.anisoLevel = aniso;
        return texture;
    }

    /// <summary>
    /// The local copy is used whatever its age; cache only tells how long a fetched copy is meant
    /// to stay fresh.
    /// </summary>
    public static Texture2D CreateTextureFromDocumentPath(string path, TextureWrapMode wrap, FilterMode filter, HTTP_CACHE_CONTROL cache)
    {
        return CreateTextureFromDocumentPath(path, wrap, filter, 4);
    }

    /// <summary>
    /// The pet's full-size artwork, /pets/Pet{id}/{id}_Base_01.
    /// </summary>
    public static Texture2D CreatePetBigIconSpriteWithPetId(string petId)
    {
        return CreateTextureFromDocumentPath(string.Format("/pets/Pet{0}/{0}_Base_01", petId), TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
    }

    /// <summary>
    /// The text of a JSON file at a full path; empty when the file is missing.
    /// </summary>
    public static string LoadJson(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return string.Empty;
        }
        return File.ReadAllText(path);
    }

    /// <summary>
    /// The encrypted settings are a hidden resource: nothing is decrypted, and every file reads as
    /// a missing one (empty).
    /// </summary>
    public static string LoadEncryptedJsonFile(string path, string key, string iv)
    {
        return string.Empty;
    }

    public static AssetBundle LoadBundle(string path)
    {
        return AssetBundle.LoadFromFile(DocumentPath(path));
    }
}
