/*
 * Runs subscribed actions once per frame from Update on a single object. The object is created
 * lazily on the first read of instance and kept across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainThreadExecutor : MonoBehaviour
{
    private static MainThreadExecutor _executor = null;

    public static MainThreadExecutor instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed component as null, so a new object is made
            // if the old one was destroyed.
            if (_executor == null)
            {
                GameObject _executorGO = new GameObject("MainThreadExecutor");
                _executor = _executorGO.AddComponent<MainThreadExecutor>();
            }

            return _executor;
        }
    }

    Action updateActions;

    public void SubscribeUpdate(Action updateAction)
    {
        // Subscribing the same delegate twice makes it run twice per frame; each -= removes one
        // occurrence.
        updateActions += updateAction;
    }

    public void UnSubscribeUpdate(Action updateAction)
    {
        updateActions -= updateAction;
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator GCEverySeconds(float seconds)
    {
        WaitForSeconds ws = new WaitForSeconds(seconds);
        while (true)
        {
            yield return ws;
            System.GC.Collect();
        }
    }

    void Update()// Update runs the subscribed actions on the main Unity thread
    {
        if (updateActions != null)
        {
            updateActions();
        }
    }
}
