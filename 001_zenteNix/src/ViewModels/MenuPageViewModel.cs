/*
 * The side menu is built as a list of named groups of items. MenuPageListViewModel fills these
 * groups once in its constructor, using Translate keys for every caption, and sets the drawer
 * width. Each group is itself an observable collection of MenuPageViewModel items, so a grouped
 * list can bind to MenuPageGroups directly. Each MenuPageViewModel raises a property change from
 * its setters so that bound cells refresh.
 */
using Xamarin.Forms;
using System.Collections.ObjectModel;


namespace zenteNix.ViewModels
{
    /// <summary>
    /// Being an ObservableCollection, the group reports item changes. GroupName gets its own change
    /// notification on top of that.
    /// </summary>
    public class MenuPageGroupViewModel : ObservableCollection<MenuPageViewModel>
    {
        private string _GroupName;

        public MenuPageGroupViewModel(string groupName)
        {
            _GroupName = groupName;
        }

        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                _GroupName = value;
                RaisePropertyChanged("GroupName");
            }
        }
        /// <summary>
        /// OnPropertyChanged is protected on ObservableCollection, so this public wrapper is the
        /// way to raise PropertyChanged for GroupName.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// DrawerWidth raises a change on every set, while MenuPageGroups and MenuProfile raise nothing
    /// when they are replaced.
    /// </summary>
    public class MenuPageListViewModel : BaseViewModel
    {
        private int _DrawerWidth;

        public ObservableCollection<MenuPageGroupViewModel> MenuPageGroups { get; set; }

        public int DrawerWidth
        {
            get
            {
                return _DrawerWidth;
            }
            set
            {
                _DrawerWidth = value;
                RaisePropertyChanged(nameof(DrawerWidth));
            }
        }

        public MenuPageGroupViewModel MenuProfile { get; private set; }

        public MenuPageListViewModel()
        {
            // The profile group is kept in its own property and also added as the last entry of
            // MenuPageGroups. Both point to one instance, so editing MenuProfile changes what the
            // list shows.
            MenuProfile = new MenuPageGroupViewModel(Translate["IS_myprofile"])
            {
                  new MenuPageViewModel()
                    {
                        // The string file names convert implicitly to ImageSource. The privacy
                        // policy entry below sets no ItemBackgroundColor, so its colour stays at
                        // the field's default.
                        ItemIcon = "Settings_3_Black.png",
                        ItemName = Translate["IS_setup"],
                        MenuType = eMenuType.Setup,
                        ItemBackgroundColor = Color.FromHex("#FFFFFF"),
                        IsEnabled = true
                    },
                new MenuPageViewModel()
                    {
                        ItemIcon = "privacy_policy.png",
                        ItemName = Translate["IS_Privacy_Policy_title"],
                        MenuType = eMenuType.PrivacyPolicy,
                        IsEnabled = true
                    },
                new MenuPageViewModel()
                    {
                        ItemIcon = "Show_Property_Black.png",
                        ItemName = Translate["IS_termsconditions"],
                        MenuType = eMenuType.TermOfUse,
                        ItemBackgroundColor = Color.FromHex("#FFFFFF"),
                        IsEnabled = true
                    }
            };

            // This is set in the constructor, so the change notification fires before any binding
            // can listen to it.
            DrawerWidth = 600;

            // The order here is the display order: the process group with the checks item comes
            // first, then the profile group.
            MenuPageGroups = new ObservableCollection<MenuPageGroupViewModel>
            {
                new MenuPageGroupViewModel(Translate["IS_process"])
                {
                    new MenuPageViewModel() { ItemIcon = "Inspection_Black.png", ItemName = Translate["IS_checks"], MenuType = eMenuType.Checks, ItemBackgroundColor = Color.FromHex("#FFFFFF"), IsEnabled = true },
                },
                MenuProfile
            };
        }
    }

    /// <summary>
    /// MenuType records which menu entry an item is. Every setter except IsEnabled raises a change
    /// even when the value is the same.
    /// </summary>
    public class MenuPageViewModel : BaseViewModel
    {
        private Color _ItemBackgroundColor;
        private string _ItemName;
        private ImageSource _ItemIcon;
        private eMenuType _MenuType;
        private bool _IsEnabled;

        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                // The equality check means setting the same value twice raises no second
                // notification.
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public Color ItemBackgroundColor
        {
            get
            {
                return _ItemBackgroundColor;
            }
            set
            {
                _ItemBackgroundColor = value;
                RaisePropertyChanged(nameof(ItemBackgroundColor));
            }
        }

        public string ItemName
        {
            get
            {
                return _ItemName;
            }
            set
            {
                _ItemName = value;
                RaisePropertyChanged(nameof(ItemName));
            }
        }

        public ImageSource ItemIcon
        {
            get
            {
                return _ItemIcon;
            }
            set
            {
                _ItemIcon = value;
                RaisePropertyChanged(nameof(ItemIcon));
            }
        }

        public eMenuType MenuType
        {
            get
            {
                return _MenuType;
            }
            set
            {
                _MenuType = value;
                RaisePropertyChanged(nameof(MenuType));
            }
        }
    }
}
