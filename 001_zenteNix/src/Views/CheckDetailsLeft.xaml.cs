/*
 * Opens the device map at the customer's address when the address area is tapped, using
 * coordinates from the bound CheckViewModel's contract.
 */
using zenteNix.Helpers;
using zenteNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckDetailsLeft : BaseView
    {
        public CheckDetailsLeft()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates _StackAddress.
            _StackAddress.SetOnTapped(_Address_Clicked, 1);
        }

        void _Address_Clicked()
        {
            // A missing address, or a latitude or longitude of exactly 0, counts as no location,
            // so the tap does nothing.
            if (BindingContext is CheckViewModel vm
                && vm.Contract?.CustomerAddress != null
                && vm.Contract.CustomerAddress.Lat != 0
                && vm.Contract.CustomerAddress.Long != 0)
            {
                var lat = vm.Contract.CustomerAddress.Lat;
                var lon = vm.Contract.CustomerAddress.Long;
                solbeRel.DependencyServices.PlatformServices.Get<solbeRel.DependencyServices.IDS_Tools>().OpenMap(lat, lon);
            }
        }
    }
}
