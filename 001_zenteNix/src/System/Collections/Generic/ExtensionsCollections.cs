/*
 * Adds each element of a sequence to any ICollection, one Add call per element, in order.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace System.Collections.Generic
{
    public static class ExtensionsCollections
    {
        public static void AddRange<T>(this ICollection<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                list.Add(item);
            }
        }
    }
}
