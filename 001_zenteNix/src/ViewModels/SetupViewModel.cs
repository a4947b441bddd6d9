/*
 * Holds one setup record and its connection and display values; the SQLite.Net attributes map it
 * to a table and JsonIgnore keeps the deletable flag out of JSON. Every property reads and writes
 * through the base class value accessors, apart from EnableReset, SettingListViewModel and
 * DefaultStrokeColor, which are computed. The setting list is built on first access, filtered to
 * this record's Setup_Guid, and then cached. InsertOrUpdate saves the record first, then saves its
 * new or changed settings under the same Guid. Setup_Guid should therefore be set before the
 * setting list is first read.
 */
using System;
using zenteNix.Models;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using Xamarin.Forms;

namespace zenteNix.ViewModels
{
    [GuidColumn("Setup_Guid", null)]
    [IsDeletableColumn("Setup_is_deletable", "SetupViewModel")]
    [DisableLog]
    public class SetupViewModel : BaseViewModel
    {
        #region private members
        private SettingListViewModel _SettingListViewModel;
        #endregion

        #region constructor
        public SetupViewModel() : base()
        {
            // Assigning this through the property also raises the EnableReset change, so a new
            // instance starts with reset disabled.
            this.FromInstallation = true;
            this.Title = Translate["IS_setup"];
            this.Url = "https://i2c.example";
        }
        #endregion

        #region Property
        [PrimaryKey()]
        public System.Guid Setup_Guid
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }
        
        [NotNull()]
        [Default(0)]
        [JsonIgnore()]
        public bool Setup_is_deletable
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        
        /// <summary>
        /// The subdomain
        /// </summary>
        public string Domain
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public string MfrUser
        {
            get { return GetInputValue(); }
            // The value is stored upper-cased, so "abc" is kept as "ABC"; null stays null because
            // of the ?. operator.
            set { SetInputValue(value?.ToUpper()); }
        }

        public string Password
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// The url
        /// </summary>
        public string Url
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public string Login
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public int LastSequenceNumber
        {
            get { return GetInputValue(); }
            set { SetInputValue(value);  }
        }

        /// <summary>
        /// enabled to reset ?
        /// </summary>
        public bool EnableReset => !FromInstallation;

        /// <summary>
        /// Indicates that this ViewModel is call from installation utility
        /// </summary>
        public bool FromInstallation
        {
            get { return GetInputValue(); }
            // EnableReset is derived from this flag and has no setter of its own, so its change
            // must be raised here for bindings to refresh.
            set { SetInputValue(value); RaisePropertyChanged(nameof(EnableReset),false); }
        }
        
        /// <summary>
        /// The collection of available setting of the database
        /// </summary>
        [Ignore()]
        public SettingListViewModel SettingListViewModel
        {
            get
            {
                // The list is created only once, so a Setup_Guid assigned after the first access
                // never re-filters it.
                if (_SettingListViewModel == null)
                {
                    _SettingListViewModel = new SettingListViewModel();
                    _SettingListViewModel.NbItemToLoad = 0;
                    // With an empty Guid, no filter is applied and nothing is read, so the cached
                    // list stays empty until this instance is discarded.
                    if (this.Setup_Guid != Guid.Empty)
                    {
                        _SettingListViewModel.SearchFilters.Default.CriteriumList[nameof(SettingViewModel.Setup_Guid)].Value = this.Setup_Guid;
                        _SettingListViewModel.SearchFilters.Default.CriteriumList[nameof(SettingViewModel.Setup_Guid)].Operator = eTypeOperator.Equals;
                        // The offset is reset before reading so the load starts from the first
                        // matching setting.
                        _SettingListViewModel.ResetOffset();
                        _SettingListViewModel.ReadNextData();
                    }
                }
                return _SettingListViewModel;
            }
        }

        public bool DemoMode
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public DateTime? LastSynchroDate
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Ignore()]
        public Color DefaultStrokeColor
        {
            // Only the uint column is stored because this property is marked Ignore, and every
            // read rebuilds the Color from it.
            get { return Color.FromUint(DefaultStrokeColorUint); }
            set { DefaultStrokeColorUint = value.ToUInt(); }
        }

        public uint DefaultStrokeColorUint
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }
        #endregion

        #region methods
        public override Models.Log InsertOrUpdate()
        {
            // The base save runs first and its log is the one returned; the logs from saving the
            // settings are discarded.
            var log = base.InsertOrUpdate();
            //Propagate the change to the setting too
            foreach (SettingViewModel item in this.SettingListViewModel.Items)
            {
                // Unchanged settings are skipped. Changed ones are re-stamped with this Setup_Guid
                // so they point at this record even if they were added while the Guid was still
                // empty.
                if (item.IsNew || item.IsModified)
                {
                    item.Setup_Guid = this.Setup_Guid;
                    item.InsertOrUpdate();
                }
            }
            return log;
        }
        #endregion
    }
}
