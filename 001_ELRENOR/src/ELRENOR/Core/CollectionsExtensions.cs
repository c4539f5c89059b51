using System.Collections.Generic;

namespace ELRENOR.Core
{
    public static class CollectionsExtensions
    {
        /// <summary>
        /// The element at index wrapped into the list's range, negative indexes included: with 3
        /// elements, 4 gives element 1 and -1 gives element 2. An empty list throws.
        /// </summary>
        public static T Modulo<T>(this IList<T> list, int index)
        {
            int count = list.Count;
            int wrapped = index % count;
            if (wrapped < 0)
            {
                wrapped += count;
            }
            return list[wrapped];
        }

        /// <summary>
        /// One element picked at random, each with the same chance. An empty list throws.
        /// </summary>
        public static T GetElementAtRandomIndex<T>(this IList<T> list)
        {
            // Integer Random.Range excludes its upper bound.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// True when index is a valid index of the list, from 0 to Count - 1.
        /// </summary>
        public static bool InRange<T>(this IList<T> list, int index)
        {
            return index >= 0 && index < list.Count;
        }
    }
}
