/*
 * Code-behind for a list cell whose visual layout is defined in XAML.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace zenteNix.Cells
{
    public partial class PdfItemCell : ViewCell
    {
        public PdfItemCell()
        {
            // Builds the cell's views from its paired XAML markup.
            InitializeComponent();

        }
    }
}
