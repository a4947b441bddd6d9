/*
 * Text-only list cell whose layout lives in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DefaultItemCell : TextCell {

		public DefaultItemCell() {
			// Builds the markup compiled at build time.
			InitializeComponent ();
		}
	}
}
