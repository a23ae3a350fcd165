// Stand-in for iTween: ValueTo runs as a component on the target, advances with the frame loop and sends onupdate/oncomplete messages.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float from, to, time = 1f, delay, elapsed;
    string ease = "easeoutexpo", onUpdate, onComplete;
    GameObject updateTarget, completeTarget;
    object completeParams;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        for (int i = 0; i < args.Length - 1; i += 2) h.Add(args[i], args[i + 1]);
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        var t = target.AddComponent<iTween>();
        // Only numbers are read here. iTween's ValueTo also tweens Vector2, Vector3, Color and
        // Rect values, and in this stub those make Convert.ToSingle throw.
        t.from = Convert.ToSingle(args["from"]);
        t.to = Convert.ToSingle(args["to"]);
        if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
        else if (args.Contains("speed")) t.time = Math.Abs(t.to - t.from) / Convert.ToSingle(args["speed"]);
        if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.Contains("easetype")) t.ease = args["easetype"].ToString().ToLowerInvariant();
        else if (args.Contains("easeType")) t.ease = args["easeType"].ToString().ToLowerInvariant();
        t.onUpdate = args["onupdate"] as string;
        t.onComplete = args["oncomplete"] as string;
        t.updateTarget = args["onupdatetarget"] as GameObject ?? target;
        t.completeTarget = args["oncompletetarget"] as GameObject ?? target;
        t.completeParams = args["oncompleteparams"];
    }

    void Update()
    {
        if (delay > 0) { delay -= Time.deltaTime; if (delay > 0) return; }
        elapsed += Time.deltaTime;
        float p = time <= 0 ? 1f : Mathf.Clamp01(elapsed / time);
        if (onUpdate != null && updateTarget != null)
            updateTarget.SendMessage(onUpdate, Ease(ease, from, to, p), SendMessageOptions.DontRequireReceiver);
        if (p < 1f) return;
        if (onComplete != null && completeTarget != null)
            completeTarget.SendMessage(onComplete, completeParams, SendMessageOptions.DontRequireReceiver);
        Destroy(this);
    }

    static float Ease(string name, float a, float b, float t)
    {
        float c = b - a;
        switch (name)
        {
            case "linear": return a + c * t;
            case "easeinsine": return -c * Mathf.Cos(t * Mathf.PI / 2) + c + a;
            case "easeoutsine": return c * Mathf.Sin(t * Mathf.PI / 2) + a;
            case "easeinoutsine": return -c / 2 * (Mathf.Cos(Mathf.PI * t) - 1) + a;
            case "easeinquad": return c * t * t + a;
            case "easeoutquad": return -c * t * (t - 2) + a;
            // Any other ease name, such as easeinoutquad or spring, falls back to easeOutExpo
            // here, whereas iTween gives each name its own curve.
            default: return t >= 1f ? b : c * (-Mathf.Pow(2, -10 * t) + 1) + a;
        }
    }
}
