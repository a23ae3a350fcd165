using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the pop-up pages that PagesManager layers over the current page (CommonMethod.ShowPopUpPage
/// registers them). Start opens the board with a short scale animation; OnClose (the close
/// button's handler) takes the popup, with every popup opened after it, off the manager's list and
/// shrinks the board again; when that ends, the popup goes and onCloseDelegate is called.
/// </summary>
public class PopupPageContainer : MonoBehaviour
{
    public UILabel TitleLabel;
    [SerializeField]
    protected UIWidget popupBoard;
    public bool destroyAfterClose = true;
    public delegate void OnCloseDelegate();
    public OnCloseDelegate onCloseDelegate;

    protected bool isClosed;

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        StartCoroutine(openPopup());
    }

    protected virtual void Update()
    {
    }

    protected virtual IEnumerator openPopup()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.popup_show_normal);
        if (popupBoard != null)
        {
            popupBoard.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            CommonMethod.scaleTo(popupBoard.gameObject, Vector3.one, 0.18f, 0, UITweener.Style.Once, UITweener.Method.EaseIn);
        }
        yield return new WaitForSeconds(0.18f);
    }

    public virtual void OnClose()
    {
        if (isClosed)
        {
            return;
        }
        isClosed = true;
        SoundManger.PlaySound(SoundManger.SoundEffectType.popup_close);
        PagesManager manager = MainGameController.RunningGame != null ? MainGameController.RunningGame.pageManager : null;
        if (manager != null && manager.popUpPageList.Contains(this))
        {
            // Off the manager's list at once, with every popup opened after it, so a popup opened
            // while it shrinks (or by its close handler) stays; this one goes when the animation ends.
            bool destroy = destroyAfterClose;
            destroyAfterClose = false;
            manager.removePopupPage(this);
            destroyAfterClose = destroy;
        }
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(closePopup());
        }
        else
        {
            closed();
        }
    }

    protected virtual IEnumerator closePopup()
    {
        if (popupBoard != null)
        {
            CommonMethod.scaleTo(popupBoard.gameObject, new Vector3(0.01f, 0.01f, 1f), 0.08f, 0, UITweener.Style.Once, UITweener.Method.EaseIn);
        }
        yield return new WaitForSeconds(0.05f);
        closed();
    }

    private void closed()
    {
        if (destroyAfterClose)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
            isClosed = false;
        }
        if (onCloseDelegate != null)
        {
            onCloseDelegate();
        }
    }

    /// <summary>Puts the popup's panels back above the page it covers, at its manager's next order.</summary>
    public void Reorder()
    {
        UIPanel panel = GetComponent<UIPanel>();
        PagesManager manager = MainGameController.RunningGame.pageManager;
        if (panel != null && manager != null)
        {
            Utility.AddRenderOrder(gameObject, manager.NextPopupPageSortOrder - panel.sortingOrder, true);
        }
    }

    /// <summary>The popup's board, the widget its content is laid out in.</summary>
    public UIWidget ContentContainer
    {
        get { return popupBoard; }
    }

    /// <summary>Moves the popup's panels to the given sorting order (the ones under it follow).</summary>
    public void Reorder(int order)
    {
        Utility.ResetRenderOrder(gameObject, order, true);
    }
}
