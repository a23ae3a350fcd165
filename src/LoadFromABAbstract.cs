using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads single assets out of downloaded asset bundles, one bundle per key (e.g. a companion id);
/// a subclass names the bundle file of a key. With keepBundles the opened bundles stay open for
/// later loads until Unload; otherwise each is closed right after its asset is taken. A bundle
/// that is not downloaded gives null.
/// </summary>
public abstract class LoadFromABAbstract
{
    readonly bool keepBundles;
    readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    protected LoadFromABAbstract(bool keepBundles)
    {
        this.keepBundles = keepBundles;
    }

    /// <summary>The bundle's path under the downloaded assets, e.g. "/bundles/companion1001".</summary>
    protected abstract string BundlePath(string key);

    public T Load<T>(string key, string assetName) where T : Object
    {
        bool opened;
        AssetBundle bundle = GetBundle(key, out opened);
        if (bundle == null)
            return null;
        T asset = bundle.LoadAsset<T>(assetName);
        if (!keepBundles && opened)
        {
            bundles.Remove(key);
            bundle.Unload(false);
        }
        return asset;
    }

    /// <summary>Closes the bundles this loader opened (assets already taken stay).</summary>
    public void Unload()
    {
        foreach (AssetBundle bundle in bundles.Values)
        {
            if (bundle != null)
                bundle.Unload(false);
        }
        bundles.Clear();
    }

    // A bundle already open elsewhere is used as it is and never closed here (opened = false).
    AssetBundle GetBundle(string key, out bool opened)
    {
        opened = false;
        AssetBundle bundle;
        if (bundles.TryGetValue(key, out bundle) && bundle != null)
            return bundle;
        string path = BundlePath(key);
        string fileName = Path.GetFileName(path);
        foreach (AssetBundle loaded in AssetBundle.GetAllLoadedAssetBundles())
        {
            if (loaded != null && loaded.name == fileName)
                return loaded;
        }
        bundle = AssetsManager.LoadBundle(path);
        if (bundle == null)
            return null;
        opened = true;
        bundles[key] = bundle;
        return bundle;
    }
}
