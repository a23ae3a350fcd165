/*
 * Serves as the base for UI pages held by a page manager. Awake finds the UI root, sets the page
 * panel's clip region, then calls the subclass's pageSignature. The appear, disappear and
 * title-bar hooks are virtual and mostly empty. alreadyAppear is true between didAppear and
 * didDisappear. resizeContentPanel fits ContentPanel into the root area minus an offset zone and
 * scales bgSprite to cover the whole root.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public abstract class PageControllerBase : MonoBehaviour {
    #region page life cycle events & api
    protected PageSignature signature = null;
    public UIPanel ContentPanel;
    [SerializeField]
    protected UI2DSprite bgSprite;
    [SerializeField]
    protected NavBar.NavBarMode startupUIMode;
    [SerializeField]
    protected NavBar.TtileBarUIMode startupTitleUIMode;
    [SerializeField]
    protected NavBar.BackButtonUIMode backButtonUIMode;
    public PagesManagerLayerMaskColor TransitionMaskColor;
    public bool isSkipPageAnimation;
    public bool needUnLoadUnuseAsset;
    protected string title;
    [SerializeField]
    protected bool isRootPage;
    public Action backButtonHandler;
    [HideInInspector]
    public PagesManager pageManager;
    private GameObject rootObj;
    private UIRoot root;
    public bool alreadyAppear;

    public bool pageMoveIn = true;
    public bool destroyWhenPop = true;

    public enum PageContentType {
        NavigationPage = 0,
        NormalPage = 1,
    }

    public enum contentFitType {
        fitWidth = 0,
        fitHeight = 1,
        full = 2,
        fixedAspect = 3,
    }

    /// <summary>
    /// Called at the end of Awake, after the root lookup and clip setup.
    /// </summary>
    public abstract void pageSignature();

    public PageSignature Signature {
        get { return signature; }
    }

    public NavBar.NavBarMode StartupUIMode {
        get { return startupUIMode; }
        set { startupUIMode = value; }
    }

    public NavBar.TtileBarUIMode StartupTitleUIMode {
        get { return startupTitleUIMode; }
    }

    public NavBar.BackButtonUIMode BackButtonUIMode {
        get { return backButtonUIMode; }
        set { backButtonUIMode = value; }
    }

    /// <summary>
    /// Setting Title also writes straight to the shared NavBar title label, so NavBar.Instance must
    /// exist.
    /// </summary>
    public string Title {
        get { return title; }
        set {
            title = value;
            NavBar.Instance.TitleLabel.text = title;
        }
    }

    public void SetSignature(PageSignature signature) {
        this.signature = signature;
    }

    public bool IsRootPage {
        get { return isRootPage; }
        set { isRootPage = value; }
    }

    /// <summary>
    /// root comes from MainSceneController when it is present. Otherwise the object named "UI Root"
    /// is searched for and its UIRoot is taken. The 640-wide clip region is applied only in that
    /// fallback, because only the fallback sets rootObj.
    /// </summary>
    public virtual void Awake() {
        if (MainSceneController.Instance != null) {
            root = MainSceneController.Instance.uiRoot;
        } else {
            rootObj = GameObject.Find("UI Root");
        }
        if (root == null && rootObj != null) {
            root = rootObj.GetComponentInParent<UIRoot>();
        }
        if (rootObj) {
            UIPanel rootPanel = rootObj.GetComponent<UIPanel>();
            gameObject.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 640, rootPanel.height);
        }
        pageSignature();
    }

    public virtual void Start() {
        Utility.Trace("[" + name + "] change NavBar UI Mode to :" + StartupUIMode.ToString());
    }

    void OnEnable() {
        if (ContentPanel != null) {
            ContentPanel.gameObject.SetActive(true);
        }
    }

    public virtual void Update() {
    }

    public virtual bool canCloseThisPage() {
        return true;
    }

    public virtual void PreDestroy() {
    }

    /// <summary>
    /// Reactivates the page if it is inactive, then waits for the loading coroutine that subclasses
    /// override.
    /// </summary>
    public virtual IEnumerator willAppear() {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        yield return StartCoroutine(loading());
    }

    public virtual void WillBeBack() {
        // Reapplies this page's navigation mode (root or child, chosen by IsRootPage) and its
        // startup bar mode on the shared NavBar.
        NavBar.Instance.SetNavigateMode(IsRootPage ? NavBar.NavigateMode.RootPage : NavBar.NavigateMode.NavigationPage, BackButtonUIMode);
        NavBar.Instance.SetUIMode(startupUIMode, true);
    }

    public virtual void TitleBarBeforeIn() {
        NavTitleBar bar = NavBar.Instance.navTitleBar;
        bar.leftBtn.button.gameObject.SetActive(false);
        bar.sortBtn.button.gameObject.SetActive(false);
    }

    public virtual void TitleBarBeforeOut() {
    }

    public virtual void TitleBarAfterIn() {
    }

    public virtual void TitleBarAfterOut() {
        // Resets the title bar to the mode with all buttons hidden and an empty title.
        NavBar.Instance.setupTitleBarMode(NavBar.TtileBarUIMode._0HiddenAllFunButton, null, "", true);
    }

    public virtual void didAppear() {
        alreadyAppear = true;
    }

    public virtual void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null) {
    }

    public virtual void didDisappear() {
        alreadyAppear = false;
    }

    protected virtual IEnumerator loading() {
        yield break;
    }

    public virtual void restorePageActionImplementation() {
    }

    public virtual bool HandleHwBack() {
        return false;
    }

    protected virtual void resizeContentPanel(RectOffset offsetZone, contentFitType fitType) {
        // The fallback lookup only sets rootObj, so without MainSceneController, root stays null
        // and the method returns without resizing.
        if (root == null) {
            if (MainSceneController.Instance != null) {
                root = MainSceneController.Instance.uiRoot;
            } else {
                rootObj = GameObject.Find("UI Root");
            }
            if (root == null) return;
        }
        // Example: root 640x1136 with top 100 and bottom 36 gives w = 640 and h = 1000 (ratio
        // 0.64). A 640x800 panel (ratio 0.8) under fixedAspect has ratio < contentRatio, so h
        // becomes 640 / 0.8 = 800.
        float h = root.activeHeight - offsetZone.top - offsetZone.bottom;
        float w = root.manualWidth - offsetZone.left - offsetZone.right;
        float ratio = w / h;
        float contentRatio = ContentPanel.width / ContentPanel.height;
        switch (fitType) {
            case contentFitType.fixedAspect:
                if (ratio < contentRatio) {
                    h = w / contentRatio;
                } else {
                    w = h * contentRatio;
                }
                break;
            // fitWidth and fitHeight only shrink the other dimension when the content needs less
            // than the space available. full keeps the whole area.
            case contentFitType.fitWidth:
                float fitH = w / contentRatio;
                if (fitH < h) h = fitH;
                break;
            case contentFitType.fitHeight:
                float fitW = h * contentRatio;
                if (fitW < w) w = fitW;
                break;
        }
        ContentPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
        // The panel is centred at (bottom - top) / 2 - 3, with 6 extra width and 3 extra height.
        // With top 100 and bottom 36, y = -35.
        ContentPanel.SetRect(0, (offsetZone.bottom - offsetZone.top) / 2 - 3, w + 6, h + 3);

        // The background covers the whole root. It keeps its own aspect by growing whichever
        // dimension overflows, adds 6 pixels each way and is re-centred.
        if (bgSprite != null) {
            h = root.activeHeight;
            w = root.manualWidth;
            ratio = w / h;
            contentRatio = 1.0f * bgSprite.width / bgSprite.height;
            if (ratio > contentRatio) {
                h = w / contentRatio;
            } else {
                w = h * contentRatio;
            }
            bgSprite.width = (int)w + 6;
            bgSprite.height = (int)h + 6;
            bgSprite.transform.localPosition = Vector3.zero;
        }
    }
    #endregion
}
