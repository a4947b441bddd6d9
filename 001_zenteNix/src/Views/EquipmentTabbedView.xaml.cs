/*
 * Shows one equipment record as a tabbed screen that swaps a details view, a line-card list and a
 * notes list in and out of one grid. Each tab handler passes the tab bar, the grid, the tapped
 * button and a view model to ClickOnTabbedButton, then stores the returned view in ViewDetail.
 * Pushing the screen opens the details tab first. On tablets, the current page's title shows the
 * selected menu item name plus this view's title, and popping the screen sets it back to the menu
 * item name alone.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;

namespace zenteNix.Views
{
    public partial class EquipmentTabbedView : BaseTabbedView
    {
        /// <summary>
        /// A direct cast, so reading this throws InvalidCastException if the binding context is
        /// anything other than a CheckViewModel.
        /// </summary>
        public CheckViewModel ViewModel => (CheckViewModel)BindingContext;

        #region Methods

        /// <summary>
        /// Class constructor
        /// </summary>
        public EquipmentTabbedView()
        {
            InitializeComponent();

            Tools.SetOnTappedAsync(_butStockEquDetailsView, _butStockEquDetailsView_Clicked, 1);
            Tools.SetOnTappedAsync(_butStockEquLineCardView, _butStockEquLineCardView_Clicked, 1);
            Tools.SetOnTappedAsync(_butStockEquNotes, _butStockEquNotes_Clicked, 1);
        }

        public async Task _butStockEquDetailsView_Clicked()
        {
            // Unlike the other tabs, the details tab gets the whole CheckViewModel rather than a
            // child of Equipment.
            ViewDetail = await ClickOnTabbedButton<EquipmentDetailView>(_stkTabBar, _GridStockEquTabbed, _butStockEquDetailsView, ViewModel);
        }

        async Task _butStockEquLineCardView_Clicked()
        {
            // If Equipment is null, a null view model is passed to the tab.
            ViewDetail = await ClickOnTabbedButton<LineCardListView>(
                                _stkTabBar, _GridStockEquTabbed, _butStockEquLineCardView, ViewModel.Equipment?.LineCardListViewModel);
        }

        async Task _butStockEquNotes_Clicked()
        {
            ViewDetail = await ClickOnTabbedButton<EquipmentNoteListView>(
                                _stkTabBar, _GridStockEquTabbed, _butStockEquNotes, ViewModel.Equipment?.EquipmentNotes);
        }

        /// <summary>
        /// This is async void, so a failure in the awaited tab switch cannot be caught by whoever
        /// pushes the view.
        /// </summary>
        public async override void OnPushing()
        {
            base.OnPushing();
            await _butStockEquDetailsView_Clicked();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (MainController.DeviceIdiom == TargetIdiom.Tablet)
            {
                if (MainController.Instance.ViewController.CurrentPage != null)
                {
                    if(MainController.Instance.ViewController.CurrentPage.BindingContext is BaseViewModel pageViewModel)
                    {
                        if (BindingContext is BaseViewModel currentBind)
                        {
                            // For example, menu item "Stock" and view title "Pump" give "Stock >
                            // Pump".
                            pageViewModel.Title = MainController.Instance.MenuPage.MenuPageItemSelection.ItemName
                                          + " > " + currentBind.Title;
                        }
                    }
                }
            }
        }

        public override void OnPopped()
        {
            base.OnPopped();

            if (MainController.DeviceIdiom == TargetIdiom.Tablet)
            {
                if (MainController.Instance.ViewController.CurrentPage != null)
                {
                    if (MainController.Instance.ViewController.CurrentPage.BindingContext is BaseViewModel pageViewModel
                        && BindingContext is BaseViewModel currentBind)
                    {
                        // Drops the " > " suffix added in OnBindingContextChanged.
                        pageViewModel.Title = MainController.Instance.MenuPage.MenuPageItemSelection.ItemName;
                    }
                }
            }
        }

        #endregion Methods
    }
}
