/*
 * Creates and caches the app's pages and shared toolbar buttons, and remembers which page is
 * current so alerts can be shown on it. Each page getter builds its page only on the first
 * request, through MainController.Instance.DeviceController.CreateMasterPage, and gives it a
 * master view bound to a view model. Every later request reuses that page and awaits InitPage on
 * it again. The Back, Validate and Cancel toolbar items are single instances that are set up again
 * on each call. Content views are looked up per page and per view type, and ImgEqu turns the
 * BusinessCategory setting into an icon file name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using zenteNix.Components;
using zenteNix.ViewModels;
using zenteNix.Views;
using Xamarin.Forms;
using solbeRel;
using System.Windows.Input;

namespace zenteNix.Controllers
{
    public class ViewController : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until a getter that assigns CurrentPage has run, and both DisplayAlert
        /// overloads show their dialog on this page.
        /// </summary>
        private ContentPage _CurrentPage;
        private ToolbarItem _BackToolBarItem;
        private ToolbarItem _ValidateToolBarItem;
        private ToolbarItem _CancelToolBarItem;

        public ContentPage CurrentPage
        {
            get => _CurrentPage;
            set => _CurrentPage = value;
        }
        public NorsarixNavigationPage NavigationPage { get; set; }
        public ContentPage CheckListPage { get; private set; }
        public ContentPage CheckDetailsPage { get; private set; }
        private ContentPage SynchroPage { get; set; }
        private ContentPage SetupPage { get; set; }
        private ContentPage TestPage { get; set; }
        private ContentPage PrivacyPolicyPage { get; set; }
        private ContentPage TermOfUsePage { get; set; }
        private ContentPage SupportPage { get; set; }

        /// <summary>
        /// Builds the Back item once, with a command that pops the detail view through
        /// DeviceController. Every caller then receives that same instance.
        /// </summary>
        public ToolbarItem GenerateBackToolbarItem(ToolbarItemOrder order = ToolbarItemOrder.Primary)
        {
            if (_BackToolBarItem is null)
            {
                _BackToolBarItem = new ToolbarItem
                {
                    Text = "Back",
                    Priority = 0,
                    IconImageSource = "Undo_White.png",
                    Command = new Command(() =>
                    {
                        MainController.Instance.DeviceController.PopDetailView();
                    })
                };
            }

            // Order is set on every call, including for the cached instance, so the most recent
            // caller's order applies wherever the item is shown.
            _BackToolBarItem.Order = order;
            return _BackToolBarItem;
        }
        /// <summary>
        /// Text and icon are fixed when the item is first built, but Order, Priority and Command
        /// are replaced on every call. The shared item therefore runs only the action passed in the
        /// most recent call.
        /// </summary>
        public ToolbarItem GenerateValidateToolBarItem(ToolbarItemOrder itemOrder, int priority, Action action)
        {
            if (_ValidateToolBarItem is null)
            {
                _ValidateToolBarItem = new ToolbarItem
                {
                    Text = "Validate",
                    IconImageSource = "Ok_White.png"
                };
            }
            _ValidateToolBarItem.Order = itemOrder;
            _ValidateToolBarItem.Priority = priority;
            _ValidateToolBarItem.Command = new Command(action);
            return _ValidateToolBarItem;
        }
        /// <summary>
        /// Whether the item is new or cached, it ends up with the order, priority and command
        /// passed in this call.
        /// </summary>
        public ToolbarItem GenerateCancelToolBarItem(ToolbarItemOrder itemOrder, int priority, Command command)
        {
            if (_CancelToolBarItem is null)
            {
                _CancelToolBarItem = new ToolbarItem
                {
                    Text = "Cancel",
                    Order = itemOrder,
                    Priority = priority,
                    IconImageSource = "Cancel_White.png",
                    Command = command
                };
            }

            _CancelToolBarItem.Order = itemOrder;
            _CancelToolBarItem.Priority = priority;
            _CancelToolBarItem.Command = command;
            return _CancelToolBarItem;
        }

        /// <summary>
        /// On the first call, creates the shared check list view model with a day view and stores
        /// it in MainController.Instance.CurrentListChecks. Later calls reuse that page and view
        /// model, so a date chosen earlier is kept.
        /// </summary>
        internal async Task<Page> GetCheckListMainPage()
        {
            if (CheckListPage == null)
            {
                MainController.Instance.CurrentListChecks = new CheckListViewModel() { DisplayViewType = eTypeView.Day };
                // Date drops the time of day, so 14:35 today becomes midnight at the start of
                // today.
                MainController.Instance.CurrentListChecks.SelectedDate = DateTime.Now.Date;
                CheckListPage = MainController.Instance.DeviceController.CreateMasterPage();
                CheckListPage.SetMasterView<CheckListView>(MainController.Instance.CurrentListChecks);
            }
            
            // Assigned before InitPage is awaited, so from this point DisplayAlert shows its
            // dialogs on the check list page.
            CurrentPage = CheckListPage;
            await MainController.Instance.DeviceController.InitPage(CheckListPage);

            return CheckListPage;
        }

        /// <summary>
        /// Uses the same lazy build, reuse and init steps as the check list page, with a plain
        /// BaseViewModel behind the support view.
        /// </summary>
        public async Task<Page> GetSupportPage()
        {
            if (SupportPage == null)
            {
                SupportPage = MainController.Instance.DeviceController.CreateMasterPage();
                SupportPage.SetMasterView<SupportView>(new BaseViewModel());
            }
            
            CurrentPage = SupportPage;
            await MainController.Instance.DeviceController.InitPage(SupportPage);

            return SupportPage;
        }

        /// <summary>
        /// The new() constraint guarantees the parameterless constructor that the Type overload
        /// needs, and the cast back to TContentView always matches the type that was created.
        /// </summary>
        public TContentView PrepareContentView<TContentView>(object bindingContext) where TContentView : BaseView, new()
        {
            return (TContentView)PrepareContentView(typeof(TContentView), bindingContext);
        }
        /// <summary>
        /// viewType needs a public parameterless constructor and must derive from BaseView, or
        /// Activator or the cast throws. The view is created and bound, but it is not attached to
        /// any page.
        /// </summary>
        public BaseView PrepareContentView(Type viewType, object bindingContext)
        {
            var view = (BaseView)Activator.CreateInstance(viewType);
            view.BindingContext = bindingContext;

            return view;
        }

        /// <summary>
        /// Builds and binds the view the same way as PrepareContentView, then passes it to
        /// DeviceController.SetMasterView for page p. The MasterView property is not changed.
        /// </summary>
        public BaseView SetMasterView(ContentPage p, Type viewType, object bindingContext)
        {
            var view = (BaseView)Activator.CreateInstance(viewType);
            view.BindingContext = bindingContext;

            MainController.Instance.DeviceController.SetMasterView(p, view);

            return view;
        }
        public BaseView MasterView { get; set; }
        public ContentPage CheckPage { get; private set; }
        /// <summary>
        /// Looks only at the views registered for CurrentPage, and returns false when that page or
        /// the view type has no entry.
        /// </summary>
        public bool IsContentViewVisible<TContentView>() where TContentView : BaseView
        {
            var dicoContentViews = _DicoContentViews.ContainsKey(CurrentPage) ? _DicoContentViews[CurrentPage] : null;
            return (dicoContentViews != null) && dicoContentViews.ContainsKey(typeof(TContentView)) && dicoContentViews[typeof(TContentView)].IsVisible;
        }
        /// <summary>
        /// Removes just the entry for this view type, and the page keeps its inner dictionary even
        /// when it becomes empty. A null page does nothing.
        /// </summary>
        public void ClearContentView<TContentView>(Page page) where TContentView : BaseView
        {
            if (page != null)
            {
                if (_DicoContentViews.ContainsKey(page) && _DicoContentViews[page].ContainsKey(typeof(TContentView)))
                {
                    _DicoContentViews[page].Remove(typeof(TContentView));
                }
            }
        }
        /// <summary>
        /// When no page is given, the page selected in the menu is used rather than CurrentPage.
        /// Returns null if that page has no view of this type.
        /// </summary>
        public TContentView GetContentView<TContentView>(Page p = null) where TContentView : BaseView
        {
            if (p == null)
            {
                p = MainController.Instance.MenuPage.PageSelection;
            }

            var dicoContentViews = _DicoContentViews.ContainsKey(p) ? _DicoContentViews[p] : null;

            if (dicoContentViews != null)
            {
                if (dicoContentViews.ContainsKey(typeof(TContentView)))
                {
                    return (TContentView)dicoContentViews[typeof(TContentView)];
                }
            }

            return null;
        }

        /// <summary>
        /// IsEditable is set to true on every call. A cached page gets its binding context set
        /// again to the current App.Setup object.
        /// </summary>
        internal async Task<Page> GetSetupMainPage()
        {
            App.Setup.IsEditable = true;
            if (SetupPage == null)
            {
                SetupPage = MainController.Instance.DeviceController.CreateMasterPage();
                SetupPage.SetMasterView<SetupView>(App.Setup);
            }
            else
            {
                SetupPage.BindingContext = App.Setup;
            }
            await MainController.Instance.DeviceController.InitPage(SetupPage);
            return SetupPage;
        }

        /// <summary>
        /// The page takes its master view's binding context, so bindings on the page and on the
        /// view use the same PrivacyPolicyViewModel.
        /// </summary>
        internal async Task<Page> GetPrivacyPolicyPage()
        {
            if (PrivacyPolicyPage == null)
            {
                PrivacyPolicyPage = MainController.Instance.DeviceController.CreateMasterPage();
                var masterview = PrivacyPolicyPage.SetMasterView<PrivacyPolicyView>(new PrivacyPolicyViewModel());
                PrivacyPolicyPage.BindingContext = masterview.BindingContext;
            }

            await MainController.Instance.DeviceController.InitPage(PrivacyPolicyPage);
            
            return PrivacyPolicyPage;
        }
        /// <summary>
        /// Shares one view model between the page and its master view, in the same way as the
        /// privacy policy page.
        /// </summary>
        internal async Task<Page> GetTermOfUseMainPage()
        {
            if (TermOfUsePage == null)
            {
                TermOfUsePage = MainController.Instance.DeviceController.CreateMasterPage();               
                var master = TermOfUsePage.SetMasterView<TermOfUseView>(new TermOfUseViewModel());
                TermOfUsePage.BindingContext = master.BindingContext;
            }
            // The page is kept, so the server version that a sync may have changed is read again.
            ((TermOfUseViewModel)TermOfUsePage.BindingContext).RaisePropertyChanged(nameof(TermOfUseViewModel.DMSVersionNumber), true);

            CurrentPage = TermOfUsePage;
            await MainController.Instance.DeviceController.InitPage(TermOfUsePage);

            return TermOfUsePage;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When no name is passed, CallerMemberName supplies the name of the calling member.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Title, message and button text are used as Translator keys, and the translated strings
        /// are what appears on CurrentPage.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Translator translator = Translator.Instance;
            return CurrentPage.DisplayAlert(translator[title], translator[message], translator[cancel]);
        }

        /// <summary>
        /// The returned task completes with true when the user picks the accept button and false
        /// for cancel.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Translator translator = Translator.Instance;
            return CurrentPage.DisplayAlert(translator[title], translator[message], translator[accept], translator[cancel]);
        }

        /// <summary>
        /// Falls back to the category 0 icon. For example, a CheckingValueViewModel with Code "3"
        /// gives "BusinessCategory3_White.png", the string "07" parses to 7 and gives
        /// "BusinessCategory7_White.png", and "abc" leaves the fallback in place.
        /// </summary>
        public string ImgEqu
        {
            get
            {
                var img = "BusinessCategory0_White.png";
                // These null checks let the property be read before the application or its setup
                // object exists, and in that case it returns the fallback icon.
                if (Xamarin.Forms.Application.Current != null && App.Setup != null && App.Setup.SettingListViewModel != null)
                {
                    if (App.Setup.SettingListViewModel.Items.Any(setting => setting.Key == "BusinessCategory"))
                    {
                        var value = App.Setup.SettingListViewModel.First(setting => setting.Key == "BusinessCategory").Value;
                        // A string value is accepted only if it parses as an int, and it is
                        // rewritten in plain decimal form. Any other type of value gives a null
                        // code.
                        var code = value switch
                        {
                            CheckingValueViewModel checkingValue => checkingValue.Code,
                            string sValue => int.TryParse(sValue, out var nValue) ? nValue.ToString() : default(string),
                            _ => default(string)
                        };
                        if (value is CheckingValueViewModel)
                        {
                            code = (value as CheckingValueViewModel).Code;
                        }
                        if (null != code)
                        {
                            img = "BusinessCategory" + code + "_White.png";
                        }
                    }
                }
                return img;
            }

        }

        /// <summary>
        /// Holds at most one view per view type for each page. It is read by IsContentViewVisible
        /// and GetContentView and trimmed by ClearContentView.
        /// </summary>
        private Dictionary<Page, Dictionary<Type, BaseView>> _DicoContentViews = new Dictionary<Page, Dictionary<Type, BaseView>>();
    }
}
