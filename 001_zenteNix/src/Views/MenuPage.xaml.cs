/*
 * Drives the flyout menu: a tapped menu item or a direct call to SelectMenuPage picks an
 * eMenuType, and ChangePageSelection maps it to a page factory on the view controller.
 * PageSelecting asks the current view to validate, raises the popping and pushing lifecycle
 * events, wraps the page in a navigation page cached per menu type in
 * MainController.Instance.Pages, and installs that as the flyout detail. InvokeActionPageSelection
 * then records the page and highlights the matching menu item. Every cached navigation page shares
 * the Popping and Popped handlers, which validate a page before it is popped and refresh the
 * toolbar and appearance afterwards, with _IsPopping keeping those validations from overlapping.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        #region Properties

        /// <summary>
        /// Menu type being shown; ChangePageSelection may rewrite it (Checks becomes TermOfUse
        /// during installation) before PageSelecting uses it as the cache key.
        /// </summary>
        private eMenuType _MenuType;
        private Page _PageSelection;
        /// <summary>
        /// Set while a pop-time validation is pending and cleared in its continuation;
        /// newPage_Popping answers other pops with false meanwhile.
        /// </summary>
        private bool _IsPopping = false;
        /// <summary>
        /// Menu item currently drawn with the highlight colour; null when no item matches the
        /// current menu type.
        /// </summary>
        private MenuPageViewModel _MenuPageItemSelection;
        /// <summary>
        /// Saved at the start of SelectMenuPage, even if the switch that follows is refused by
        /// validation.
        /// </summary>
        private eMenuType _PreviousMenuType;

        public eMenuType MenuType
        {
            get
            {
                return _MenuType;
            }
        }

        public eMenuType PreviousMenuType
        {
            get
            {
                return _PreviousMenuType;
            }
        }

        public Page PageSelection
        {
            get { return _PageSelection; }
        }

        public MenuPageViewModel MenuPageItemSelection
        {
            get { return _MenuPageItemSelection; }
        }
        #endregion

        #region Constructor

        public MenuPage()
        {
            // The view model is assigned before InitializeComponent so the menu list's bindings
            // resolve against it when the XAML is loaded.
            this.BindingContext = new MenuPageListViewModel();

            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Throws InvalidCastException if BindingContext is replaced by a non-null object of
        /// another type.
        /// </summary>
        public MenuPageListViewModel Menu
        {
            get { return (MenuPageListViewModel)BindingContext; }
        }

        public async System.Threading.Tasks.Task SelectMenuPage(eMenuType menuType)
        {
            // The old type is captured before being overwritten, so PreviousMenuType reflects the
            // selection active when this call started.
            _PreviousMenuType = _MenuType;
            _MenuType = menuType;

            if (App.Current.FlyoutPage.Detail != null)
            {
                // This hard cast throws if the detail is not a NorsarixNavigationPage, unlike the
                // type check in PageSelecting.
                NorsarixNavigationPage currentNavPage = (NorsarixNavigationPage)App.Current.FlyoutPage.Detail;
                Page localCurrentPage = currentNavPage.CurrentPage;

                // When pages are pushed above the root, the top one is popped first without
                // animation; the menu switch below runs only if that pop actually changed the page
                // on top.
                if (localCurrentPage != null && currentNavPage.Navigation.NavigationStack.Count > 1)
                {
                    await currentNavPage.PopAsync(false);
                    App.Current.FlyoutPage.IsPresented = false;

                    if (localCurrentPage != currentNavPage.CurrentPage)
                    {
                        await ChangePageSelection();
                    }
                }
                else
                {
                    // With only the root on the stack there is nothing to pop, so the flyout
                    // closes and the switch goes ahead directly.
                    App.Current.FlyoutPage.IsPresented = false;

                    await ChangePageSelection();
                }
            }
            else
            {
                // With no detail installed yet there is nothing to pop or close.
                await ChangePageSelection();
            }

            // The consent prompt comes after the page switch; this call waits until the popup
            // completes the TaskCompletionSource it was given, and that boolean becomes the
            // insights setting.
            if (Settings.AskPrivacyPolicy == true)
            {
                TaskCompletionSource<bool> tcsAskPrivacyPolicyConsent = new TaskCompletionSource<bool>();
                // Width is capped at 500: a display 1080 wide gives 500, one 320 wide gives 320.
                double popupWidth = Math.Min(DeviceDisplay.MainDisplayInfo.Width, 500.0);
                AskPrivacyPolicyConsent currentAskPrivacyPolicyConsentPopupPage = new AskPrivacyPolicyConsent(tcsAskPrivacyPolicyConsent, popupWidth);
                await MainController.Instance.ViewController.NavigationPage.Navigation.PushPopupAsync(currentAskPrivacyPolicyConsentPopupPage, true);
                Settings.CanExecuteInsights = await tcsAskPrivacyPolicyConsent.Task;
            }
        }

        async Task ChangePageSelection()
        {
            // Outside installation mode five menu types map to their pages; during installation
            // only Setup, PrivacyPolicy and the terms page are reachable.
            if (App.Setup.FromInstallation == false)
            {
                switch (_MenuType)
                {
                    case eMenuType.Checks:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetCheckListMainPage());
                            break;
                        }

                    case eMenuType.Setup:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetSetupMainPage());
                            break;
                        }

                    case eMenuType.PrivacyPolicy:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetPrivacyPolicyPage());
                            break;
                        }

                    case eMenuType.TermOfUse:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetTermOfUseMainPage());
                            break;
                        }

                    case eMenuType.Support:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetSupportPage());
                            break;
                        }

                    // Unmapped menu types leave the current page and menu highlight untouched.
                    default:
                        {
                            await System.Threading.Tasks.Task.Run(() =>
                            {
                                // Do nothing
                            });
                            break;
                        }
                }
            }
            else
            {
                switch (_MenuType)
                {
                    case eMenuType.Setup:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetSetupMainPage());
                            break;
                        }

                    case eMenuType.PrivacyPolicy:
                        {
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetPrivacyPolicyPage());
                            break;
                        }

                    case eMenuType.Checks:
                    case eMenuType.TermOfUse:
                        {
                            // Kept under the terms' own type, so the Checks page is not cached as the terms page.
                            _MenuType = eMenuType.TermOfUse;
                            await InvokeActionPageSelection(() => MainController.Instance.ViewController.GetTermOfUseMainPage());
                            break;
                        }

                    default:
                        {
                            await System.Threading.Tasks.Task.Run(() =>
                            {
                                // Do nothing
                            });
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Runs the switch through PageSelecting and updates the menu only when a different page
        /// comes back; a cancelled validation returns the existing PageSelection, so nothing here
        /// changes.
        /// </summary>
        public async System.Threading.Tasks.Task InvokeActionPageSelection(Func<System.Threading.Tasks.Task<Page>> actionPageSelection)
        {
            Page localCurrentPage = await PageSelecting(_MenuType, actionPageSelection);
            if (localCurrentPage != _PageSelection)
            {
                App.Current.FlyoutPage.IsPresented = false;
                _PageSelection = localCurrentPage;

                if (_MenuPageItemSelection != null)
                {
                    // The previously highlighted item is reset to the plain background before the
                    // new one is looked up.
                    _MenuPageItemSelection.ItemBackgroundColor = Color.FromHex("#FFFFFF");
                }

                // Flattens the grouped ItemsSource into its items and takes the first whose
                // MenuType matches; if none matches, no item is highlighted and the selection
                // becomes null.
                _MenuPageItemSelection = (from a in _ListMenuPages.ItemsSource.Cast<MenuPageGroupViewModel>().SelectMany(menuPageGroup => menuPageGroup, (menuPageGroup, menuPageItem) => new { menuPageGroup, menuPageItem })
                                          where a.menuPageItem.MenuType == _MenuType
                                          select a.menuPageItem).FirstOrDefault<MenuPageViewModel>();

                if (_MenuPageItemSelection != null)
                {
                    _MenuPageItemSelection.ItemBackgroundColor = Color.FromHex("#497593");
                    _ListMenuPages.SelectedItem = _MenuPageItemSelection;
                    // The page's view model takes the menu item's name as its title, but only when
                    // it derives from BaseViewModel.
                    BaseViewModel pageViewModel = _PageSelection.BindingContext as BaseViewModel;
                    if (pageViewModel != null)
                    {
                        pageViewModel.Title = _MenuPageItemSelection.ItemName;
                    }
                }
            }
        }

        async void listMenuPages_ItemTapped(object sender, ItemTappedEventArgs args)
        {
            // Taps on anything that is not a MenuPageViewModel are ignored.
            MenuPageViewModel selectedItem = args.Item as MenuPageViewModel;
            if (selectedItem == null)
            {
                return;
            }

            await SelectMenuPage(selectedItem.MenuType);
        }

        /// <summary>
        /// Returns the factory's page when the switch goes ahead, or the unchanged PageSelection
        /// when the current view's validation answers Cancel.
        /// </summary>
        public async System.Threading.Tasks.Task<Page> PageSelecting(eMenuType menuTypeArg, Func<System.Threading.Tasks.Task<Page>> pageSelecting)
        {
            Page pageToDisplay = PageSelection;

            NorsarixNavigationPage newPage;
            eValidationResult localValidationResult = eValidationResult.None;

            if (App.Current.FlyoutPage.Detail != null && App.Current.FlyoutPage.Detail is NorsarixNavigationPage)
            {
                // Only a BaseValidationView can refuse the switch; any other view leaves the
                // result at None, which lets it proceed.
                if (MainController.Instance.DeviceController.CurrentContentView is BaseValidationView currentValidationView)
                {
                    localValidationResult = await currentValidationView.Validation();
                }
            }

            if (localValidationResult != eValidationResult.Cancel)
            {
                BaseView currentView = MainController.Instance.DeviceController.CurrentContentView;
                BaseView viewMaster = MainController.Instance.ViewController.MasterView;

                // Lifecycle order: popping on the old view (and on the master view when it
                // differs), pushing on the new tablet master, popped on the old views, then pushed
                // on the new master.
                if (currentView != null)
                {
                    currentView.RaisePopping();

                    if (currentView != viewMaster)
                    {
                        viewMaster.RaisePopping();
                    }
                }

                // The factory runs only after the old views have been told they are popping.
                pageToDisplay = await pageSelecting();
                if (pageToDisplay is TabletPage)
                {
                    TabletPage tabletPage = (TabletPage)pageToDisplay;

                    if (tabletPage.ContentMaster != null)
                    {
                        tabletPage.ContentMaster.RaisePushing();
                    }
                }

                if (currentView != null)
                {
                    currentView.RaisePopped();

                    if (currentView != viewMaster)
                    {
                        viewMaster.RaisePopped();
                    }
                }

                if (pageToDisplay is TabletPage)
                {
                    ((TabletPage)pageToDisplay).ContentMaster?.RaisePushed();
                }

                // Navigation pages are cached per menu type; a cached one is reused as it is, so
                // the factory's page becomes a root only when the entry is first created.
                if (MainController.Instance.Pages.ContainsKey(menuTypeArg))
                {
                    newPage = MainController.Instance.Pages[menuTypeArg];
                }
                else
                {
                    newPage = new NorsarixNavigationPage(pageToDisplay)
                    {
                        BackgroundColor = Color.FromHex("#004289"),
                    };

                    // Handlers are attached only when a navigation page is created, so reusing a
                    // cached page never subscribes them twice.
                    MainController.Instance.Pages.Add(menuTypeArg, newPage);
                    newPage.Popping += newPage_Popping;
                    newPage.Popped += newPage_Popped;
                }

                // The detail, its enabled state and the controller's NavigationPage are updated
                // together so later pops and popups target the new page.
                App.Current.FlyoutPage.Detail = newPage;
                App.Current.FlyoutPage.Detail.IsEnabled = true;
                MainController.Instance.ViewController.NavigationPage = newPage;
            }

            // The flyout closes even when validation cancelled the switch.
            App.Current.FlyoutPage.IsPresented = false;

            return pageToDisplay;
        }

        private void newPage_Popped(object sender, NavigationEventArgs e)
        {
            // If the popped page is itself a NorsarixNavigationPage, the Popping handler is
            // subscribed to it as well.
            NorsarixNavigationPage navigationPage = e.Page as NorsarixNavigationPage;
            if (navigationPage != null)
            {
                navigationPage.Popping += newPage_Popping;
            }

            // These casts require the navigation's current page to be a ContentPage, and further
            // down its content to be a BaseView.
            MainController.Instance.ViewController.CurrentPage = (ContentPage)MainController.Instance.ViewController.NavigationPage.CurrentPage;

            ContentPage poppedPage = e.Page as ContentPage;
            if (poppedPage != null)
            {
                BaseView poppedView = poppedPage.Content as BaseView;
                if (poppedView != null)
                {
                    // Only the popped page's own BaseView is told it was popped here.
                    poppedView.RaisePopped();
                }
            }

            // The page now on top gets its toolbar rebuilt and its appearing logic run.
            if (MainController.Instance.ViewController.NavigationPage.CurrentPage is ContentPage currentPage)
            {
                MainController.Instance.DeviceController.GenerateToolbarItems(currentPage);
                ((BaseView)currentPage.Content).OnAppearing();
            }
        }

        void newPage_Popping(object sender, NorsarixNavigationEventArgs e)
        {
            // Only one validation runs at a time; a page whose content is not a BaseValidationView
            // leaves TaskResult unset.
            if (_IsPopping == false)
            {
                if (e.Page is ContentPage && ((ContentPage)e.Page).Content is BaseValidationView)
                {
                    BaseValidationView layoutView = (BaseValidationView)(((ContentPage)e.Page).Content);

                    if (layoutView != null)
                    {
                        _IsPopping = true;

                        // The continuation runs on the UI context and clears the flag, then maps
                        // the result: Cancel gives false, refusing the pop, while Save, Ignore,
                        // None and any other value give true.
                        e.TaskResult = layoutView.Validation().ContinueWithUIContext(t =>
                        {
                            _IsPopping = false;

                            return (t.Result == eValidationResult.Save) ? true :
                                   (t.Result == eValidationResult.Ignore) ? true :
                                   (t.Result == eValidationResult.Cancel) ? false :
                                   (t.Result == eValidationResult.None) ? true :
                                   true;
                        });
                    }
                }
            }
            else
            {
                // While a validation is still pending, any further pop request is answered with a
                // completed task that returns false.
                e.TaskResult = System.Threading.Tasks.Task.FromResult(false);
            }
        }
        #endregion
    }
}
