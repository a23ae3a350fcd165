using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple popup alert view with the capabilities of custom messages and delay times.
/// </summary>
public class PopupAlert : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances: it lists the alert objects currently shown, and ShowAlertMessage
    /// uses its count to allow only one at a time.
    /// </summary>
    static List<GameObject> objList = new List<GameObject>();
    public UILabel TextLabel;
    public UIWidget MsgPopUpSprite;
    public BoxCollider collider;

    public float Duration
    {
        get
        {
            return _duration;
        }
        // Setting Duration stops the pending destroy coroutine and starts a new one, so the
        // countdown restarts from the new value.
        set
        {
            _duration = value;
            if(_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            _coroutine = destroyAfterDelay(value);
            StartCoroutine(_coroutine);
        }
    }

    private float _duration = 1f;
    private IEnumerator _coroutine;

    /// <summary>
    /// Generates a popup alert by message and duration
    /// </summary>
    /// <returns>The alert message.</returns>
    /// <param name="msg">Message.</param>
    /// <param name="_duration">Duration.</param>
    public static PopupAlert ShowAlertMessage(string msg, float _duration = 2f, string colorCode = "ff0000", int renderOrder = 10002, bool byPassLimit = false)
    {
        GameObject camera = GameObject.Find("Camera");
        // `|` binds tighter than `&&`, so an alert appears when an object named "Camera" exists
        // and either no alert is listed or byPassLimit is set. Otherwise the method returns null.
        if (camera && objList.Count < 1 | byPassLimit)
        {
            GameObject popup = null;
            GameObject tempObject = null;
            if (tempObject == null)
            {
                tempObject = Instantiate(Resources.Load("Prefabs/Common/PopupAlert") as GameObject);
            }

            Utility.ResetRenderOrder(tempObject, renderOrder, true);

            tempObject.transform.parent = camera.transform;
            tempObject.transform.localPosition = new Vector3(0, 0, 0);
            // A zero scale keeps the popup invisible until the pop-in animation grows it.
            tempObject.transform.localScale = new Vector3(0, 0, 0);

            popup = tempObject;
            objList.Add(popup);

            PopupAlert popupAlert = popup.GetComponent<PopupAlert>();

            // Awake has already started a 1-second destroy on Instantiate; this call replaces it
            // with the requested duration.
            popupAlert.Duration = _duration;
            popupAlert.TextLabel.text = msg;

            return popupAlert;
        }
        return null;
    }



    /// <summary>
    /// Runs during Instantiate, before ShowAlertMessage sets Duration. It starts the pop-in and the
    /// default-length destroy.
    /// </summary>
    void Awake()
    {
        transform.localScale = new Vector3(0, 0, 0);
        StartCoroutine(showMessageAnimation());

        _coroutine = destroyAfterDelay(_duration);
        StartCoroutine(_coroutine);

    }

    void Start()
    {
    }

    /// <summary>
    /// Grows to 1.2 over 0.15 s, shrinks to 0.8 over 0.05 s, then settles at 1 over 0.02 s.
    /// </summary>
    IEnumerator showMessageAnimation()
    {
        transform.localScale = new Vector3(0, 0, 0);
        collider.enabled = false;
        CommonMethod.scaleTo(gameObject, new Vector3(1.2f, 1.2f, 1), 0.15f, 0, UITweener.Style.Once, UITweener.Method.EaseIn, null);
        yield return new WaitForSeconds(0.15f);
        CommonMethod.scaleTo(gameObject, new Vector3(0.8f, 0.8f, 1), 0.05f, 0, UITweener.Style.Once, UITweener.Method.EaseIn, null);
        yield return new WaitForSeconds(0.05f);
        CommonMethod.scaleTo(gameObject, Vector3.one, 0.02f, 0, UITweener.Style.Once, UITweener.Method.EaseIn, null);
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// After the delay, fades MsgPopUpSprite to alpha 0 over 0.3 s, then removes the object from
    /// objList and destroys it. Removing it is what lets the next alert show.
    /// </summary>
    IEnumerator destroyAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        TweenAlpha.Begin(MsgPopUpSprite.gameObject, 0.3f, 0f);
        yield return new WaitForSeconds(0.3f);
        objList.Remove(this.gameObject);
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Closes at once with no fade. StopAllCoroutines keeps the pending destroy from running a
    /// second time.
    /// </summary>
    public void clicked()
    {
        collider.enabled = false;
        StopAllCoroutines();
        objList.Remove(this.gameObject);
        GameObject.Destroy(gameObject);
    }
}
