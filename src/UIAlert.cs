/*
 * Builds pop-up dialogs from Resources prefabs and parents them all to one shared NGUI panel that
 * is held in static fields and rebuilt if it has been destroyed. create returns an inactive alert;
 * callers then add buttons, a cost line, a touch blocker or an auto-confirm, and call Show, which
 * activates it and shifts its render order. A button tap or the auto-confirm countdown closes the
 * alert first and then runs the button's action. Close either hides the alert for reuse or
 * destroys it, and CloseAll destroys every alert found under the shared panel.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pop-up dialog (title, message, optional cost line, a row of buttons) placed on one shared
/// panel "UIAlert-Panel" under the UI root, above every page. Utility's Show* dialogs build it.
/// </summary>
public class UIAlert : MonoBehaviour
{
    /// <summary>
    /// These are Resources paths. AddButton names each button after the text following the last
    /// '-', so this one gives "Confirm".
    /// </summary>
    public static string ConfirmButtonTemplate = "UIAlert-Button-Confirm";
    public static string CancelButtonTemplate = "UIAlert-Button-Cancel";
    public static string CloseButtonTemplate = "UIAlert-Button-Close";
    public static string AlertTemplate = "UIAlert-Template";
    private static string panelName = "UIAlert-Panel";
    public static GameObject uiPanelObj;
    public static UIPanel uiPanel;

    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel costLabel;
    public UISprite costIcon;
    public UIGrid table;
    [SerializeField] protected UIWidget pageBoard;

    [NonSerialized] public string title;
    [NonSerialized] public string message;
    [NonSerialized] public UIPanel panel;
    /// <summary>
    /// Only button taps and the auto-confirm read this; direct Close calls pass their own flag.
    /// </summary>
    [NonSerialized] public bool destroyOnClose = true;
    /// <summary>
    /// Show shifts render order by this minus the shared panel's sorting order: 800 - 10300 =
    /// -9500.
    /// </summary>
    [NonSerialized] public int startDepth = 800;

    /// <summary>The first confirm and cancel buttons added (callers may set their own).</summary>
    [NonSerialized] public UIButton buttonConfirm;
    [NonSerialized] public UIButton buttonCancel;
    private GameObject touchBlocker;
    private float autoConfirmTime = 0;
    /// <summary>
    /// Private, so a caller replacing buttonConfirm does not change which button the countdown
    /// presses.
    /// </summary>
    private UIButton firstConfirm;
    /// <summary>
    /// Stops a second tap, or the countdown, from closing twice and running an action twice.
    /// </summary>
    private bool closing;

    /// <summary>
    /// Returns the alert inactive until Show; null when no UI root exists.
    /// </summary>
    public static UIAlert create(string title, string message = "", string template = null)
    {
        UIPanel sharedPanel = GetPanel();
        if (sharedPanel == null)
        {
            Debug.Log("UIAlert Warning! UIRoot script not found");
            return null;
        }
        // A null template falls back to the standard alert prefab.
        GameObject prefab = Resources.Load(template ?? AlertTemplate) as GameObject;
        GameObject instance = NGUITools.AddChild(sharedPanel.gameObject, prefab);
        instance.name = "UIAlert";
        UIAlert alert = instance.GetComponent<UIAlert>();
        if (alert == null)
        {
            alert = instance.AddComponent<UIAlert>();
        }
        alert.title = title;
        alert.message = message;
        alert.panel = sharedPanel;
        alert.table.gameObject.name = "Buttons";
        alert.titleLabel.text = title;
        alert.messageLabel.text = message;
        alert.costLabel.gameObject.SetActive(false);
        alert.costIcon.gameObject.SetActive(false);
        // The alert stays hidden so that buttons and cost can be set before Show.
        NGUITools.SetActive(instance, false);
        return alert;
    }

    public static UIRoot GetUIRoot()
    {
        // The scene controller's root is preferred; the scene-wide search is used only without it.
        if (MainSceneController.Instance != null && MainSceneController.Instance.uiRoot != null)
        {
            return MainSceneController.Instance.uiRoot;
        }
        return UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
    }

    /// <summary>Builds the shared panel once (depth and sorting order 10300), under the UI root.</summary>
    static UIPanel GetPanel()
    {
        if (uiPanelObj == null)
        {
            UIRoot root = GetUIRoot();
            if (root == null)
            {
                return null;
            }
            GameObject templatePanel = Resources.Load(panelName) as GameObject;
            uiPanelObj = NGUITools.AddChild(root.gameObject, templatePanel);
            uiPanelObj.name = panelName;
            // A rebuilt panel object needs its UIPanel fetched again, so the cached component is
            // dropped.
            uiPanel = null;
        }
        if (uiPanel == null)
        {
            uiPanel = NGUITools.AddMissingComponent<UIPanel>(uiPanelObj);
        }
        // Enabled state, depth and sorting are set again on every call, so later changes to the
        // panel do not last past the next alert.
        uiPanel.enabled = true;
        uiPanel.depth = 10300;
        uiPanel.sortingOrder = 10300;
        return uiPanel;
    }

    public void SetLabelAlignment(NGUIText.Alignment alignment)
    {
        messageLabel.alignment = alignment;
    }

    /// <summary>Shows the cost line, red when the player cannot pay it.</summary>
    public void SetCost(RewardType costType, int cost, bool enough)
    {
        costLabel.gameObject.SetActive(true);
        costIcon.gameObject.SetActive(true);
        costIcon.spriteName = costType.ToString();
        // A zero cost shows the localized "freeDraw" text; a cost the player cannot pay is wrapped
        // in NGUI's red colour code.
        costLabel.text = cost == 0 ? Localization.Get("freeDraw") : (enough ? cost.ToString() : "[FF0000]" + cost + "[-]");
    }

    /// <summary>
    /// Adds a button from template, named after it ("Confirm" or "Cancel"), labelled text. A tap
    /// closes the alert, then calls action.
    /// </summary>
    public UIButton AddButton(string template, string text, Action action)
    {
        UIButton button = Add<UIButton>(template);
        string id = template.Substring(template.LastIndexOf('-') + 1);
        button.gameObject.name = id;
        UILabel label = button.GetComponentInChildren<UILabel>(true);
        if (label == null)
        {
            label = NGUITools.AddChild<UILabel>(button.gameObject);
        }
        label.text = text;
        // Closing comes before the action, so an action that opens another alert is not affected
        // by this one closing.
        EventDelegate.Add(button.onClick, delegate
        {
            if (closing)
            {
                return;
            }
            Close(destroyOnClose);
            if (action != null)
            {
                action();
            }
        });
        // Close-template buttons are never recorded in these fields.
        if (template == ConfirmButtonTemplate && firstConfirm == null)
        {
            firstConfirm = button;
        }
        if (template == ConfirmButtonTemplate && buttonConfirm == null)
        {
            buttonConfirm = button;
        }
        if (template == CancelButtonTemplate && buttonCancel == null)
        {
            buttonCancel = button;
        }
        return button;
    }

    public T Add<T>(string template) where T : Component
    {
        GameObject go = Resources.Load(template) as GameObject;
        if (go == null)
        {
            Debug.Log("UIAlert Warning cannot load: " + template);
            // A missing template gives null to the caller instead of a new child.
            return default(T);
        }
        GameObject instance = NGUITools.AddChild(table.gameObject, go);
        UIWidget widget = instance.GetComponent<UIWidget>();
        if (widget != null)
        {
            // The button's panels and renderers are lifted by 230 above where they were.
            Utility.AddRenderOrder(widget.gameObject, 230, true);
        }
        // The grid is laid out again after every added child.
        table.Reposition();
        T comp = instance.GetComponent<T>();
        return comp != null ? comp : instance.AddComponent<T>();
    }

    /// <summary>
    /// With block, a full-screen widget behind the dialog takes every tap outside it, so nothing
    /// under the alert can be tapped while it is open.
    /// </summary>
    public void TouchBlocker(bool block)
    {
        if (touchBlocker == null)
        {
            if (!block)
            {
                return;
            }
            // The blocker is made only when first needed; a request to unblock before that does
            // nothing.
            touchBlocker = NGUITools.AddChild(gameObject);
            touchBlocker.name = "TouchBlocker";
            UIWidget widget = touchBlocker.AddComponent<UIWidget>();
            // Depth -1 and the first sibling slot keep the blocker behind the dialog's own
            // widgets.
            widget.depth = -1;
            touchBlocker.transform.SetAsFirstSibling();
        }
        touchBlocker.SetActive(block);
    }

    /// <summary>After time seconds from opening, confirm is pressed by itself.</summary>
    public void AddAutoConfirm(int time)
    {
        // Read only in Show, so it must be set before Show.
        autoConfirmTime = time;
    }

    public void Show()
    {
        transform.localPosition = Vector3.zero;
        NGUITools.SetActive(gameObject, true);
        // Laid out again here because the grid was inactive while its buttons were added.
        table.Reposition();
        Utility.AddRenderOrder(gameObject, startDepth - (panel != null ? panel.sortingOrder : 0), true);
        SoundManger.PlaySound(SoundManger.SoundEffectType.popup_show_normal);
        if (autoConfirmTime > 0)
        {
            // The deadline is absolute, so the remaining time shown follows the real clock even if
            // a frame is late.
            StartCoroutine(ConfirmCountDown(Time.time + autoConfirmTime));
        }
    }

    IEnumerator ConfirmCountDown(float deadline)
    {
        while (Time.time < deadline)
        {
            // Ceiling rounding shows 5, 4, 3, 2, 1 for a five-second countdown, never 0.
            messageLabel.text = message + "\n" + Localization.Format("alertAutoConfirmMessage", Mathf.CeilToInt(deadline - Time.time));
            yield return new WaitForSeconds(1);
        }
        if (firstConfirm != null)
        {
            // This runs the same delegate as a tap, so the alert closes before the confirm action.
            EventDelegate.Execute(firstConfirm.onClick);
        }
    }

    public void Close(bool destroy = true)
    {
        // "!this" is true once Unity has destroyed the component.
        if (!this || closing)
        {
            return;
        }
        closing = true;
        SoundManger.PlaySound(SoundManger.SoundEffectType.popup_close);
        NGUITools.SetActive(gameObject, false);
        if (destroy)
        {
            // closing stays true here, so calls made before the actual destroy at the end of the
            // frame are ignored.
            Destroy(gameObject);
        }
        else
        {
            // An alert that is only hidden can be shown and closed again.
            closing = false;
        }
    }

    /// <summary>Closes every alert on the shared panel.</summary>
    public static void CloseAll()
    {
        if (uiPanelObj != null)
        {
            // Inactive alerts are included, and each is destroyed whatever its destroyOnClose
            // says.
            foreach (UIAlert alert in uiPanelObj.GetComponentsInChildren<UIAlert>(true))
            {
                alert.Close(true);
            }
        }
    }
}
