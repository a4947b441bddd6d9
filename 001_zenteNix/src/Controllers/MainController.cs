/*
 * Central singleton that sets up the app's local state and hands it to the rest of the code.
 * CreateInstance makes sure the documents folder exists, builds the instance with its view,
 * synchro and device controllers, then calls InitializeData. InitializeData opens the database.
 * When the stored database version differs from the program version, it also creates tables and
 * runs version-gated migrations. It then loads or creates the setup and its default settings.
 * InitializeMenu and CreateMainPage wire the flyout menu and pick the first page, which depends on
 * whether InitializeData had to create a new setup. A view model cache keyed by type and then by
 * record GUID is reset by each InitializeData run. Through it, GetViewModelFromModel and
 * GetViewModelByKey reuse one instance per record key, while BackupDatabase and RestoreDatabase
 * swap the database file under the connection's lock.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Reflection;
using zenteNix.ViewModels;
using zenteNix.Views;
using zenteNix.Models;
using solbeRel;
using zenteNix.Components;
using zenteNix.Controllers;
using Xamarin.Essentials;
using solbeRel.DependencyServices;
using Syncfusion.Pdf.Parsing;
using zenteNix.Helpers;
using System.IO;
using solbeRel.iMobInsights;
using System.Threading.Tasks;

namespace zenteNix.Controllers
{
    /// <summary>
    /// Most members are instance members reached through Instance, while CheckGUID,
    /// ShouldOpenSettings and ShouldOpenAppUpdate are static and can be read before CreateInstance
    /// runs.
    /// </summary>
    public class MainController
    {
        /// <summary>
        /// Null until CreateInstance first runs; every later CreateInstance call keeps this
        /// instance and only re-runs InitializeData.
        /// </summary>
        private static MainController _Instance;

        private App _AppKept;

        /// <summary>
        /// Null until InitializeMenu assigns an empty map; InitializeMenu itself adds no entries.
        /// </summary>
        private Dictionary<eMenuType, NorsarixNavigationPage> _Pages = null;
        public App AppKept
        {
            get
            {
                return _AppKept;
            }
            set
            {
                _AppKept = value;
            }
        }
        public Dictionary<eMenuType, NorsarixNavigationPage> Pages
        {
            get
            {
                return _Pages;
            }
        }
        
        public MenuPage MenuPage
        {
            get;
            set;
        }

        /// <summary>
        /// Outer key is the view model type, inner key the record GUID. InitializeData creates it
        /// afresh, so entries from earlier runs are dropped, and both lookup methods need
        /// InitializeData to have run first.
        /// </summary>
        private Dictionary<Type, Dictionary<Guid, BaseViewModel>> _CacheViewModel = null;
        public Dictionary<Type, Dictionary<Guid, BaseViewModel>> CacheViewModel
        {
            get
            {
                return _CacheViewModel;
            }
        }

        public CheckingTables CheckingTables
        {
            get;
            set;
        }

        /// <summary>
        /// Cleared to null on each InitializeData run.
        /// </summary>
        private zenteNix.ViewModels.CheckViewModel _CurrentCheck;
        public zenteNix.ViewModels.CheckViewModel CurrentCheck
        {
            get
            {
                return _CurrentCheck;
            }
            set
            {
                _CurrentCheck = value;
            }
        }

        public zenteNix.ViewModels.CheckListViewModel CurrentListChecks
        {
            get;
            set;
        }

        

        public CheckInOutView CurrentViewCheck
        {
            get;
            set;
        }
        
        public ToolbarItem ToolBarItemAlert
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null before the first CreateInstance call.
        /// </summary>
        public static MainController Instance
        {
            get
            {
                return _Instance;
            }
        }
        /// <summary>
        /// Needs App.Current.FlyoutPage to exist. It replaces Pages with an empty map, makes a new
        /// MenuPage the flyout and shares its binding context with the flyout page, which the
        /// handler below casts to MenuPageListViewModel.
        /// </summary>
        public void InitializeMenu()
        {
            _Pages = new Dictionary<eMenuType, NorsarixNavigationPage>();
            
            MenuPage = new MenuPage();
            App.Current.FlyoutPage.BindingContext = MenuPage.BindingContext;
            App.Current.FlyoutPage.Flyout = MenuPage;
            if (App.Current.FlyoutPage.Detail == null)
            {
                // The placeholder is set only when no detail page exists, so the handler below has
                // a navigation page to read from before any menu item is chosen.
                App.Current.FlyoutPage.Detail = new NorsarixNavigationPage(new Page()) { BackgroundColor = Color.FromHex("#004289") };
            }
            // While the flyout is open, the current page's title becomes the app name and the
            // profile entry shows the translated label plus the user. When it closes, the title
            // goes back to the selected menu item's name. Pages whose binding context is not a
            // BaseViewModel are left alone.
            App.Current.FlyoutPage.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsPresented")
                {
                    var _BaseViewModel = (App.Current.FlyoutPage.Detail as NavigationPage).CurrentPage.BindingContext as BaseViewModel;
                    if (_BaseViewModel != null)
                    {
                        var title = "zenteNix";
                        if (App.Current.FlyoutPage.IsPresented)
                        {
                            _BaseViewModel.Title = title;
                            (App.Current.FlyoutPage.BindingContext as MenuPageListViewModel).MenuProfile.GroupName = Translator.Instance["IS_myprofile"] + " - " + App.Setup.MfrUser;
                        }
                        else
                            _BaseViewModel.Title = this.MenuPage.MenuPageItemSelection.ItemName;
                    }
                }
            };
        }

        /// <summary>
        /// The instance and its controllers are built only on the first call. InitializeData runs
        /// on every call, re-checking tables and settings and resetting the view model cache and
        /// current check.
        /// </summary>
        public static void CreateInstance()
        {
            if (_Instance == null)
            {
                //en premier le dossier de stockage du fichier, pour stocker le questionnaire si besoin
                string dossier = FileIO.GetzenteNixDocumentsDirectory();
                if (!PlatformServices.Get<IDS_FileIO>().DirectoryExists(dossier))
                {
                    PlatformServices.Get<IDS_FileIO>().CreateDirectory(dossier);
                }
                _Instance = new MainController();
                _Instance.ViewController = new ViewController();
                _Instance.SynchroController = new SynchroController();
                _Instance.SynchroController.CreateDictionary();
                // Because DeviceIdiom is fixed, this switch assigns a PhoneController on the first
                // call.
                switch (DeviceIdiom)
                {
                    case TargetIdiom.Phone:
                        _Instance.DeviceController = new PhoneController();
                        break;
                }
            }
            _Instance.InitializeData();
        }
        
        /// <summary>
        /// Returns Phone regardless of the device the app runs on.
        /// </summary>
        public static TargetIdiom DeviceIdiom
        {
            get
            {
                return TargetIdiom.Phone;
            }
        }
        public IDeviceController DeviceController
        {
            get;
            set;
        }
        public ViewController ViewController
        {
            get;
            set;
        }
        public SynchroController SynchroController
        {
            get;
            set;
        }
        public void ExitApplication()
        {
            PlatformServices.Get<IDS_Tools>().ExitApplication();
        }

        /// <summary>
        /// Must follow InitializeMenu, since it uses MenuPage. InitializeData sets FromInstallation
        /// only when it has to create a new setup, so a fresh install opens the terms of use page.
        /// Otherwise the checks page opens, and a failure there is shown as a toast instead of
        /// propagating; the terms page call is not wrapped.
        /// </summary>
        public async Task CreateMainPage()
        {
            if (App.Setup.FromInstallation)
            {
                await MenuPage.SelectMenuPage(eMenuType.TermOfUse);
            }
            else
            {
                try
                {
                    await MenuPage.SelectMenuPage(eMenuType.Checks);
                }
                catch(Exception _Exception)
                {
                    _Exception.ShowToast(true);
                }
            }
        }

        /// <summary>
        /// Takes the first stored row. On an empty table it stores a default with Number 2300, so
        /// DMSVersion is non-null after this call; the Identify call in InitializeData reads it.
        /// </summary>
        private void ReadDMSVersion()
        {
            DMSVersion = DBConnection.Table<DMSVersion>().FirstOrDefault();
            if (DMSVersion == null)
            {
                DMSVersion = new DMSVersion() { Number = 2300 }; // Version du WS
                DBConnection.InsertOrReplace(DMSVersion);
            }
        }

        public static string DBName = "imob_check.db3";

        private DbConnection _DBConnection = null;
        /// <summary>
        /// The getter takes the connection's lock token before returning, so a read from another
        /// thread waits while BackupDatabase or RestoreDatabase holds that lock. It returns null
        /// until InitializeData or one of those methods assigns a connection.
        /// </summary>
        public DbConnection DBConnection
        {
            get
            {
                if (_DBConnection != null)
                {
                    lock(_DBConnection.LOCK_TOKEN)
                    {
                        return _DBConnection;
                    }
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _DBConnection = value;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: connect, then probe VersionInfo (restoring the database if
        /// that fails), create tables and migrate when versions differ, read DMSVersion, reset the
        /// cache, then load or create the setup and its default settings. The settings step needs
        /// App.Setup, which is always set by the time it runs.
        /// </summary>
        public void InitializeData()
        {
            // connection à la base de données
            if (Instance.DBConnection == null)
            {
                DBConnection = PlatformServices.Get<IDS_Tools>().GetNewConnection();
            }

            #region Check TABLE
            // creation des tables de la base de données if not exists
            try
            {
                DBConnection.CreateTable<VersionInfo>();
            }
            catch (Exception _Exception)
            {
                // If creating the VersionInfo table fails, the database is treated as unreadable.
                // The error is reported, RestoreDatabase replaces the file from the backup or
                // deletes it, and the table is created again on the new connection; a second
                // failure here is not caught.
                iMobInsightsClient.Report(new Exception("Problème de lecture de la base de donnée", _Exception));
                Instance.RestoreDatabase();
                DBConnection.CreateTable<VersionInfo>();
            }

            // _Version stays null for a database with no stored version. Later steps read that as
            // a fresh database: the version-gated migrations are skipped and only the mat_chk
            // folder move runs.
            double? _Version = null;
            if (VersionInfo.DatabaseVersion?.Number != VersionInfo.ProgramVersion)
            {
                if (VersionInfo.DatabaseVersion != null)
                {
                    // Only the first two dot-separated parts count. A stored number such as
                    // "Version 2.48.1" gives major "2" and minor "48", which are parsed with the
                    // invariant culture into 2.48.
                    var _Major = VersionInfo.DatabaseVersion.Number.Split('.')[0].Replace("Version ", "");
                    var _Minor = VersionInfo.DatabaseVersion.Number.Split('.')[1];
                    _Version = double.Parse(_Major + "." + _Minor, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    _Version = null;
                }

                // Table creation runs only inside this version-mismatch branch, so a start with
                // matching versions skips it.
                DBConnection.CreateTable<Log>();
                DBConnection.CreateTable<DefferedLog>();
                DBConnection.CreateTable<DMSVersion>();

                DBConnection.CreateTable<agr_ema>();
                DBConnection.CreateTable<agr_soc>();
                DBConnection.CreateTable<agr_succ>();
                DBConnection.CreateTable<agr_tab>();
                DBConnection.CreateTable<Models.file>();
                DBConnection.CreateTable<kcd_adl>();
                DBConnection.CreateTable<kcd_art>();
                DBConnection.CreateTable<kcd_bon>();
                DBConnection.CreateTable<kcd_com>();
                DBConnection.CreateTable<kcd_ent>();
                DBConnection.CreateTable<kcd_mvt>();
                DBConnection.CreateTable<kcd_sou>();
                DBConnection.CreateTable<mat_chk>();
                DBConnection.CreateTable<mat_ctm>();
                DBConnection.CreateTable<mat_mat>();
                // The flag passed is true only for a database whose known version is below 2.70;
                // for a fresh database it is false.
                DBConnection.AlterTable<mat_mat>(_Version.HasValue && _Version < 2.70);
                DBConnection.CreateTable<mat_txt>();
                DBConnection.CreateTable<sav_sal>();
                DBConnection.CreateTable<cli_bse>();
                DBConnection.CreateTable<cli_res>();
                DBConnection.CreateTable<mob_chp>();
                DBConnection.CreateTable<mat_fvn>();

                DBConnection.CreateTable<User>();
                DBConnection.CreateTable<SetupViewModel>();
                DBConnection.CreateTable<SettingViewModel>();
                DBConnection.CreateTable<SearchFilterViewModel>();
                DBConnection.CreateTable<SearchCriteriumViewModel>();
                DBConnection.CreateTable<SortFieldViewModel>();
                // Assigned after the tables exist and before the migrations, which keep using the
                // local _Version rather than this value.
                VersionInfo.DatabaseVersion = new VersionInfo() { Number = VersionInfo.ProgramVersion };

                // Each migration tests the old version on its own, so an old database runs every
                // block it qualifies for, in this order: ErrorLog drop at 2.49 or older,
                // ZENTENIX_242 at 2.35 or older, ZENTENIX_283 at 2.52 or older, ZENTENIX_299 at
                // 2.55 or older. Worked example: from 2.40 the drop, 283 and 299 run, but 242 does
                // not.
                if (_Version.HasValue && _Version <= 2.49)
                {
                    try
                    {
                        // The empty catch lets a database without an ErrorLog table pass without
                        // error.
                        DBConnection.Execute("DROP TABLE ErrorLog");
                    }
                    catch { }
                }

                if (_Version.HasValue && _Version <= 2.35)
                {
                    ZENTENIX_242();
                }

                if (_Version.HasValue && _Version <= 2.52)
                {
                    ZENTENIX_283();
                }

                if (_Version.HasValue && _Version <= 2.55)
                {
                    ZENTENIX_299();
                }


                // Unlike the other migrations, this one also runs for a database with no stored
                // version, as well as for versions below 2.31.
                if ((_Version.HasValue && _Version < 2.31) || !_Version.HasValue)
                {
                    string _DataDirectory = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), "mat_chk");
                    if (!PlatformServices.Get<IDS_FileIO>().DirectoryExists(_DataDirectory))
                    {
                        PlatformServices.Get<IDS_FileIO>().CreateDirectory(_DataDirectory);
                    }

                    string _Directory = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetzenteNixDocumentsDirectory(), "files", "mat_chk");

                    if (PlatformServices.Get<IDS_FileIO>().DirectoryExists(_Directory))
                    {
                        // Every file except .nomedia and names ending in pdf is copied into a
                        // folder of its DirectoryName under the data directory's mat_chk folder,
                        // and then the original is deleted. For example, a .jpg moves while a .pdf
                        // stays where it was.
                        var _Dir = PlatformServices.Get<IDS_FileIO>().GetDirectoryFileInfos(_Directory);
                        foreach (Models.FileInfo _Item in _Dir)
                        {
                            if (_Item.Name != ".nomedia" && !_Item.Name.EndsWith("pdf"))
                            {
                                string _NewDirectory = Path.Combine(_DataDirectory, _Item.DirectoryName);
                                if (!PlatformServices.Get<IDS_FileIO>().DirectoryExists(_NewDirectory))
                                {
                                    PlatformServices.Get<IDS_FileIO>().CreateDirectory(_NewDirectory);
                                }
                                string _NewPath = Path.Combine(_NewDirectory, _Item.Name);
                                // Copy comes before delete, so a failure between the two leaves
                                // the file in both places rather than in neither.
                                PlatformServices.Get<IDS_FileIO>().CopyFile(_Item.FullName, _NewPath);
                                PlatformServices.Get<IDS_FileIO>().DeleteFile(_Item.FullName);
                            }
                        }
                    }
                }
            }

            // On met à jour les informations de DMSVersion
            ReadDMSVersion();

            #endregion Check TABLE

            // The cache, the current check and the checking tables are replaced on every run,
            // including re-runs from CreateInstance.
            _CacheViewModel = new Dictionary<Type, Dictionary<Guid, BaseViewModel>>();
            Instance.CurrentCheck = null;
            CheckingTables = new CheckingTables();
            // Lecture du setup (seulement pour regarder si il n'existe pas ou pas)
            if (App.Setup == null)
            {
                // NbItemToLoad of 1 limits the read to a single row, and its first item becomes
                // the setup.
                var _ListSetupViewModel = new BaseListViewModel<SetupViewModel> { NbItemToLoad = 1 };
                _ListSetupViewModel.ReadNextData();
                App.Setup = _ListSetupViewModel.Items.FirstOrDefault();
                // Only for databases at 2.30 or older that already hold a setup.
                if (App.Setup != null && _Version.HasValue && _Version <= 2.30)
                {
                    ReplaceHttpByHttps();
                }
            }

            // Still null here means the database holds no setup. A new one with a fresh GUID is
            // created in memory, flagged so CreateMainPage shows the terms of use, and given red
            // as default stroke colour. Otherwise the analytics client is told which user and
            // server this device uses.
            if (App.Setup == null)
            {
                App.Setup = new SetupViewModel() { Setup_Guid = Guid.NewGuid() };
                App.Setup.FromInstallation = true; // installation fraîche...
                App.Setup.DefaultStrokeColor = Color.Red;
            }
            else
            {
                iMobInsightsClient.Identify("Tablette " + App.Setup.MfrUser, App.Setup.MfrUser, App.Setup.Login, VersionInfo.ProgramVersion, "zenteNix", null, App.Setup.Url, DMSVersion?.Number.ToString());
            }

            // vérification des "settings"
            if (!App.Setup.SettingListViewModel.Any(s => s.Key == "BusinessCategory"))
            {
                // Each missing default follows the same pattern. It is added to the setup's list,
                // then the list's change handler is hooked so later edits are handled like loaded
                // settings, and then it is persisted. The orders 1 for BusinessCategory and 3 for
                // SynchroFrequency match what ZENTENIX_299 writes for older databases.
                SettingViewModel _BusinessCategory = new SettingViewModel()
                {
                    Setup_Guid = App.Setup.Setup_Guid,
                    Key = "BusinessCategory",
                    IsModifiable = true,
                    CheckingTableID = "XAC",
                    SettingOrder = 1
                };
                App.Setup.SettingListViewModel.Items.Add(_BusinessCategory);
                _BusinessCategory.PropertyChanged += App.Setup.SettingListViewModel.Setting_PropertyChanged;
                _BusinessCategory.InsertOrUpdate();
            }

            // SynchroAuto is created with true only when missing; an existing value, true or
            // false, is left as stored.
            if (!App.Setup.SettingListViewModel.Any(s => s.Key == "SynchroAuto"))
            {
                SettingViewModel _SynchroAuto = new SettingViewModel()
                {
                    Setup_Guid = App.Setup.Setup_Guid,
                    Key = "SynchroAuto",
                    IsModifiable = true,
                    Value = true, // valeur par défaut
                    SettingOrder = 2
                };
                App.Setup.SettingListViewModel.Items.Add(_SynchroAuto);
                _SynchroAuto.PropertyChanged += App.Setup.SettingListViewModel.Setting_PropertyChanged;
                _SynchroAuto.InsertOrUpdate();
            }

            var _SynchroFrequency = App.Setup.SettingListViewModel.FirstOrDefault(s => s.Key == "SynchroFrequency");
            if (_SynchroFrequency == null)
            {
                _SynchroFrequency = new SettingViewModel()
                {
                    Setup_Guid = App.Setup.Setup_Guid,
                    Key = "SynchroFrequency",
                    IsModifiable = true,
                    Value = 1, // valeur par défaut
                    SettingOrder = 3
                };
                App.Setup.SettingListViewModel.Items.Add(_SynchroFrequency);
                _SynchroFrequency.PropertyChanged += App.Setup.SettingListViewModel.Setting_PropertyChanged;
                _SynchroFrequency.InsertOrUpdate();
            }
            else if (_SynchroFrequency.Value == null || _SynchroFrequency.Value.ToString() == "0")
            {
                _SynchroFrequency.Value = 1;
                _SynchroFrequency.InsertOrUpdate();
            }

            // Raised last so views bound to ImgEqu refresh after the setup and settings are in
            // place.
            Instance.ViewController.RaisePropertyChanged("ImgEqu");
        }

        /// <summary>
        /// Runs for databases at 2.52 or older; the library call does all of the work.
        /// </summary>
        private void ZENTENIX_283()
        {
            solbeRel.FileIO.AndroidFileMigrationToInternal();
        }

        /// <summary>
        /// Runs for databases at 2.35 or older. It rewrites the PDFs of file log entries not yet
        /// uploaded and saves the new bytes back into both the file and the log entry.
        /// </summary>
        private void ZENTENIX_242()
        {
            try {
                // The pdf filter is a text LIKE on the stored JSON, so it matches entries whose
                // serialized f_type field is exactly "pdf".
                var _AllLogFiles = DBConnection.Query<zenteNix.Models.Log>("SELECT * FROM Log WHERE DataType = 'file' AND DataAfter LIKE '%\"f_type\":\"pdf\"%' AND Uploaded = 0 ");

                foreach (var _Item in _AllLogFiles)
                {
                    var _File = NorsarixJsonConvert.DeserializeObject<zenteNix.Models.file>(_Item.DataAfter);

                    byte[] _FileData;
                    // The file on disk takes precedence. When it is missing, its folder is created
                    // so the rewritten bytes can be written back to f_path, and the bytes stored
                    // in the log entry are used instead. Entries with no bytes either way are
                    // skipped.
                    if (System.IO.File.Exists(_File.f_path))
                    {
                        _FileData = System.IO.File.ReadAllBytes(_File.f_path);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_File.f_path));
                        _FileData = _File.f_data;
                    }

                    if (_FileData is null || _FileData.Length == 0) continue;

                    try
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (PdfLoadedDocument _Document = new PdfLoadedDocument(_FileData))
                            {
                                // With incremental update off, Syncfusion writes the whole
                                // document anew instead of appending changes to the original
                                // bytes. The result replaces both the file on disk and f_data, and
                                // the log entry is saved with the re-serialized JSON.
                                _Document.FileStructure.IncrementalUpdate = false;
                                _Document.Save(ms);
                            }

                            byte[] databytes = ms.ToArray();
                            _File.f_data = databytes;
                            System.IO.File.WriteAllBytes(_File.f_path, databytes);
                        }
                        _Item.DataAfter = NorsarixJsonConvert.SerializeObject(_File);
                        DBConnection.InsertOrReplace(_Item);
                    }
                    catch (Exception ex)
                    {
                        // This per-entry catch reports one unreadable PDF and moves on to the next
                        // entry, while the outer catch covers the query itself.
                        iMobInsightsClient.Report(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                iMobInsightsClient.Report(ex);
            }
        }

        /// <summary>
        /// Runs for databases at 2.55 or older. It sets the stored order of two settings to 1 and
        /// 3, the same orders InitializeData gives them when it creates them; errors are reported,
        /// not thrown.
        /// </summary>
        private void ZENTENIX_299()
        {
            try
            {
                var sql = $"UPDATE SettingViewModel SET SettingOrder = 1 WHERE Key = 'BusinessCategory'";
                Instance.DBConnection.Execute(sql);

                sql = $"UPDATE SettingViewModel SET SettingOrder = 3 WHERE Key = 'SynchroFrequency'";
                Instance.DBConnection.Execute(sql);
            }
            catch (Exception ex)
            {
                iMobInsightsClient.Report(ex);
            }
        }

        private void ReplaceHttpByHttps()
        {
            App.Setup.Url = App.Setup.Url.Replace("http://", "https://");
            App.Setup.InsertOrUpdate();
        }

        /// <summary>
        /// Filled by ReadDMSVersion on each InitializeData run.
        /// </summary>
        public DMSVersion DMSVersion { get; set; }

        /// <summary>
        /// After switching back to the previous menu type, the detail page's title is set to the
        /// selected item's name, the same title the flyout handler restores on close.
        /// </summary>
        public async Task ReturnToPreviousPage()
        {
            await MenuPage.SelectMenuPage(MenuPage.PreviousMenuType);
            var _BaseViewModel = (App.Current.FlyoutPage.Detail as NavigationPage).CurrentPage.BindingContext as BaseViewModel;
            if (_BaseViewModel != null)
            {
                _BaseViewModel.Title = this.MenuPage.MenuPageItemSelection.ItemName;
            }
        }

        /// <summary>
        /// Does nothing when the database file does not exist. Under the lock, the connection is
        /// closed so no open connection writes to the file during the copy. The file is copied to
        /// the same path plus ".bcksync", and a new connection is opened, while other threads
        /// reading DBConnection wait on the same lock.
        /// </summary>
        public void BackupDatabase()
        {
            string _OrigineFile = Instance.DBConnection.DatabasePath;
            string _DestinationFile = _OrigineFile + ".bcksync";
            if (PlatformServices.Get<IDS_FileIO>().FileExists(_OrigineFile))
            {
                lock(Instance.DBConnection.LOCK_TOKEN)
                {
                    PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("BackupDatabase Before Close DBConnection");
                    Instance.DBConnection.Close();
                    PlatformServices.Get<IDS_FileIO>().CopyFile(_OrigineFile, _DestinationFile);
                    Instance.DBConnection = PlatformServices.Get<solbeRel.DependencyServices.IDS_Tools>().GetNewConnection();
                    PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("BackupDatabase After GetNewConnection");
                }
            }
        }

        /// <summary>
        /// Needs a current connection, since it locks on its token. The connection is closed and
        /// dropped, and the ".bcksync" copy made by BackupDatabase is put back; without a backup,
        /// the file is deleted so the new connection starts empty. App.Setup is cleared so the rest
        /// of InitializeData reads the setup again from the restored file.
        /// </summary>
        public void RestoreDatabase()
        {
            lock (Instance.DBConnection.LOCK_TOKEN)
            {
                string _FileToDelete = Instance.DBConnection.DatabasePath;
                string _FileToRestore = _FileToDelete + ".bcksync";
                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("RestoreDatabase Before Close DBConnection");
                Instance.DBConnection.Close();
                Instance.DBConnection = null;
                if (PlatformServices.Get<IDS_FileIO>().FileExists(_FileToRestore))
                {
                    PlatformServices.Get<IDS_FileIO>().CopyFile(_FileToRestore, _FileToDelete);
                }
                else
                {
                    PlatformServices.Get<IDS_FileIO>().DeleteFile(_FileToDelete);
                }
                App.Setup = null;
                
                Instance.DBConnection = PlatformServices.Get<IDS_Tools>().GetNewConnection();
                PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("RestoreDatabase After GetNewConnection");

            }
        }

        public string GetDataDirectory()
        {
            return PlatformServices.Get<IDS_FileIO>().GetDataDirectory();
        }

        /// <summary>
        /// Casts the result of the type-based overload; TViewModel is also the type key used in the
        /// cache.
        /// </summary>
        internal TViewModel GetViewModelFromModel<TViewModel>(BaseModel model)
        where TViewModel : BaseViewModel,new()
        {
            return (TViewModel)GetViewModelFromModel(typeof(TViewModel), model);
        }

        /// <summary>
        /// Needs InitializeData to have created the cache, and a null model gives null. The inner
        /// map for a type is created on its first use.
        /// </summary>
        internal BaseViewModel GetViewModelFromModel(Type viewModelType, BaseModel model)
        {
            if (model == null)
                return null;

            Dictionary<Guid, BaseViewModel> _ViewModelsByGuid;
            if (!_CacheViewModel.TryGetValue(viewModelType, out _ViewModelsByGuid))
            {
                _ViewModelsByGuid = new Dictionary<Guid, BaseViewModel>();
                _CacheViewModel.Add(viewModelType, _ViewModelsByGuid);
            }
            // Si le model est déjà un view model, on le met en cache dans la liste des view models du type adéquat, et on le retourne
            BaseViewModel _BaseViewModel = null;
            // A model that is already a view model is stored under its own GUID, replacing any
            // earlier entry, and returned unchanged without SetModel.
            if ((_BaseViewModel = model as BaseViewModel) != null)
            {
                _ViewModelsByGuid[_BaseViewModel.GUID] = _BaseViewModel;
            }
            else
            {
                // For a plain model, the view model cached under its GUID is reused. A new one is
                // made with the parameterless constructor when none is cached or the entry holds
                // the null that GetViewModelByKey stores on a miss. Example: two calls with models
                // sharing one GUID return the same instance, loaded by SetModel from the second
                // model.
                if (!_ViewModelsByGuid.TryGetValue(model.GUID, out _BaseViewModel)) 
                {
                    _BaseViewModel = (BaseViewModel)Activator.CreateInstance(viewModelType);
                    _ViewModelsByGuid.Add(model.GUID, _BaseViewModel);
                }
                else if (_BaseViewModel == null)
                {
                    _BaseViewModel = (BaseViewModel)Activator.CreateInstance(viewModelType);
                    _ViewModelsByGuid[model.GUID] = _BaseViewModel;
                }
                _BaseViewModel.SetModel(model);
            }
            return _BaseViewModel;
        }

        public TViewModel GetViewModelByKey<TViewModel>(Guid key)
        where TViewModel : BaseViewModel,new()
        {
            return (TViewModel)GetViewModelByKey(typeof(TViewModel), key);
        }

        /// <summary>
        /// Guid.Empty returns null without touching the cache or the database, and a cache hit is
        /// returned as is. Otherwise the type's records are queried with a GUID-equals filter. More
        /// than one match throws NorsarixException, a single match is returned, and no match stores
        /// null under the key, so later calls for that key return null from the cache without a
        /// query.
        /// </summary>
        public BaseViewModel GetViewModelByKey(Type viewModelType, Guid key)
        {
            BaseViewModel _BaseViewModel = null;

            if (key != Guid.Empty)
            {
                Dictionary<Guid, BaseViewModel> _ViewModelsByGuid;
                if (!(_CacheViewModel.TryGetValue(viewModelType, out _ViewModelsByGuid) && _ViewModelsByGuid.TryGetValue(key, out _BaseViewModel)))
                {
                    // faire appel a la base de données pour la clé
                    var _SearchFilterViewModel = new SearchFilterViewModel(viewModelType);
                    _SearchFilterViewModel.CriteriumList["GUID"].Value = key;
                    _SearchFilterViewModel.CriteriumList["GUID"].Operator = eTypeOperator.Equals;
                    var  _ListBaseViewModel = BaseListViewModel.GetByFilters_(viewModelType, null, _SearchFilterViewModel);
                    if (_ListBaseViewModel.Count > 1)
                    {
                        throw new NorsarixException("more than one element for the key " + key + " on the view model " + viewModelType.Name);
                    }
                    else
                    {
                        _BaseViewModel = _ListBaseViewModel.FirstOrDefault();
                        if (_BaseViewModel == null)
                        {
                            // _ViewModelsByGuid is null here when the type had no inner map,
                            // because TryGetValue sets its out value to null when it fails.
                            if (_ViewModelsByGuid == null)
                            {
                                _ViewModelsByGuid = new Dictionary<Guid, BaseViewModel>();
                                _CacheViewModel.Add(viewModelType, _ViewModelsByGuid);
                            }
                            _ViewModelsByGuid.Add(key, _BaseViewModel);
                        }
                    }
                }
            }

            return _BaseViewModel;

        }
        /// <summary>
        /// These static flags can be set before CreateInstance, and InitializeData does not reset
        /// them.
        /// </summary>
        public static Guid? CheckGUID
        {
            get;
            set;
        }

        public static bool ShouldOpenSettings
        {
            get;
            set;
        }

        public static bool ShouldOpenAppUpdate
        {
            get;
            set;
        }


        #region Singleton pour la récupération par nom de classe

        /// <summary>
        /// Built once, on first read, by reflecting over the zenteNix assembly. It holds every type
        /// deriving directly or indirectly from BaseModel in any namespace, keyed by simple name,
        /// so two such types sharing a name would make ToDictionary throw.
        /// </summary>
        private Dictionary<string, Type> _ModelTypesByName;
        public Dictionary<string, Type> ModelTypesByName
        {
            get
            {
                if (_ModelTypesByName == null)
                {
                    var _Types = Assembly.Load(new AssemblyName("zenteNix")).DefinedTypes.Where(type => type.IsSubclassOf(typeof(BaseModel))).Select(type => type.AsType()).ToList();
                    _ModelTypesByName = _Types.ToDictionary(t => t.Name, t => t); // pour pouvoir faire des recherches par le nom de la classe
                }
                return _ModelTypesByName;
            }
        }

        /// <summary>
        /// Built lazily in the same way, but limited to BaseViewModel subclasses in the
        /// zenteNix.ViewModels namespace; a view model elsewhere cannot be found by name.
        /// </summary>
        private Dictionary<string, Type> _ViewModelTypesByName;
        public Dictionary<string, Type> ViewModelTypesByName
        {
            get
            {
                if (_ViewModelTypesByName == null)
                {
                    var _Types = Assembly.Load(new AssemblyName("zenteNix")).DefinedTypes.Where(type => type.Namespace == "zenteNix.ViewModels" && type.IsSubclassOf(typeof(BaseViewModel))).Select(type => type.AsType()).ToList();
                    _ViewModelTypesByName = _Types.ToDictionary(t => t.Name, t => t); // pour pouvoir faire des recherches par le nom de la classe
                }
                return _ViewModelTypesByName;
            }
        }

        /// <summary>
        /// Built lazily in the same way for BaseView subclasses in the zenteNix.Views namespace.
        /// </summary>
        private Dictionary<string, Type> _ViewTypesByName;
        public Dictionary<string, Type> ViewTypesByName
        {
            get
            {
                if (_ViewTypesByName == null)
                {
                    var _Types = Assembly.Load(new AssemblyName("zenteNix")).DefinedTypes.Where(type => type.Namespace == "zenteNix.Views" && type.IsSubclassOf(typeof(BaseView))).Select(type => type.AsType()).ToList();
                    _ViewTypesByName = _Types.ToDictionary(t => t.Name, t => t); // pour pouvoir faire des recherches par le nom de la classe
                }
                return _ViewTypesByName;
            }
        }
        #endregion
    }
}
