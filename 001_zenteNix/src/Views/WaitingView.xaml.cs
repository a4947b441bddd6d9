/*
 * Code-behind for a waiting page whose content comes from compiled XAML; the constructor only
 * loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using zenteNix.Controllers;
using zenteNix.ViewModels;
using zenteNix.Cells;

namespace zenteNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WaitingView : BaseView
	{
		public WaitingView ()
		{
			InitializeComponent ();
		}
	}
}
