using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial blocker over the pages: while shown it dims the screen and lets only the
/// highlighted target be tapped, with a finger pointing at it. PagesManager hides it whenever the
/// page stack pops.
/// </summary>
public class BlockPageController : MonoBehaviour
{
    public UIWidget mask;
    public FingerController finger;

    /// <summary>The objects that may be tapped while the blocker is up: the target and the extras.</summary>
    public List<GameObject> allowedTargets = new List<GameObject>();

    UIWidget currentTarget;
    EventDelegate.Callback onTargetTapped;
    bool hideOnTap;
    UIButton hookedButton;
    EventDelegate buttonHook;
    UIEventListener hookedListener;
    UIEventListener.VoidDelegate previousListener;

    public Vector3 FingerScale
    {
        get { return finger != null ? finger.transform.localScale : Vector3.one; }
        set
        {
            if (finger != null)
            {
                finger.transform.localScale = value;
            }
        }
    }

    public bool IsShowing()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Shows the blocker with the finger on target. Tapping target (with Forcibly nothing else but
    /// target and extraTargets can be tapped) calls onTap once; with hideOnTap the blocker is
    /// hidden first, else the caller hides it.
    /// </summary>
    public void ShowFingerOnTarget(UIWidget target, TutorialManager.TutorialMode mode = TutorialManager.TutorialMode.Forcibly, EventDelegate.Callback onTap = null, bool hideOnTap = true, List<GameObject> extraTargets = null)
    {
        Unhook();
        if (target == null)
        {
            return;
        }
        currentTarget = target;
        onTargetTapped = onTap;
        this.hideOnTap = hideOnTap;
        allowedTargets.Clear();
        allowedTargets.Add(target.gameObject);
        if (extraTargets != null)
        {
            allowedTargets.AddRange(extraTargets);
        }
        if (mask != null)
        {
            mask.gameObject.SetActive(mode == TutorialManager.TutorialMode.Forcibly);
        }
        gameObject.SetActive(true);
        TutorialManager.DoingTutorial = true;
        if (finger != null)
        {
            finger.PointAt(target.transform);
        }
        Hook(target.gameObject);
    }

    /// <summary>True when go may be tapped: no blocker is up, or go is (under) an allowed target.</summary>
    public bool IsAllowed(GameObject go)
    {
        if (!IsShowing() || go == null)
        {
            return true;
        }
        foreach (GameObject allowed in allowedTargets)
        {
            if (allowed != null && (go == allowed || go.transform.IsChildOf(allowed.transform)))
            {
                return true;
            }
        }
        return false;
    }

    void Hook(GameObject go)
    {
        hookedButton = go.GetComponent<UIButton>();
        if (hookedButton != null)
        {
            buttonHook = new EventDelegate(OnTargetTapped);
            hookedButton.onClick.Add(buttonHook);
            return;
        }
        hookedListener = UIEventListener.Get(go);
        previousListener = hookedListener.onClick;
        hookedListener.onClick = tapped =>
        {
            UIEventListener.VoidDelegate previous = previousListener;
            OnTargetTapped();
            if (previous != null)
            {
                previous(tapped);
            }
        };
    }

    void Unhook()
    {
        if (hookedButton != null && buttonHook != null)
        {
            hookedButton.onClick.Remove(buttonHook);
        }
        if (hookedListener != null)
        {
            hookedListener.onClick = previousListener;
        }
        hookedButton = null;
        buttonHook = null;
        hookedListener = null;
        previousListener = null;
        currentTarget = null;
    }

    void OnTargetTapped()
    {
        if (currentTarget == null)
        {
            return;
        }
        EventDelegate.Callback callback = onTargetTapped;
        onTargetTapped = null;
        if (hideOnTap)
        {
            Hide();
        }
        else
        {
            Unhook();
        }
        if (callback != null)
        {
            callback();
        }
    }

    public void Hide()
    {
        Unhook();
        allowedTargets.Clear();
        TutorialManager.DoingTutorial = false;
        if (finger != null)
        {
            finger.Hide();
        }
        gameObject.SetActive(false);
    }
}
