/*
 * Code-behind for a view whose constructor only builds its XAML-declared content.
 */
using zenteNix.Components;

namespace zenteNix.Views
{
    public partial class EquipmentDetailView : BaseView
    {
        public EquipmentDetailView()
        {
            InitializeComponent();
        }
    }
}
