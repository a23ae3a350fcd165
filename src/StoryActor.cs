using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A portrait on the story stage. Makeup loads the character's picture by its frontend name; Entry
/// plays the in-effects (StoryPlayer.prefabInEffects) and, when it enters from another stand,
/// slides over from there; Leave plays the out-effects and hides it; NextStep lights the speaker
/// and dims the others.
/// </summary>
public class StoryActor : StoryRider
{
    public string id = string.Empty;

    public StoryPlayer.Stand stand;

    public StoryPlayer.Stand entrySide;

    public UIWidget widget;

    public UITexture body;

    /// <summary>White silhouette drawn over the body for flash effects.</summary>
    public UITexture white;

    public ImageFromFile loader;

    public List<int> inEffect = new List<int>();

    public List<int> outEffect = new List<int>();

    public string portraitFormat = "/story/actors/{0}";

    public float moveTime = 0.3f;

    /// <summary>Tint of an actor that is not speaking.</summary>
    public Color dimColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    StoryPlayer Player
    {
        get { return GetComponentInParent<StoryPlayer>(); }
    }

    public void Makeup(string frontendName)
    {
        string path = string.Format(portraitFormat, frontendName);
        if (loader.filePath != path || !loader.HasImage)
        {
            loader.LoadTex(path);
        }
        Texture tex = loader.GetComponent<UITexture>().mainTexture;
        body.mainTexture = tex;
        white.mainTexture = tex;
        white.alpha = 0f;
    }

    IEnumerator PlayEffects(List<GameObject> prefabs, List<int> ids, bool quick)
    {
        foreach (int i in ids)
        {
            if (prefabs == null || i < 0 || i >= prefabs.Count || prefabs[i] == null) continue;
            foreach (StoryTween t in RideEffect(prefabs, i).GetComponents<StoryTween>())
            {
                t.PlayForward();
                if (quick) t.QuickFinish();
            }
        }
        yield return WaitEffects();
    }

    IEnumerator Fade(float to, float time)
    {
        float from = widget.alpha;
        float s = Time.time;
        while (Time.time - s < time)
        {
            widget.alpha = Mathf.Lerp(from, to, (Time.time - s) / time);
            yield return null;
        }
        widget.alpha = to;
    }

    public IEnumerator Entry(bool quick)
    {
        StoryPlayer player = Player;
        Vector3 end = transform.localPosition;
        if (player != null && entrySide != stand && !quick)
        {
            Transform from = player.GetStand(entrySide);
            Vector3 start = transform.parent != null ? transform.parent.InverseTransformPoint(from.position) : from.position;
            float s = Time.time;
            while (Time.time - s < moveTime)
            {
                float t = (Time.time - s) / moveTime;
                transform.localPosition = Vector3.Lerp(start, end, t);
                widget.alpha = Mathf.Max(widget.alpha, t);
                yield return null;
            }
            transform.localPosition = end;
        }
        yield return PlayEffects(player != null ? player.prefabInEffects : null, inEffect, quick);
        LeaveEffect();
        if (quick)
        {
            widget.alpha = 1f;
        }
        else if (widget.alpha < 1f)
        {
            yield return Fade(1f, moveTime);
        }
    }

    public IEnumerator Leave()
    {
        StoryPlayer player = Player;
        yield return PlayEffects(player != null ? player.prefabOutEffects : null, outEffect, false);
        LeaveEffect();
        yield return Fade(0f, moveTime);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// After delay: the actor leaves when leave is set, else it is lit when it is on the speaking
    /// stand (focus) and dimmed when not.
    /// </summary>
    public IEnumerator NextStep(bool focus, bool leave, float delay)
    {
        if (delay > 0f) yield return new WaitForSeconds(delay);
        if (leave)
        {
            yield return Leave();
            yield break;
        }
        body.color = focus ? Color.white : dimColor;
    }
}
