using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public static class EnumerableExtensions
    {

        /// <summary>
        /// Returns the elements of a sequence whose key has not appeared before.
        /// </summary>
        /// <typeparam name="TSource">
        ///     The type of the elements of the source list.
        /// </typeparam>
        /// <typeparam name="TKey">
        ///     The type of the key used to tell elements apart.
        /// </typeparam>
        /// <param name="source">The IEnumerable{T} to return the distinct elements from.</param>
        /// <param name="keySelector">Selects the key of an element.</param>
        /// <returns>    
        ///     A sequence with only the distinct elements.     
        /// </returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source,
                                                                     System.Func<TSource, TKey> keySelector)
        {
            // Only the first element per key is kept, so callers must order the sequence first if
            // a particular element (such as the newest) should win.
            var seenKeys = new HashSet<TKey>();

            // Deferred: nothing runs until the result is enumerated, and each enumeration starts
            // with an empty key set.
            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a key already seen, which skips later duplicates;
                // keys are compared with the default equality comparer.
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
            }
        }

    }
}
