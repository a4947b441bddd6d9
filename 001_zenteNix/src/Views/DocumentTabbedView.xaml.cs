using System;
using System.Threading.Tasks;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;

namespace zenteNix.Views
{
    public partial class DocumentTabbedView
    {
        /// <summary>
        /// Hooks both tab buttons to their async handlers; this must follow InitializeComponent,
        /// which creates the buttons.
        /// </summary>
        public DocumentTabbedView()
        {
            InitializeComponent();
            _ButPdfView.SetOnTappedAsync(_ButPdfView_Clicked, 1);
            _ButPictureView.SetOnTappedAsync(_ButPictureView_Clicked, 1);
        }

        /// <summary>
        /// A direct cast, so reading this throws when the BindingContext is not a CheckViewModel.
        /// </summary>
        public CheckViewModel ViewModel => (CheckViewModel)BindingContext;

        // -----------------------------------------------------------------------------
        // Click sur l'onglet PDF
        // -----------------------------------------------------------------------------
        public async Task _ButPdfView_Clicked()
        {
            // Shows the PDF list tab and keeps the returned PdfListView as the current detail
            // view.
            ViewDetail = await ClickOnTabbedButton<PdfListView>(_StkTabBar, _GridDocumentTabbed, _ButPdfView, ViewModel.PdfList);
        }

        // -----------------------------------------------------------------------------
        // Clic sur l'onglet PHOTO
        // -----------------------------------------------------------------------------
        async Task _ButPictureView_Clicked()
        {
            // Same as the PDF tab, but with the picture list, so ViewDetail becomes a
            // PictureListView.
            ViewDetail = await ClickOnTabbedButton<PictureListView>(_StkTabBar, _GridDocumentTabbed, _ButPictureView, ViewModel.PicturesList);
        }
        
        public override async void OnPushing()
        {
            base.OnPushing();
            // The PDF tab opens by default on each push; being async void, this method passes no
            // exception back to its caller.
            await _ButPdfView_Clicked();
        }

        #region Interactions UI Téléphone / Tablette

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // On tablets only, when both binding contexts are BaseViewModel, the current page's
            // title becomes a breadcrumb: menu item "A" and view title "B" give "A > B".
            if (MainController.DeviceIdiom == TargetIdiom.Tablet)
                if (MainController.Instance.ViewController.CurrentPage != null)
                    if (MainController.Instance.ViewController.CurrentPage.BindingContext is BaseViewModel model
                        && BindingContext is BaseViewModel viewModel)
                        model.Title = MainController.Instance.MenuPage.MenuPageItemSelection.ItemName + " > " + viewModel.Title;
        }

        public override void OnPopped()
        {
            base.OnPopped();
            // On tablets, removes the breadcrumb by setting the current page's title back to just
            // the menu item name.
            if (MainController.DeviceIdiom == TargetIdiom.Tablet)
                if (MainController.Instance.ViewController.CurrentPage != null)
                    if (MainController.Instance.ViewController.CurrentPage.BindingContext is BaseViewModel model
                        && BindingContext is BaseViewModel)
                        model.Title = MainController.Instance.MenuPage.MenuPageItemSelection.ItemName;
        }

        #endregion
    }
}
