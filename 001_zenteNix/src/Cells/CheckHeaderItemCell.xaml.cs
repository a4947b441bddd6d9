/*
 * A Xamarin.Forms list cell whose layout comes from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells
{
    public partial class CheckHeaderItemCell : ViewCell
    {
        public CheckHeaderItemCell()
        {
            // Builds the child views declared in XAML.
            InitializeComponent();
        }
    }
}
