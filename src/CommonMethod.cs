using UnityEngine;

public class CommonMethod
{
    /// <summary>
    /// Run the alpha tween.
    /// </summary>
    /// <returns>The alpha.</returns>
    /// <param name="target">Target.</param>
    /// <param name="alpha">Alpha.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="method">Method.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenAlpha faldInOut(GameObject target, float alpha, float duration, float delay = 0f, UITweener.Style style = UITweener.Style.Once, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback endEvent = null)
    {
        // Begin reuses the tween component already on target if there is one, so the style, delay
        // and method set below overwrite those left by any earlier run.
        TweenAlpha tAlpha = TweenAlpha.Begin(target, duration, alpha);
        tAlpha.style = style;
        tAlpha.delay = delay;
        tAlpha.method = method;

        // Set replaces the onFinished list, as in the other helpers, so repeated calls on the
        // same target drop every earlier callback.
        EventDelegate.Set(tAlpha.onFinished, endEvent);

        return tAlpha;
    }

    /// <summary>
    /// Runs the scale tween.
    /// </summary>
    /// <returns>The to.</returns>
    /// <param name="target">Target.</param>
    /// <param name="scale">Scale.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="method">Method.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenScale scaleTo(GameObject target, Vector3 scale, float duration, float delay = 0f, UITweener.Style style = UITweener.Style.Once, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback endEvent = null)
    {
        TweenScale tScale = TweenScale.Begin(target, duration, scale);
        tScale.style = style;
        tScale.delay = delay;
        tScale.method = method;
        
        EventDelegate.Set(tScale.onFinished, endEvent);
        
        return tScale;
    }

    /// <summary>
    /// Color tween.
    /// </summary>
    /// <returns>The color tween.</returns>
    /// <param name="target">Target.</param>
    /// <param name="color">Color.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenColor TintTo(GameObject target, Color color, float duration, float delay, UITweener.Style style, EventDelegate.Callback endEvent = null)
    {
        // There is no method parameter here, so a reused TweenColor keeps the easing from its
        // previous run and a new one uses its default.
        TweenColor tColor = TweenColor.Begin(target, duration, color);
        tColor.style = style;
        tColor.delay = delay;

        EventDelegate.Set(tColor.onFinished, endEvent);

        return tColor;
    }

    /// <summary>
    /// Runs the position tween.
    /// </summary>
    /// <returns>The to.</returns>
    /// <param name="target">Target.</param>
    /// <param name="pos">Position.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="method">Method.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenPosition moveTo(GameObject target, Vector3 pos, float duration, float delay = 0f, UITweener.Style style = UITweener.Style.Once, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback endEvent = null)
    {
        TweenPosition tPos = TweenPosition.Begin(target, duration, pos);
        tPos.style = style;
        tPos.delay = delay;
        tPos.method = method;
        
        EventDelegate.Set(tPos.onFinished, endEvent);
        
        return tPos;
    }

    /// <summary>
    /// Runs the position tween in world space.
    /// </summary>
    /// <returns>The to.</returns>
    /// <param name="target">Target.</param>
    /// <param name="pos">Position.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="method">Method.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenPosition moveToWithWorldPos(GameObject target, Vector3 pos, float duration, float delay, UITweener.Style style, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback endEvent = null)
    {
        // The true flag makes pos a world-space position instead of a local one.
        TweenPosition tPos = TweenPosition.Begin(target, duration, pos, true);
        tPos.style = style;
        tPos.delay = delay;
        tPos.method = method;

        EventDelegate.Set(tPos.onFinished, endEvent);

        return tPos;
    }

    /// <summary>
    /// Runs the rotation tween.
    /// </summary>
    /// <returns>The to.</returns>
    /// <param name="target">Target.</param>
    /// <param name="rot">Rotation.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="method">Method.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenRotation rotateTo(GameObject target, Quaternion rot, float duration, float delay, UITweener.Style style, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback endEvent = null)
    {
        TweenRotation tRot = TweenRotation.Begin(target, duration, rot);
        tRot.style = style;
        tRot.delay = delay;
        tRot.method = method;
        
        EventDelegate.Set(tRot.onFinished, endEvent);
        
        return tRot;
    }

    /// <summary>
    /// Height tween.
    /// </summary>
    /// <returns>The to.</returns>
    /// <param name="target">Target.</param>
    /// <param name="height">Height.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="style">Style.</param>
    /// <param name="method">Method.</param>
    /// <param name="endEvent">End event.</param>
    public static TweenHeight expandTo(UIWidget target, int height, float duration, float delay, UITweener.Style style, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback endEvent = null)
    {
        TweenHeight tExpand = TweenHeight.Begin(target, duration, height);
        tExpand.style = style;
        tExpand.delay = delay;
        tExpand.method = method;
        
        EventDelegate.Set(tExpand.onFinished, endEvent);
        
        return tExpand;
    }
    
    //----------------------------------
    protected static int frameCount = 0;
    protected static float dt = 0.0f;
    protected static float fps = 0.0f;
    /// <summary>
    /// Call this exactly once per frame, because each call counts one frame. The rate is refreshed
    /// only after more than a second has gathered, and until then fps stays 0.
    /// </summary>
    public static string updateFPSString()
    {
        ++frameCount;
        dt += Time.deltaTime;
        
        if (dt > 1.0f)
        {
            // For example, 61 frames over 1.02 s gives about 59.8, and dt then keeps the 0.02 s
            // left over for the next window.
            fps = (float)frameCount / dt;
            frameCount = 0;
            dt -= 1f;
        }
        
        // Application.targetFrameRate is -1 when no target is set, which shows here as -1.0.
        string strFPS = "Target FPS: " + Application.targetFrameRate.ToString("N1") + "| Current FPS: " + fps.ToString("N1");
        
        return strFPS;
    }
    
    /// <summary>
    /// Adds depthOffset to target's own widget and to every descendant widget, depth first, rather
    /// than setting it. Calling it twice shifts by twice the offset, and a negative offset lowers
    /// depths. Nodes without a UIWidget are passed through.
    /// </summary>
    public static void resetDepthOfAllChild(int depthOffset, Transform target)
    {
        UIWidget widget = target.GetComponent<UIWidget>();
        
        if(widget != null)
        {
            widget.depth += depthOffset;
        }
        
        for(int i = 0; i < target.childCount; ++i)
        {
            Transform child = target.GetChild(i);
            resetDepthOfAllChild(depthOffset, child);
        }
    }

    /// <summary>
    /// Instantiates targetPrefab under a parent layer and returns the new object. In battle the
    /// parent is UIAlert-Panel, falling back to UI Root. Otherwise it is the page manager's current
    /// content layer, falling back to UI Root.
    /// </summary>
    public static GameObject ShowPopUpPage(GameObject targetPrefab, bool inBattle = false)
    {
        Transform rootObj = null;
        if(inBattle)
        {
            GameObject panelObj = GameObject.Find("UIAlert-Panel");

            if (panelObj == null)
            {
                panelObj = GameObject.Find("UI Root");
            }

            rootObj = panelObj.transform;
        }
        else if (MainGameController.RunningGame.pageManager._currentDisplayConetentLayer != null)
        {
            rootObj = MainGameController.RunningGame.pageManager._currentDisplayConetentLayer.transform;
        }
        else
        {
            rootObj = GameObject.Find("UI Root").transform;
        }

        if (rootObj != null)
        {
            var obj = GameObject.Instantiate(targetPrefab);

            // Setting parent keeps the world transform, so scale and local position are reset
            // after it to put the popup at the parent's origin at unit scale.
            obj.transform.parent = rootObj;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;

            PopupPageContainer comp = obj.GetComponent<PopupPageContainer>();
            // Battle popups get render order 2000 through Utility.AddRenderOrder and are never
            // registered with the page manager.
            if (inBattle)
            {
                Utility.AddRenderOrder(obj, 2000, true);
            }

            // Outside battle, only prefabs carrying PopupPageContainer are handed to the page
            // manager.
            if (!inBattle && comp != null)
            {
                MainGameController.RunningGame.pageManager.addPopUpPage(comp);
            }

            return obj;
        }
        else
        {
            Utility.Trace("Camera not find");
            return null;
        }
    }    
}
