/*
 * Keeps one tutorial dialog in a static field and builds it on first use. ShowGuideText activates
 * it and sets its text, height and tap callback. DismissGuideText clears the callback, hides the
 * finger and deactivates the dialog. The finger is made on the first ShowFingerOnTarget and kept
 * apart from the dialog's active state.
 */
using System;
using UnityEngine;

/// <summary>
/// The tutorial guide dialog: one shared box of text at the top, centre or bottom of the screen.
/// Tapping it (OnClick) runs the step's callback; ShowFingerOnTarget points the tutorial finger
/// at a widget.
/// </summary>
public class GuideDialog : MonoBehaviour
{
    public const string PrefabPath = "Prefabs/Tutorial/GuideDialog";

    public UILabel textLabel;
    public UIWidget box;
    public FingerController finger;

    private static GuideDialog _instance;
    private static FingerController _finger;
    private Action _onTap;

    public static bool IsShowing
    {
        get { return _instance != null && _instance.gameObject.activeSelf; }
    }

    private static GuideDialog Instance
    {
        get
        {
            // If the prefab is missing, a bare object is built whose label and box stay null, so
            // ShowGuideText only sets the callback.
            if (_instance == null)
            {
                GameObject go = null;
                var prefab = Resources.Load(PrefabPath) as GameObject;
                if (prefab != null)
                {
                    GameObject root = GameObject.Find("UI Root");
                    go = root != null ? NGUITools.AddChild(root, prefab) : Instantiate(prefab);
                }
                else
                {
                    go = new GameObject("GuideDialog");
                }
                go.name = "GuideDialog";
                _instance = go.GetComponent<GuideDialog>();
                // A prefab without this component still works, because the component is added
                // here.
                if (_instance == null)
                    _instance = go.AddComponent<GuideDialog>();
            }
            return _instance;
        }
    }

    public static void ShowGuideText(string text, GuideDialogPosition position, Action onTap)
    {
        GuideDialog dialog = Instance;
        dialog.gameObject.SetActive(true);
        // Each call replaces the previous step's callback, so only the latest step reacts to a
        // tap.
        dialog._onTap = onTap;
        if (dialog.textLabel != null)
            dialog.textLabel.text = text;
        if (dialog.box != null)
        {
            // Top gives y 250, Bottom gives -250 and Center gives 0, in the box's local units.
            float y = position == GuideDialogPosition.Top ? 250f : position == GuideDialogPosition.Bottom ? -250f : 0f;
            dialog.box.transform.localPosition = new Vector3(0f, y, 0f);
        }
    }

    public static void DismissGuideText()
    {
        if (_instance == null)
            return;
        // The callback is cleared first, so a tap arriving later runs nothing.
        _instance._onTap = null;
        if (_finger != null)
            _finger.Hide();
        _instance.gameObject.SetActive(false);
    }

    public static void ShowFingerOnTarget(GameObject target)
    {
        if (_finger == null)
        {
            // The finger lives beside the dialog, so it can point while no text is shown.
            GuideDialog dialog = Instance;
            _finger = dialog.finger != null ? dialog.finger : new GameObject("GuideFinger").AddComponent<FingerController>();
            _finger.transform.parent = dialog.transform.parent;
        }
        if (target != null)
            _finger.PointAt(target.transform);
    }

    private void OnClick()
    {
        // The callback is copied first, so one that dismisses the dialog or starts a new step
        // still runs once.
        Action tap = _onTap;
        if (tap != null)
            tap();
    }

    private void OnDestroy()
    {
        // Only the live instance clears the field, so destroying a duplicate keeps the current
        // dialog reachable.
        if (_instance == this)
            _instance = null;
    }
}
