using System.Collections.Generic;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Both methods walk the whole sequence, so they are O(n) and consume it; a sequence that can
    /// be read only once is used up.
    /// </summary>
    public static class EnumeratorHelper
    {
        /// <summary>
        /// Counts the elements in an IEnumerable.
        /// We use type T here for the type of the elements in the list, since they can differ and the compilator will be confused otherwise (int infers to Object, string to string, ... every type
        /// can be applied)
        /// </summary>
        /// <typeparam name="T">Type of the Objects</typeparam>
        /// <param name="enumerable">Object with IEnumerable extension (like List).</param>
        /// <returns>How many objects are in here.</returns>
        public static int Count<T>(IEnumerable<T> enumerable)
        {
            var count = 0;
            using (var enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Same as Count but unsigned; it wraps around after uint.MaxValue instead of going
        /// negative.
        /// </summary>
        public static uint UCount<T>(IEnumerable<T> enumerable)
        {
            uint count = 0;
            using (var enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    count++;
                }
            }

            return count;
        }
    }
}
