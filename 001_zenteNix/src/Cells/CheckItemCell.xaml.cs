/*
 * List cell whose visual layout is loaded from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells
{
	public partial class CheckItemCell : ViewCell
	{
		public CheckItemCell()
		{
			// Must run first so XAML-defined elements exist before use.
			InitializeComponent();
		}
	}
}
