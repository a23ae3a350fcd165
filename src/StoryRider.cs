using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of the story scene (background, dialog, message, actor) that effects can carry: riding
/// an effect nests this object inside an instance of the effect prefab, so the effect's tweens
/// move, scale or fade it. LeaveEffect steps off again and keeps the world position.
/// </summary>
public class StoryRider : MonoBehaviour
{
    /// <summary>The innermost effect this object rides on, or null.</summary>
    public StoryTween carrier;

    /// <summary>The effect prefabs last handed to Ride.</summary>
    protected List<GameObject> effectPrefabs;

    private readonly List<StoryTween> carriers = new List<StoryTween>();

    /// <summary>The effect prefabs to use when no Ride has handed any.</summary>
    protected virtual List<GameObject> DefaultEffects()
    {
        StoryPlayer player = GetComponentInParent<StoryPlayer>();
        return player != null ? player.prefabEffects : null;
    }

    public StoryTween RideEffect(int id)
    {
        return RideEffect(effectPrefabs ?? DefaultEffects(), id);
    }

    /// <summary>
    /// Rides a new instance of prefabs[id]; an id with no prefab gives a bare effect that does
    /// nothing, so the caller always gets a tween.
    /// </summary>
    public StoryTween RideEffect(List<GameObject> prefabs, int id)
    {
        GameObject prefab = (prefabs != null && id >= 0 && id < prefabs.Count) ? prefabs[id] : null;
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("Effect" + id);
        Transform parent = transform.parent;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = transform.localPosition;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = gameObject.layer;
        transform.SetParent(go.transform, false);
        transform.localPosition = Vector3.zero;

        StoryTween tween = go.GetComponent<StoryTween>();
        if (tween == null)
        {
            tween = go.AddComponent<StoryTween>();
            tween.duration = 0f;
        }
        foreach (StoryTween t in go.GetComponents<StoryTween>())
        {
            t.rider = this;
            OnBoard(t);
        }
        carrier = tween;
        carriers.Add(tween);
        return tween;
    }

    /// <summary>Called for each tween of an effect this object has just boarded.</summary>
    protected virtual void OnBoard(StoryTween tween)
    {
    }

    /// <summary>
    /// Rides every listed effect that has a prefab and plays it; ends when they have all played.
    /// </summary>
    public virtual IEnumerator Ride(List<GameObject> prefabs, List<int> effects)
    {
        effectPrefabs = prefabs;
        float end = Time.time;
        foreach (int id in effects)
        {
            if (prefabs == null || id < 0 || id >= prefabs.Count || prefabs[id] == null) continue;
            StoryTween tween = RideEffect(prefabs, id);
            foreach (StoryTween t in tween.GetComponents<StoryTween>())
            {
                t.PlayForward();
                end = Mathf.Max(end, Time.time + t.Length);
            }
        }
        while (Time.time < end) yield return null;
    }

    /// <summary>Waits until every effect this object rides on has stopped playing.</summary>
    protected IEnumerator WaitEffects()
    {
        bool playing = true;
        while (playing)
        {
            playing = false;
            foreach (StoryTween c in carriers)
            {
                if (c != null && c.isPlaying) playing = true;
            }
            if (playing) yield return null;
        }
    }

    /// <summary>
    /// Steps off every effect: the object goes back under the outermost carrier's parent at the
    /// same world position, and the carriers are destroyed.
    /// </summary>
    public void LeaveEffect()
    {
        Transform outer = null;
        foreach (StoryTween c in carriers)
        {
            if (c != null && transform.IsChildOf(c.transform))
            {
                if (outer == null || outer.IsChildOf(c.transform)) outer = c.transform;
            }
        }
        if (outer != null)
        {
            transform.SetParent(outer.parent, true);
        }
        foreach (StoryTween c in carriers)
        {
            if (c != null) Destroy(c.gameObject);
        }
        carriers.Clear();
        carrier = null;
    }
}
