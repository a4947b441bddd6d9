/*
 * Cell whose layout comes wholly from XAML loaded in the constructor.
 */
using zenteNix.Components;
using Xamarin.Forms;

namespace zenteNix.Cells
{
    public partial class SettingItemCell : ViewCell
    {
        public SettingItemCell()
        {
            InitializeComponent();
        }
    }
}
