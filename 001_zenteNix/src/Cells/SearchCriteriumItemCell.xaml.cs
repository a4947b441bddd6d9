/*
 * Cell whose layout and bindings come wholly from XAML loaded by InitializeComponent.
 */
using zenteNix.Components;
using zenteNix.Helpers;
using Xamarin.Forms;

namespace zenteNix.Cells
{
    public partial class SearchCriteriumItemCell : ViewCell
    {
        public SearchCriteriumItemCell()
        {
            InitializeComponent();
        }
    }

}
