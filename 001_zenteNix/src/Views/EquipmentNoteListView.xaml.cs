/*
 * Builds the equipment note list page by loading its XAML and rendering each row with an equipment
 * note cell; tapping a row runs an empty background task.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using zenteNix.ViewModels;
using zenteNix.Models;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentNoteListView: BaseListView
    {

        public EquipmentNoteListView()
        {
            InitializeComponent();

            // The template is a type, so the list creates a new cell for each row it shows.
            ViewModelListView.ItemTemplate = new DataTemplate(typeof(Cells.EquipmentNoteItemCell));
        }


        protected override Task OnTapped(BaseViewModel viewModel)
        {
            return Task.Run(() => {
            });

        }
    }
}
