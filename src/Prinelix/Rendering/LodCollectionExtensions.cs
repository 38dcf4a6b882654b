// The rendering code's list helper: appending a sequence to any IList (a lod group's lods).
using System.Collections.Generic;

namespace Prinelix.Rendering
{
    public static class LodCollectionExtensions
    {
        /// <summary>
        /// Adds the items in order at the end of the list.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (items == null)
                return;

            foreach (T item in items)
            {
                list.Add(item);
            }
        }
    }
}
