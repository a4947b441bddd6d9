/*
 * Exposes solbeRel's IrObservableCollection in zenteNix.Helpers, passing both constructors
 * straight to the base class and adding no members.
 */
using System.Collections.Generic;

namespace zenteNix.Helpers
{
    /// <summary>
    /// solbeRel.Helpers.IrObservableCollection under the app's namespace.
    /// </summary>
    public class IrObservableCollection<T> : solbeRel.Helpers.IrObservableCollection<T>
    {
        public IrObservableCollection()
        {
        }

        public IrObservableCollection(IEnumerable<T> items) : base(items)
        {
        }
    }
}
