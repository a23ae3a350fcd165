using System;
using System.Collections.Generic;
using System.IO;
using GameEngine_Pet;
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

    /// <summary>
    /// The image at a document path; missing art is a blank texture of that name.
    /// </summary>
    public static Texture2D CreateTextureFromDocumentPath(string path, TextureWrapMode wrap, FilterMode filter, int aniso)
    {
        string file = FindImageFile(path);
        if (file == null)
        {
            return new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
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
    public static Texture2D CreatePetBigIconSpriteWithPetId(string petId, int star = -1, bool slient = false)
    {
        return Cached(bigIcons, string.Format("/pets/Pet{0}/{0}_Base_01", petId), slient);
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

    // Loaded textures and bundles by kind, so that a page can release what it made (Unload*).
    static readonly Dictionary<string, Texture2D> smallIcons = new Dictionary<string, Texture2D>();
    static readonly Dictionary<string, Texture2D> bigIcons = new Dictionary<string, Texture2D>();
    static readonly Dictionary<string, Texture2D> teamIcons = new Dictionary<string, Texture2D>();
    static readonly Dictionary<string, AssetBundle> petBundles = new Dictionary<string, AssetBundle>();
    static readonly Dictionary<string, AssetBundle> godBundles = new Dictionary<string, AssetBundle>();
    static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

    static Texture2D Cached(Dictionary<string, Texture2D> cache, string path, bool slient, bool blank = true)
    {
        Texture2D texture;
        if (cache.TryGetValue(path, out texture) && texture != null)
        {
            return texture;
        }
        if (FindImageFile(path) == null)
        {
            if (!slient)
            {
                Debug.LogWarning("[AssetsManager] missing " + path);
            }
            if (!blank)
            {
                return null;
            }
        }
        texture = CreateTextureFromDocumentPath(path, TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
        cache[path] = texture;
        return texture;
    }

    static Sprite ToSprite(Texture2D texture)
    {
        if (texture == null)
        {
            return null;
        }
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = texture.name;
        return sprite;
    }

    /// <summary>
    /// A sprite of a whole image file; blank when the file is missing. The image is never decoded,
    /// so isColored (grey or coloured drawing) changes nothing kept here.
    /// </summary>
    public static Sprite CreateSpriteFromDocumentPath(string path, bool isColored = false)
    {
        return ToSprite(CreateTextureFromDocumentPath(path, TextureWrapMode.Clamp, FilterMode.Bilinear, 4));
    }

    /// <summary>
    /// The pet's small icon; a star above 1 picks that star's icon when it exists.
    /// </summary>
    public static Texture2D CreatePetIconSpriteWithPetId(string petId, int star = -1, bool slient = false)
    {
        if (star > 1)
        {
            Texture2D starIcon = Cached(smallIcons, string.Format("/pets/Pet{0}/{0}_Icon_0{1}.png", petId, star), true, false);
            if (starIcon != null)
            {
                return starIcon;
            }
        }
        return Cached(smallIcons, string.Format("/pets/Pet{0}/{0}_Icon.png", petId), slient);
    }

    public static Texture2D CreatePetIconWithSkinId(string skinId, bool slient = false)
    {
        return Cached(smallIcons, string.Format("/skins/{0}/{0}_Icon.png", skinId), slient);
    }

    public static Texture2D CreatePetTeamTextureWithPetId(string petId, int star, bool slient = false)
    {
        if (star > 1)
        {
            Texture2D starTexture = Cached(teamIcons, string.Format("/pets/Pet{0}/{0}_Team_0{1}.png", petId, star), true, false);
            if (starTexture != null)
            {
                return starTexture;
            }
        }
        return Cached(teamIcons, string.Format("/pets/Pet{0}/{0}_Team.png", petId), slient);
    }

    public static Texture2D CreateSkinPetTeamTexureWithPetId(string skinId, bool slient = false)
    {
        return Cached(teamIcons, string.Format("/skins/{0}/{0}_Team.png", skinId), slient);
    }

    public static Sprite CreateGodIconSpriteWithPetId(string godId)
    {
        return ToSprite(Cached(smallIcons, string.Format("/pet_gods/PetGod{0}/{0}_Icon.png", godId), false));
    }

    /// <summary>
    /// A companion's H-scene picture, or its face layer.
    /// </summary>
    public static Texture2D CreateHCGWithPetId(string petId, bool face, bool slient = false)
    {
        return Cached(bigIcons, string.Format(face ? "/companion/C{0}/{0}_Hcg_Face.png" : "/companion/C{0}/{0}_Hcg.png", petId), slient);
    }

    /// <summary>
    /// The album icon of one CG of an event pet.
    /// </summary>
    public static Texture2D CreatePetCgIconSprite(string petId, string cgId)
    {
        return Cached(smallIcons, string.Format("/pets/Pet{0}/cg/{1}_Icon.png", petId, cgId), true);
    }

    public static Texture2D CreateSkillIconTextureWithIconId(string iconId)
    {
        return Cached(smallIcons, string.Format("/skills/{0}.png", iconId), true);
    }

    public static Sprite CreateSkillIconSpriteWithIconId(string iconId)
    {
        return ToSprite(CreateSkillIconTextureWithIconId(iconId));
    }

    /// <summary>
    /// A font of the downloaded fonts (/fonts/NAME.ttf); without that file, the font by name.
    /// </summary>
    public static Font GetFontFromCache(string fontName)
    {
        Font font;
        if (!fonts.TryGetValue(fontName, out font) || font == null)
        {
            font = Resources.Load<Font>("Fonts/" + fontName) ?? new Font(fontName);
            fonts[fontName] = font;
        }
        return font;
    }

    static AssetBundle CachedBundle(Dictionary<string, AssetBundle> cache, string path)
    {
        AssetBundle bundle;
        if (cache.TryGetValue(path, out bundle) && bundle != null)
        {
            return bundle;
        }
        bundle = LoadBundle(path);
        if (bundle != null)
        {
            cache[path] = bundle;
        }
        return bundle;
    }

    /// <summary>
    /// The bundle of a pet's figure (asset "pet" + lower-cased id + ".prefab"); null when not downloaded.
    /// </summary>
    public static AssetBundle LoadPet(string petId)
    {
        return CachedBundle(petBundles, "/bundles/pet" + petId.ToLower());
    }

    /// <summary>
    /// The bundle of one skeleton of a pet (asset "Pet" + id + suffix + ".prefab"), e.g. suffix "_Hcg".
    /// </summary>
    public static AssetBundle LoadPetBundleWithSkeletonId(string petId, string suffix)
    {
        return CachedBundle(petBundles, "/bundles/pet" + (petId + suffix).ToLower());
    }

    /// <summary>
    /// The Spine clips of a companion (boss) figure, one prefab each; without its bundle, one blank
    /// clip (missing art).
    /// </summary>
    public static GameObject[] LoadCompanionSpineEx(string petId)
    {
        AssetBundle bundle = CachedBundle(godBundles, "/bundles/companion" + petId.ToLower());
        if (bundle == null)
        {
            return new GameObject[] { Resources.Load<GameObject>("companion" + petId.ToLower()) };
        }
        return bundle.LoadAllAssets<GameObject>();
    }

    /// <summary>
    /// Builds a panel holding the pet's figure as a child of parent and hands it over. The figure
    /// comes from the pet's bundle; without one it is a bare object. Its Pet carries petData.
    /// </summary>
    public static void CreatePetPanelObject(PetSerializedData_v2 petData, GameObject parent, Action<PetPanel> onCreated)
    {
        GameObject panelObject = new GameObject("PetPanel_" + petData.pet_id);
        if (parent != null)
        {
            panelObject.transform.SetParent(parent.transform, false);
        }
        PetPanel panel = panelObject.AddComponent<PetPanel>();
        panel.petId = petData.pet_id;

        GameObject figure = null;
        AssetBundle bundle = LoadPet(petData.pet_id);
        if (bundle != null)
        {
            GameObject prefab = bundle.LoadAsset<GameObject>("pet" + petData.pet_id.ToLower() + ".prefab");
            if (prefab != null)
            {
                figure = UnityEngine.Object.Instantiate(prefab);
            }
        }
        if (figure == null)
        {
            figure = new GameObject("pet" + petData.pet_id.ToLower());
        }
        figure.transform.SetParent(panelObject.transform, false);
        Pet pet = figure.GetComponent<Pet>() ?? figure.AddComponent<Pet>();
        pet.PetData = petData;
        panel._petObject = figure;
        if (onCreated != null)
        {
            onCreated(panel);
        }
    }

    static void DestroyAll(Dictionary<string, Texture2D> cache)
    {
        foreach (Texture2D texture in cache.Values)
        {
            if (texture != null)
            {
                UnityEngine.Object.Destroy(texture);
            }
        }
        cache.Clear();
    }

    static void UnloadAll(Dictionary<string, AssetBundle> cache)
    {
        foreach (AssetBundle bundle in cache.Values)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }
        cache.Clear();
    }

    public static void UnloadSmallIcon()
    {
        DestroyAll(smallIcons);
    }

    public static void UnloadBigIcon()
    {
        DestroyAll(bigIcons);
    }

    /// <summary>
    /// Map pictures are not kept here (each map page destroys its own), so none are left to free.
    /// </summary>
    public static void UnloadMap()
    {
    }

    /// <summary>
    /// Every team texture, or only the ones of one pet (its default and star textures).
    /// </summary>
    public static void UnloadTeamIcon(string petId = null)
    {
        if (petId == null)
        {
            DestroyAll(teamIcons);
            return;
        }
        string prefix = string.Format("/pets/Pet{0}/", petId);
        foreach (string path in new List<string>(teamIcons.Keys))
        {
            if (path.StartsWith(prefix))
            {
                if (teamIcons[path] != null)
                {
                    UnityEngine.Object.Destroy(teamIcons[path]);
                }
                teamIcons.Remove(path);
            }
        }
    }

    public static void UnloadPets()
    {
        UnloadAll(petBundles);
    }

    public static void UnloadGods()
    {
        UnloadAll(godBundles);
    }

    /// <summary>
    /// The companion (boss) figure bundle of one id.
    /// </summary>
    public static void UnloadBoss(string godId)
    {
        string path = "/bundles/companion" + (godId ?? "").ToLower();
        AssetBundle bundle;
        if (godBundles.TryGetValue(path, out bundle))
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
            godBundles.Remove(path);
        }
    }
}
