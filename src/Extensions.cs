using System;
using System.Collections.Generic;

/// <summary>
/// Collection helpers of the game, most called as extension methods (global namespace, so every
/// file sees them). First/Last without a default throw on an empty sequence, as LINQ's do.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Adds item unless the list already holds an equal one.
    /// </summary>
    public static void AddUnqiue<T>(this List<T> list, T item)
    {
        if (!list.Contains(item))
            list.Add(item);
    }

    /// <summary>
    /// Adds each item not yet in the list, in order; a null collection adds nothing.
    /// </summary>
    public static void AddUnqiue<T>(this List<T> list, IEnumerable<T> items)
    {
        if (items == null)
            return;
        foreach (T item in items)
        {
            if (!list.Contains(item))
                list.Add(item);
        }
    }

    /// <summary>
    /// The element at index, or defaultValue when the list is null or the index is out of range.
    /// </summary>
    public static T At<T>(this IList<T> list, int index, T defaultValue = default(T))
    {
        if (list == null || index < 0 || index >= list.Count)
            return defaultValue;
        return list[index];
    }

    /// <summary>
    /// The first element; throws on an empty sequence, as LINQ's First does.
    /// </summary>
    public static T First<T>(this IEnumerable<T> source)
    {
        foreach (T item in source)
            return item;
        throw new InvalidOperationException("Sequence contains no elements");
    }

    /// <summary>
    /// The first element, or defaultValue when the sequence is null or empty.
    /// </summary>
    public static T First<T>(this IEnumerable<T> source, T defaultValue)
    {
        if (source != null)
        {
            foreach (T item in source)
                return item;
        }
        return defaultValue;
    }

    /// <summary>
    /// The last element; throws on an empty list, as LINQ's Last does.
    /// </summary>
    public static T Last<T>(this IList<T> list)
    {
        if (list.Count == 0)
            throw new InvalidOperationException("Sequence contains no elements");
        return list[list.Count - 1];
    }

    /// <summary>
    /// The last element, or defaultValue when the list is null or empty.
    /// </summary>
    public static T Last<T>(this IList<T> list, T defaultValue)
    {
        if (list == null || list.Count == 0)
            return defaultValue;
        return list[list.Count - 1];
    }

    public static IEnumerable<T> ExceptNull<T>(this IEnumerable<T> source) where T : class
    {
        if (source == null)
            yield break;
        foreach (T item in source)
        {
            if (item != null)
                yield return item;
        }
    }

    /// <summary>
    /// Drops the elements past the first count: 5 elements with count 3 keep the first 3.
    /// </summary>
    public static void RemoveExcess<T>(this List<T> list, int count)
    {
        if (count < 0)
            count = 0;
        if (list.Count > count)
            list.RemoveRange(count, list.Count - count);
    }

    /// <summary>
    /// One child per element, picked by selector, in the same order.
    /// </summary>
    public static List<TChild> ListChildren<T, TChild>(this IEnumerable<T> source, Func<T, TChild> selector)
    {
        List<TChild> children = new List<TChild>();
        foreach (T item in source)
            children.Add(selector(item));
        return children;
    }

    /// <summary>
    /// The elements that pass predicate, lazily. Files that import no System.Linq call it on their
    /// lists; on a List it is the closer match, so it never clashes with LINQ's Where.
    /// </summary>
    public static IEnumerable<T> Where<T>(this List<T> source, Func<T, bool> predicate)
    {
        foreach (T item in source)
        {
            if (predicate(item))
                yield return item;
        }
    }

    /// <summary>
    /// The value of the first entry that passes predicate, or defaultValue when none does.
    /// </summary>
    public static TValue FindValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, Func<KeyValuePair<TKey, TValue>, bool> predicate, TValue defaultValue = default(TValue))
    {
        if (dict != null)
        {
            foreach (KeyValuePair<TKey, TValue> pair in dict)
            {
                if (predicate(pair))
                    return pair.Value;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Enqueues every item of the array in order.
    /// </summary>
    public static void Enqueue<T>(this Queue<T> queue, T[] items)
    {
        if (items == null)
            return;
        foreach (T item in items)
            queue.Enqueue(item);
    }

    /// <summary>
    /// True when some element passes predicate (LINQ's Any for files that import no System.Linq;
    /// on a List it is the closer match).
    /// </summary>
    public static bool Any<T>(this List<T> source, Func<T, bool> predicate)
    {
        foreach (T item in source)
        {
            if (predicate(item))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The key of the first entry in the dictionary's order, or defaultValue when it is null or empty.
    /// </summary>
    public static TKey FirstKey<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey defaultValue = default(TKey))
    {
        if (dict != null)
        {
            foreach (KeyValuePair<TKey, TValue> pair in dict)
                return pair.Key;
        }
        return defaultValue;
    }

    /// <summary>
    /// The value of the first entry in the dictionary's order, or defaultValue when it is null or empty.
    /// </summary>
    public static TValue FirstValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TValue defaultValue = default(TValue))
    {
        if (dict != null)
        {
            foreach (KeyValuePair<TKey, TValue> pair in dict)
                return pair.Value;
        }
        return defaultValue;
    }
}
