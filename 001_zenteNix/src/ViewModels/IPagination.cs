using System.Collections.Generic;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Paging and sorting state that the SQL builder reads: LIMIT, OFFSET and ORDER BY.
    /// </summary>
    public interface IPagination
    {
        int NbItemToLoad { get; set; }

        int Offset { get; }

        List<SortFieldViewModel> SortFields { get; }

        /// <summary>
        /// The sort fields used by the last query, keyed by field.
        /// </summary>
        Dictionary<string, SortFieldViewModel> CurrentSortFields { get; set; }
    }
}
