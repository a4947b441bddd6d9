/*
 * Code-behind for a list page that draws each item with LineCardItemCell and answers a tapped item
 * with an empty background task.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using zenteNix.ViewModels;
using zenteNix.Cells;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LineCardListView : BaseListView
    {

        public LineCardListView()
        {
            InitializeComponent();
            // Set after InitializeComponent, because ViewModelListView is created only when the
            // XAML loads.
            ViewModelListView.ItemTemplate = new DataTemplate(typeof(LineCardItemCell));
        }

        protected override Task OnTapped(BaseViewModel viewModel)
        {
            return Task.Run(() =>
            {
            });
        }

    }
}
