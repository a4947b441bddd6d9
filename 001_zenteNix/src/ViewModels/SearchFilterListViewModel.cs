using System;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// The saved filters of one view model type, with its Default filter (used while no other is
    /// chosen), its Master filter (added to every filter but the quick search) and its Template
    /// filter (copied into each new filter).
    /// </summary>
    public class SearchFilterListViewModel : BaseListViewModel<SearchFilterViewModel>
    {
        #region Fields

        private Type _SearchViewModelType;
        private SearchFilterViewModel _Default;
        private SearchFilterViewModel _MasterFilter;
        private SearchFilterViewModel _TemplateFilter;

        #endregion

        #region Constructor

        public SearchFilterListViewModel(Type viewModelType)
        {
            _SearchViewModelType = viewModelType;
            NbItemToLoad = 0;

            // Only the filters saved for this view model type are read. The filters of a filter
            // list itself are not restricted, which also ends the chain of nested filter lists.
            if (viewModelType != typeof(SearchFilterViewModel))
            {
                SearchFilters.Default["SearchViewModelName"].Value = viewModelType.Name;
            }
        }

        #endregion

        #region Properties

        public SearchFilterViewModel Default
        {
            get
            {
                if (_Default == null)
                {
                    _Default = new SearchFilterViewModel(_SearchViewModelType) { IsEditable = false };
                }
                return _Default;
            }
        }

        public bool HasMasterFilter => _MasterFilter != null;

        public SearchFilterViewModel MasterFilter
        {
            get
            {
                if (_MasterFilter == null)
                {
                    _MasterFilter = new SearchFilterViewModel(_SearchViewModelType);
                }
                return _MasterFilter;
            }
        }

        public bool HasTemplateFilter => _TemplateFilter != null;

        public SearchFilterViewModel TemplateFilter
        {
            get
            {
                if (_TemplateFilter == null)
                {
                    _TemplateFilter = new SearchFilterViewModel(_SearchViewModelType);
                }
                return _TemplateFilter;
            }
        }

        #endregion
    }
}
