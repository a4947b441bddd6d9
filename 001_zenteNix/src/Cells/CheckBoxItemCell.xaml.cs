/*
 * Code-behind for a list cell whose layout comes entirely from compiled XAML; the constructor only
 * loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using zenteNix.Controllers;
using zenteNix.Models;
using zenteNix.Views;

namespace zenteNix.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckBoxItemCell : ViewCell
	{
		public CheckBoxItemCell ()
		{
			InitializeComponent ();
		}
	}
}
