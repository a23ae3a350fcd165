using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Brings the downloaded assets up to date. CheckDownload asks the server's asset list
/// (APIPath.AssetsDownload: "url", the base URL of the files, and an "assets" object of document
/// path to version) and lists in dlPaths
/// every file whose version differs from the one recorded in Assets/assets.conf. StartDowload
/// fetches them one after another from dlUrl into Config.PersistentAssetsDirectory, reporting
/// progress through downloaded, needDownload, percent and percentFile.
/// </summary>
public class AssetsDownloader : MonoBehaviour
{
    /// <summary>
    /// Base URL of the asset files, ending with "/"; document paths are appended without their
    /// leading slash.
    /// </summary>
    public static string dlUrl = string.Empty;

    public List<string> dlPaths = new List<string>();
    public bool downloading;
    public int needDownload;
    public int downloaded;
    /// <summary>
    /// Share of the whole download done, 0 to 1.
    /// </summary>
    public float percent;
    /// <summary>
    /// Share of the current file done, 0 to 1.
    /// </summary>
    public float percentFile;

    Dictionary<string, string> serverVersions = new Dictionary<string, string>();

    static string LocalVersionsPath
    {
        get { return Config.PersistentAssetsDirectory + "/assets.conf"; }
    }

    static Dictionary<string, string> LoadLocalVersions()
    {
        return JsonMapper.ToObject<Dictionary<string, string>>(AssetsManager.LoadJson(LocalVersionsPath)) ?? new Dictionary<string, string>();
    }

    /// <summary>
    /// With all, every listed file is queued, even one already up to date. A failed request
    /// leaves the list empty.
    /// </summary>
    public IEnumerator CheckDownload(bool all)
    {
        dlPaths.Clear();
        serverVersions.Clear();
        bool wait = true;
        JSONNode list = null;
        APIRequest.APICall(APIPath.AssetsDownload, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), json =>
        {
            list = json;
            wait = false;
        }, () => wait = false, 10f, true, true);
        while (wait)
        {
            yield return null;
        }
        if (list == null)
        {
            yield break;
        }
        if (list["url"] != null)
        {
            dlUrl = list["url"].Value;
        }
        Dictionary<string, string> local = LoadLocalVersions();
        foreach (KeyValuePair<string, JSONNode> entry in list["assets"].JSONDict)
        {
            string version = entry.Value.Value;
            serverVersions[entry.Key] = version;
            string localVersion;
            if (all || !local.TryGetValue(entry.Key, out localVersion) || localVersion != version || !File.Exists(AssetsManager.DocumentPath(entry.Key)))
            {
                dlPaths.Add(entry.Key);
            }
        }
        needDownload = dlPaths.Count;
    }

    /// <summary>
    /// Tells the player how many files are about to download and waits until the message is
    /// closed; nothing is shown when Config.dlWarning is off.
    /// </summary>
    public IEnumerator ShowDownloadWarning()
    {
        if (!Config.dlWarning || dlPaths.Count == 0)
        {
            yield break;
        }
        bool closed = false;
        Utility.ShowAlertMessageBox(string.Empty, string.Format("{0} files to download.", dlPaths.Count), string.Empty, delegate
        {
            closed = true;
        });
        while (!closed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// A file that fails to download is skipped and stays listed for the next check.
    /// </summary>
    public IEnumerator StartDowload()
    {
        downloading = true;
        needDownload = dlPaths.Count;
        downloaded = 0;
        percent = 0f;
        Dictionary<string, string> local = LoadLocalVersions();
        List<string> failed = new List<string>();
        foreach (string path in dlPaths)
        {
            percentFile = 0f;
            WWW www = new WWW(dlUrl + path.TrimStart('/'));
            while (!www.isDone)
            {
                percentFile = www.progress;
                percent = (downloaded + percentFile) / needDownload;
                yield return null;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                string file = AssetsManager.DocumentPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, www.bytes);
                string version;
                if (serverVersions.TryGetValue(path, out version))
                {
                    local[path] = version;
                }
            }
            else
            {
                Debug.LogWarning("download failed: " + path + " " + www.error);
                failed.Add(path);
            }
            downloaded++;
            percentFile = 1f;
            percent = (float)downloaded / needDownload;
        }
        Directory.CreateDirectory(Config.PersistentAssetsDirectory);
        File.WriteAllText(LocalVersionsPath, JsonMapper.ToJson(local));
        dlPaths = failed;
        downloading = false;
    }

    public bool unzipping;

    /// <summary>
    /// Extracts every downloaded .zip under the assets folder into the folder it sits in, one a
    /// frame, and deletes it once extracted (a broken archive is logged and kept).
    /// </summary>
    public IEnumerator UnZip()
    {
        unzipping = true;
        if (Directory.Exists(Config.PersistentAssetsDirectory))
        {
            foreach (string zip in Directory.GetFiles(Config.PersistentAssetsDirectory, "*.zip", SearchOption.AllDirectories))
            {
                try
                {
                    System.IO.Compression.ZipFile.ExtractToDirectory(zip, Path.GetDirectoryName(zip), true);
                    File.Delete(zip);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("unzip failed: " + zip + " " + e.Message);
                }
                yield return null;
            }
        }
        unzipping = false;
    }
}
