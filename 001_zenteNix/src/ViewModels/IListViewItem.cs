using Xamarin.Forms;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// List row whose background shows whether it is the selected item.
    /// </summary>
    public interface IListViewItem
    {
        Color ItemBackgroundColor { get; set; }
    }
}
