/*
 * Keeps, for each added key selector, a lookup from key to the items having that key. Every lookup
 * is rebuilt from the whole collection whenever the collection changes, so FindValue can answer by
 * key without scanning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace zenteNix.Helpers
{
    /// <summary>
    /// Observable collection with lookup indexes, rebuilt on every change. Indexes are kept by
    /// key type: FindValue uses the index of its TKey and scans with keySelector when there is none.
    /// </summary>
    public class FastCollection<T> : ObservableCollection<T>
    {
        #region Fields

        private readonly Dictionary<Type, Func<T, object>> _KeySelectors = new Dictionary<Type, Func<T, object>>();
        private Dictionary<Type, ILookup<object, T>> _Indexes = new Dictionary<Type, ILookup<object, T>>();

        #endregion

        #region Constructor

        public FastCollection(IEnumerable<T> items) : base(items)
        {
        }

        #endregion

        #region Methods

        public void AddIndex<TKey>(Func<T, TKey> keySelector)
        {
            // The selector is wrapped to return object, so selectors of any key type share one
            // dictionary. A second selector with the same TKey replaces the first.
            _KeySelectors[typeof(TKey)] = item => keySelector(item);
            BuildIndexes();
        }

        public IEnumerable<T> FindValue<TKey>(Func<T, TKey> keySelector, TKey value)
        {
            // The index is chosen by TKey alone, and when one exists the keySelector argument is
            // not used. Example: after AddIndex(x => x.Id) over Ids 1, 2, 2, FindValue(x => x.Id,
            // 2) returns both items with Id 2, and a missing key such as 5 gives an empty
            // sequence.
            if (_Indexes.TryGetValue(typeof(TKey), out ILookup<object, T> index))
            {
                return index[value];
            }
            return this.Where(item => Equals(keySelector(item), value));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Indexes are rebuilt before the event is raised, so CollectionChanged handlers
            // already see indexes that match the items.
            BuildIndexes();
            base.OnCollectionChanged(e);
        }

        private void BuildIndexes()
        {
            _Indexes = _KeySelectors.ToDictionary(selector => selector.Key, selector => this.ToLookup(selector.Value));
        }

        #endregion
    }
}
