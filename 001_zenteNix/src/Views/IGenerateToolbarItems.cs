using System.Collections.Generic;
using Xamarin.Forms;

namespace zenteNix.Views
{
    /// <summary>
    /// A page's content that supplies the page's toolbar items.
    /// </summary>
    public interface IGenerateToolbarItems
    {
        List<ToolbarItem> GenerateToolbarItems();
    }
}
