/*
 * List of line cards limited to one equipment number, with quick search on designation and value.
 */
using zenteNix.Components;
using zenteNix.ViewModels;

namespace zenteNix.ViewModels
{
    public class LineCardListViewModel : BaseListViewModel<LineCardViewModel>
    {
        public LineCardListViewModel(int? equipmentNumber)
        {
            QuickFilter.AddFields("EquipmentDesignation", "EquipmentValue");

            // A null number becomes -1, so the Equals filter matches only cards stored with -1.
            if (!equipmentNumber.HasValue)
                equipmentNumber = -1;

            SearchFilters.Default.CriteriumList["EquipmentNumber"].Value = equipmentNumber;
            SearchFilters.Default.CriteriumList["EquipmentNumber"].Operator = eTypeOperator.Equals;
        }
    }
}
