/*
 * Cell that builds its displayed view in code whenever its binding context changes. It uses the
 * SearchCriteriumOrSortViewModel to show either an input for the criterium or a toggleable input
 * for the sort field, replacing View.
 */
using zenteNix.Components;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using Xamarin.Forms;

namespace zenteNix.Cells
{
    public partial class SearchCriteriumOrSortItemCell : ViewCell
    {
        public SearchCriteriumOrSortItemCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // The cast throws InvalidCastException for any other context type; a null context
                // leaves View as it was.
                var vm = (SearchCriteriumOrSortViewModel)BindingContext;

                if (vm.Criterium != null)
                {
                    var criteriumInput = new SearchCriteriumInput
                    {
                        BindingContext = vm.Criterium,
                    };
                    View = criteriumInput;
                }

                // Checked after the criterium, so when both are set the sort input replaces the
                // criterium input.
                if (vm.SortField != null)
                {
                    var sortInput = new NorsarixInput
                    {
                    };

                    sortInput.SetBinding(NorsarixInput.TitleProperty, "Field");
                    sortInput.SetBinding(NorsarixInput.ImageSourceProperty, "SortOrderIcon");

                    Tools.SetOnTappedBackColor(sortInput, () => {
                        // Reads vm.SortField when invoked, flipping ASC and DESC; any other value
                        // stays unchanged.
                        switch (vm.SortField.SortWay)
                        {
                            case eSort.ASC:
                                vm.SortField.SortWay = eSort.DESC;
                                break;
                            case eSort.DESC:
                                vm.SortField.SortWay = eSort.ASC;
                                break;
                            default:
                                break;
                        }
                    });

                    // The Field and SortOrderIcon bindings resolve against the sort field, not the
                    // view model.
                    sortInput.BindingContext = vm.SortField;

                    View = sortInput;
                }
            }
        }
    }
}
