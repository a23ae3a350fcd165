using UnityEngine;

/// <summary>
/// Transform helpers of the game, called as extension methods.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Puts the transform back at its parent's origin: local position zero, no rotation, scale one.
    /// Called right after a new object is parented.
    /// </summary>
    public static void Reset(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    /// <summary>
    /// Follows path one name at a time, each looked for among all descendants of the previous step,
    /// inactive ones included, and returns the T on the last one. Null when a step is missing.
    /// For example ("title", "CHI") finds the "CHI" object under the "title" object.
    /// </summary>
    public static T FindHiddenComponent<T>(this Transform t, params string[] path) where T : Component
    {
        Transform current = t;
        foreach (string name in path)
        {
            current = FindDescendant(current, name);
            if (current == null)
                return null;
        }
        return current.GetComponent<T>();
    }

    /// <summary>
    /// The first descendant named name, breadth first, inactive ones included.
    /// </summary>
    static Transform FindDescendant(Transform root, string name)
    {
        var queue = new System.Collections.Generic.Queue<Transform>();
        queue.Enqueue(root);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.name == name)
                    return child;
                queue.Enqueue(child);
            }
        }
        return null;
    }
}
