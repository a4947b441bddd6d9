/*
 * List cell with no code-behind logic; XAML supplies its view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LineCardItemCell : ViewCell {

		public LineCardItemCell() {
			// Loads the compiled markup into this cell.
			InitializeComponent ();
		}
	}
}
