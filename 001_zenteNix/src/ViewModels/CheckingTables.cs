/*
 * Caches one CheckingTableViewModel per table id, creating and loading it on the first request.
 */
using System.Collections.Generic;
using zenteNix.Models;
using zenteNix.Helpers;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// CheckingTables
    /// </summary>
    public class CheckingTables
    {
        private Dictionary<string, CheckingTableViewModel> _DicoCheckingTable;

        /// <summary>
        /// CheckingTables
        /// </summary>
        public CheckingTables(): base()
        {
            _DicoCheckingTable = new Dictionary<string, CheckingTableViewModel>();
        }

        /// <summary>
        /// CheckingTables
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CheckingTableViewModel this[string id]
        {
            get
            {
                CheckingTableViewModel result;
                // A missing id builds the table, which reads its data in its constructor, and then
                // stores it. Later requests for the same id reuse that table without reading
                // again. A null id throws from the dictionary.
                if (!_DicoCheckingTable.TryGetValue(id, out result))
                {
                    result = new CheckingTableViewModel(id);
                    _DicoCheckingTable.Add(id, result);
                }
                return result;
            }
        }

        /// <summary>
        /// ClearCache
        /// </summary>
        public void ClearCache()
        {
            // After clearing, each id is loaded afresh on its next request.
            _DicoCheckingTable.Clear();
        }
    }
}
