/*
 * List cell whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OutItemHeaderItemCell : ViewCell
	{
		public OutItemHeaderItemCell ()
		{
			// Builds the XAML-defined view tree.
			InitializeComponent ();
		}
	}
}
