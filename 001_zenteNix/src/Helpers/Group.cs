using System.Collections.Generic;
using MvvmHelpers;

namespace zenteNix.Helpers
{
    /// <summary>
    /// Items sharing a Key.
    /// </summary>
    public class Group<TKey, T> : Grouping<TKey, T>
    {
        public Group(TKey key, IEnumerable<T> items) : base(key, items)
        {
        }
    }
}
