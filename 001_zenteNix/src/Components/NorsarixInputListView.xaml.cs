/*
 * Shows a list of view models for picking a value into the assigned NorsarixInput. Tapping an
 * existing item either marks it selected or pops the detail view, and new items go to the base
 * handling. When a detail form saves, its binding context is written into the input's property.
 */
using zenteNix.Cells;
using zenteNix.Controllers;
using zenteNix.ViewModels;
using zenteNix.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NorsarixInputListView : BaseListView
    {
        private bool _MultipleSelection;

        public NorsarixInput NorsarixInput { get; set; }

        public bool MultipleSelection
        {
            get
            {
                return _MultipleSelection;
            }
            set
            {
                // The field is stored first because the check below reads the property. Each set
                // swaps the row template between checkbox and default cells.
                _MultipleSelection = value;

                if (MultipleSelection)
                    ViewModelListView.ItemTemplate = new DataTemplate(typeof(CheckBoxItemCell));
                else
                    ViewModelListView.ItemTemplate = new DataTemplate(typeof(DefaultItemCell));
            }
        }

        public NorsarixInputListView()
        {
            InitializeComponent();

            // This runs after InitializeComponent, since ViewModelListView exists only once the
            // XAML loads.
            this.ViewModelListView.ItemTemplate = new DataTemplate(typeof(DefaultItemCell));
            this.AllowBack = true;
        }

        protected async override Task OnTapped(BaseViewModel viewModel)
        {
            if(!viewModel.IsNew)
            {
                if (MultipleSelection)
                    viewModel.IsSelected = true;
                else
                    await MainController.Instance.DeviceController.PopDetailView();
            }
            else
            {
                await base.OnTapped(viewModel);
            }
        }

        protected async override void viewDetail_Saved(BaseValidationView sender)
        {
            try
            {
                base.viewDetail_Saved(sender);

                // If the saved form does not pop itself, it is popped here before the value is
                // written, and one more pop follows the write.
                if (!sender.PopOnSave)
                    await MainController.Instance.DeviceController.PopDetailView();

                NorsarixInput.BindingContext.SetPropertyValue(NorsarixInput.Property, sender.BindingContext);

                await MainController.Instance.DeviceController.PopDetailView();
            }
            catch (Exception ex)
            {
                // Errors, including a null NorsarixInput, are shown as a toast instead of leaving
                // this async void handler.
                ex.ShowToast(true);
            }
        }

        public override void SetBindingSelectedItem()
        {
        }
    }
}
