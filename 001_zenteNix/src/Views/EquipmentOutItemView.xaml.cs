/*
 * Code-behind for a reusable Xamarin.Forms view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentOutItemView : ContentView
    {
        public EquipmentOutItemView()
        {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
