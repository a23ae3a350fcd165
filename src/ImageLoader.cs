using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a picture in the UITexture on its object: a downloaded file by document path, or an image
/// fetched from an http(s) address. A width and height above 0 resize the texture widget.
/// </summary>
public class ImageLoader : MonoBehaviour
{
    private Texture2D m_Loaded;
    private string m_Path = "";

    UITexture Target
    {
        get { return NGUITools.AddMissingComponent<UITexture>(gameObject); }
    }

    public void LoadImage(string path, int width = 0, int height = 0)
    {
        m_Path = path ?? "";
        if (width > 0 && height > 0)
        {
            Target.width = width;
            Target.height = height;
        }
        if (m_Path.StartsWith("http://") || m_Path.StartsWith("https://"))
        {
            if (gameObject.activeInHierarchy) StartCoroutine(Fetch(m_Path));
        }
        else
        {
            Show(AssetsManager.CreateTextureFromDocumentPath(m_Path, TextureWrapMode.Clamp, FilterMode.Bilinear, 4));
        }
    }

    IEnumerator Fetch(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (url != m_Path) yield break;
        if (string.IsNullOrEmpty(www.error) && www.bytes.Length > 0) Show(www.texture);
        else Debug.Log("ImageLoader: " + url + " " + www.error);
    }

    private void Show(Texture2D texture)
    {
        if (m_Loaded != null) Destroy(m_Loaded);
        m_Loaded = texture;
        Target.mainTexture = texture;
    }

    void OnDestroy()
    {
        if (m_Loaded != null) Destroy(m_Loaded);
    }
}
