using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MvvmHelpers;

namespace solbeRel.Helpers
{
    /// <summary>
    /// Observable collection that adds a range of items with one notification.
    /// </summary>
    public class IrObservableCollection<T> : ObservableRangeCollection<T>
    {
        public IrObservableCollection()
        {
        }

        public IrObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Takes any sequence whose items are T (such as a List of a base type).
        /// </summary>
        public void AddRange(IEnumerable items)
        {
            base.AddRange(items.Cast<T>());
        }
    }
}
