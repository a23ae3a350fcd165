/*
 * Adds two IEnumerable helpers: a ForEach that runs an action on each item, and a float average.
 */
using System;
using System.Collections.Generic;

namespace TORVATRA.Unity.Utils
{
    /// <summary>
    /// IEnumerableの拡張メソッド
    /// </summary>
    static class Extensions
    {
        public static void ForEach<TSource>(this IEnumerable<TSource> enumerable, Action<TSource> action)
        {
            // Only enumerable is checked. An empty sequence never calls action.
            if (enumerable == null)
            {
                throw new ArgumentNullException("enumerable");
            }

            foreach (TSource item in enumerable)
            {
                action(item);
            }
        }

        public static float FloatAverage(this IEnumerable<float> enumerable)
        {
            if(enumerable == null)
            {
                throw new ArgumentNullException("enumerable");
            }

            float sum = 0;
            int count = 0;

            foreach(var item in enumerable)
            {
                sum += item;
                count++;
            }

            // An empty sequence gives 0f/0, which is NaN, and no exception. For example, {1, 2, 4}
            // sums to 7 and returns 7/3, about 2.33.
            return sum / count;
        }
    }
}
