/*
 * Lists the mat_txt notes of one equipment: the default search is narrowed to a single equipment
 * number, and each row is an EquipmentNoteViewModel.
 */
using zenteNix.Components;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// The text notes (mat_txt) of one equipment number.
    /// </summary>
    public class EquipmentNoteListViewModel : BaseListViewModel<EquipmentNoteViewModel>
    {
        public EquipmentNoteListViewModel(int equipmentNumber)
        {
            // The criterion is looked up by the name of EquipmentNoteViewModel.EquipmentNumber and
            // set to an exact match on the given number.
            SearchFilters.Default.CriteriumList["EquipmentNumber"].Value = equipmentNumber;
            SearchFilters.Default.CriteriumList["EquipmentNumber"].Operator = eTypeOperator.Equals;
        }
    }

    public class EquipmentNoteViewModel : BaseViewModel<mat_txt>
    {
        [Input(table: "mat_txt", column: "mtxt_nummat")]
        public int EquipmentNumber { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "mat_txt", column: "mtxt_code")]
        public string EquipmentCode { get => GetInputValue(); set => SetInputValue(value); }

        [Input(table: "mat_txt", column: "mtxt_comment")]
        public string EquipmentComment { get => GetInputValue(); set => SetInputValue(value); }
    }
}
