/*
 * Sets up a page that shows items in a grouped list, with custom cells for group headers and for
 * rows, and offers a toolbar that holds only a back button.
 */
using zenteNix.Cells;
using zenteNix.Controllers;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    public partial class OutObjectsListView : BaseView, IGenerateToolbarItems
    {

        public OutObjectsListView()
        {
            InitializeComponent();

            _OutObjectsList.ViewModelListView.ItemTapped += _OutObjectsList_Clicked;

            // Group headers are drawn with OutItemHeaderItemCell and item rows with
            // OutItemItemCell; each template is built from the cell type.
            _OutObjectsList.ViewModelListView.GroupHeaderTemplate = new DataTemplate(typeof(OutItemHeaderItemCell));
            _OutObjectsList.ViewModelListView.ItemTemplate = new DataTemplate(typeof(OutItemItemCell));

            Title = " ITEMS";
        }

        void _OutObjectsList_Clicked(object sender, ItemTappedEventArgs e)
        {
            
        }

        public List<ToolbarItem> GenerateToolbarItems()
        {
            var items = new List<ToolbarItem>();
            // The back item comes from the shared ViewController and is placed in the primary
            // toolbar area.
            items.Add(MainController.Instance.ViewController.GenerateBackToolbarItem(ToolbarItemOrder.Primary));

            return items;
        }
    }
}
