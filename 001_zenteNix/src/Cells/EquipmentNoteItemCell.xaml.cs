/*
 * Custom list cell whose whole view is declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class EquipmentNoteItemCell : ViewCell {

		public EquipmentNoteItemCell() {
			// Creates that XAML-defined view when the cell is constructed.
			InitializeComponent ();
		}
	}
}
