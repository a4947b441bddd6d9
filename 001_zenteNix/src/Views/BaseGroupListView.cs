/*
 * Switches the inherited list view to grouped display, filling it from a Groups property.
 */
using Xamarin.Forms;

namespace zenteNix.Views
{
    public class BaseGroupListView : BaseListView
    {
        public BaseGroupListView()
        {
            ViewModelListView.IsGroupingEnabled = true;
            // With no Source set, Groups resolves against the list view's binding context.
            ViewModelListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("Groups"));
        }
    }
}
