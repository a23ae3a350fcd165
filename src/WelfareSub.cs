using System.Collections;
using UnityEngine;

/// <summary>
/// One tab of the welfare page (level rewards, monthly cards, period packages ...). The page calls
/// CheckAvail to know whether the tab is shown, Init once, then PageIn/PageOut as the player
/// switches tabs; HadNewNotification lights the tab's badge.
/// </summary>
public abstract class WelfareSub : MonoBehaviour
{
    [System.NonSerialized]
    public WelfarePage page;

    protected bool isAvail = true;
    private bool m_Inited;

    public virtual string Title
    {
        get { return name; }
    }

    /// <summary>File name of the top banner, under /menu/Welfare/Banner/.</summary>
    public virtual string FileBanner
    {
        get { return ""; }
    }

    /// <summary>File name of the tab picture, under /menu/Welfare/Catalog/.</summary>
    public virtual string FileCatalog
    {
        get { return ""; }
    }

    public bool IsAvail
    {
        get { return isAvail; }
    }

    /// <summary>The page's background picture.</summary>
    protected ImageFromFile background
    {
        get { return page != null ? page.bgLoader : null; }
    }

    /// <summary>The page's top banner.</summary>
    protected GameObject banner
    {
        get { return page != null && page.topLoader != null ? page.topLoader.gameObject : null; }
    }

    protected virtual IEnumerator Init()
    {
        m_Inited = true;
        yield break;
    }

    public IEnumerator InitOnce()
    {
        if (!m_Inited) yield return StartCoroutine(Init());
    }

    public virtual IEnumerator PageIn()
    {
        if (page != null)
        {
            if (banner != null) banner.SetActive(true);
            if (page.topLoader != null && !string.IsNullOrEmpty(FileBanner))
                page.topLoader.LoadTex("/menu/Welfare/Banner/" + FileBanner);
        }
        yield break;
    }

    public virtual IEnumerator PageOut()
    {
        yield break;
    }

    protected internal virtual IEnumerator CheckAvail()
    {
        isAvail = true;
        yield break;
    }

    public virtual bool HadNewNotification()
    {
        return false;
    }

    public virtual bool IsNewEvent()
    {
        return false;
    }

    /// <summary>Redraws this tab's badge (and the page's) after a claim or a purchase.</summary>
    protected void UpdateNotification()
    {
        if (page != null) page.UpdateNotification(this);
    }
}
