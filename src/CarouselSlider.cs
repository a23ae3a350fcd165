/*
 * Builds one textured banner per BannerData, laid out side by side under content, and shows one at
 * a time. Show activates only the chosen banner and, when content is a separate transform, slides
 * it so that banner sits at the origin. Textures are tracked apart from banners: DestoryBanner
 * removes the banner objects, but textures stay in m_Textures until ClearTextureBuffer destroys
 * them. With AutoPlay, Update advances every AutoPlayInterval seconds and wraps to the first
 * banner.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Banner carousel: one picture per banner (with its add-on, e.g. a pet animation), the current one
/// shown; with AutoPlay it moves to the next banner every few seconds.
/// </summary>
public class CarouselSlider : MonoBehaviour
{
    public bool AutoPlay;
    public int TextureWidth = 640;
    public int TextureHeight = 640;
    public float ScrollForce;
    public float AutoPlayInterval = 4f;
    public Transform content;

    private readonly List<GameObject> m_Banners = new List<GameObject>();
    private readonly List<GameObject> m_Addons = new List<GameObject>();
    private readonly List<Texture2D> m_Textures = new List<Texture2D>();
    private bool m_AddonsActive = true;
    private int m_Current;
    private float m_NextSlide;

    public int CurrentIndex
    {
        get { return m_Current; }
    }

    public void SetSliderContent(List<BannerData> banners)
    {
        DestoryBanner();
        // If content defaults to this object, Show only toggles visibility and never moves
        // anything.
        if (content == null) content = transform;
        if (banners == null) return;
        for (int i = 0; i < banners.Count; i++)
        {
            BannerData data = banners[i];
            GameObject go = new GameObject("Banner" + i);
            go.transform.SetParent(content, false);
            // Banner i sits at i times TextureWidth, so the third banner (i = 2) sits at 1280 with
            // the default width 640.
            go.transform.localPosition = new Vector3(i * TextureWidth, 0f, 0f);
            UITexture tex = go.AddComponent<UITexture>();
            tex.width = TextureWidth;
            tex.height = TextureHeight;
            Texture2D t = AssetsManager.CreateTextureFromDocumentPath(data.BannerLink, TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
            // Only non-null textures are kept, so m_Textures can be shorter than m_Banners.
            if (t != null) m_Textures.Add(t);
            tex.mainTexture = t;
            if (data.AddonType == BannerData.EAddon.PetAnimation)
            {
                GameObject addon = new GameObject("PetAnimation");
                addon.transform.SetParent(go.transform, false);
                addon.AddComponent<PetAnimationBox>().SetPet(data.Data);
                // A new add-on follows the last ActivateAddons setting.
                addon.SetActive(m_AddonsActive);
                m_Addons.Add(addon);
            }
            m_Banners.Add(go);
        }
        Show(0);
    }

    public void ActivateAddons(bool active)
    {
        m_AddonsActive = active;
        foreach (GameObject addon in m_Addons)
            if (addon != null) addon.SetActive(active);
    }

    public void DestoryBanner()
    {
        foreach (GameObject go in m_Banners)
            if (go != null) Destroy(go);
        m_Banners.Clear();
        m_Addons.Clear();
        m_Current = 0;
    }

    public void ClearTextureBuffer()
    {
        foreach (Texture2D t in m_Textures)
            if (t != null) Destroy(t);
        m_Textures.Clear();
    }

    public void Next()
    {
        // With 3 banners, index 2 wraps to 0.
        if (m_Banners.Count > 0) Show((m_Current + 1) % m_Banners.Count);
    }

    private void Show(int index)
    {
        m_Current = index;
        // Every Show, manual or automatic, restarts the autoplay timer.
        m_NextSlide = Time.time + AutoPlayInterval;
        for (int i = 0; i < m_Banners.Count; i++)
            if (m_Banners[i] != null) m_Banners[i].SetActive(i == index);
        if (content != null && content != transform)
            content.localPosition = new Vector3(-index * TextureWidth, 0f, 0f);
    }

    void Update()
    {
        // A single banner never auto-advances.
        if (AutoPlay && m_Banners.Count > 1 && Time.time >= m_NextSlide) Next();
    }
}
