/*
 * Holds the state of a synchronization screen: a list of items, each with a translated title, an
 * optional last-synchronization time and an enabled flag. SynchroViewModel builds the list once in
 * its constructor and exposes it without a setter, so callers change item fields rather than
 * replace the list.
 */
using System.Collections.Generic;

namespace zenteNix.ViewModels
{
    class SynchroItemViewModel : BaseViewModel
    {
        private System.DateTime? _LastSynchro = null;
        private bool _Enabled = false;

        public System.DateTime? LastSynchro
        {
            get { return this._LastSynchro; }
            set
            {
                // A notification is raised only on a real change, so assigning the same value,
                // including null over null, raises nothing.
                if (this._LastSynchro != value)
                {
                    this._LastSynchro = value;
                    this.RaisePropertyChanged("LastSynchro");
                }
            }
        }

        public bool Enabled
        {
            get { return this._Enabled; }
            set
            {
                if (this._Enabled != value)
                {
                    this._Enabled = value;
                    this.RaisePropertyChanged("Enabled");
                }
            }
        }
    }

    class SynchroViewModel : BaseViewModel
    {
        private List<SynchroItemViewModel> _SynchroList = null;

        public List<SynchroItemViewModel> SynchroList { get { return this._SynchroList; } }

        public SynchroViewModel()
        {
            base.Title = Translate["IS_synchronisation"];
            // Four items in a fixed order, and only the first, the update item, starts enabled.
            this._SynchroList = new List<SynchroItemViewModel>() { 
                new SynchroItemViewModel() { Title = Translate["IS_Update"], Enabled = true },
                new SynchroItemViewModel() { Title = Translate["IS_stock"], Enabled = false },
                new SynchroItemViewModel() { Title = Translate["IS_catalogs"], Enabled = false },
                new SynchroItemViewModel() { Title = Translate["IS_counties_cities"], Enabled = false }
            };
        }
    }
}
