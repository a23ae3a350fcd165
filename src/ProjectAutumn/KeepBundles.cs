using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ProjectAutumn
{
    /// <summary>
    /// Asset bundles that one kind of scene keeps loaded while it runs. StartDown loads, before the
    /// scene, each listed bundle not yet loaded (document paths, see AssetsManager); a missing file
    /// is skipped. UnloadAll unloads them with their objects when the game leaves that kind of
    /// scene.
    /// </summary>
    public abstract class KeepBundles
    {
        public List<string> bundlePaths = new List<string>();
        public Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        public IEnumerator StartDown()
        {
            foreach (string path in bundlePaths.ToArray())
            {
                if (bundles.ContainsKey(path))
                {
                    continue;
                }
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(AssetsManager.DocumentPath(path));
                yield return request;
                if (request.assetBundle != null)
                {
                    bundles[path] = request.assetBundle;
                }
            }
        }

        public void UnloadAll()
        {
            foreach (AssetBundle bundle in bundles.Values)
            {
                if (bundle != null)
                {
                    bundle.Unload(true);
                }
            }
            bundles.Clear();
        }
    }
}
