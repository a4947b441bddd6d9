using zenteNix.Components;
using Xamarin.Forms;

namespace zenteNix.Cells
{
    public partial class SearchFilterItemCell : ViewCell
    {
        public SearchFilterItemCell()
        {
            // The XAML gives NorsarixInput fixed strings for Property and Title.
            InitializeComponent();
        }
    }
}
