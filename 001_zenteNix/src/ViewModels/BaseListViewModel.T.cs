/*
 * Typed list view model whose item store and element type are fixed at construction. It exposes
 * the items as a typed collection and routes filter lookups through the non-generic base's
 * helpers, casting the results to TViewModel.
 */
using zenteNix.Helpers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace zenteNix.ViewModels
{
    public class BaseListViewModel<TViewModel> : BaseListViewModel, IEnumerable<TViewModel>
        where TViewModel : BaseViewModel, new()
    {
        #region Constructor

        public BaseListViewModel()
        {
            _ViewModelType = typeof(TViewModel);
            // Items, and Groups in the grouped subclass, cast _Items back to this type, so it must
            // stay an IrObservableCollection of TViewModel.
            _Items = new IrObservableCollection<TViewModel>();
        }

        #endregion

        #region Properties

        public IrObservableCollection<TViewModel> Items
        {
            get
            {
                return (IrObservableCollection<TViewModel>)_Items;
            }
        }



        #endregion

        #region Methods

        public List<TViewModel> GetByFilters(params SearchFilterViewModel[] filters)
        {
            return BaseListViewModel.GetByFilters_(typeof(TViewModel), this, filters)
                .Cast<TViewModel>()
                .ToList();
        }
        static List<TViewModel> GetByFiltersDatabase(IPagination pagination = null, params SearchFilterViewModel[] filters)
        {
            return BaseListViewModel.GetByFiltersDatabase(typeof(TViewModel), pagination, filters)
                .Cast<TViewModel>()
                .ToList();
        }

        /// <summary>
        /// Wraps the inherited non-generic enumerator by casting it to the typed interface.
        /// </summary>
        IEnumerator<TViewModel> IEnumerable<TViewModel>.GetEnumerator()
        {
            return (IEnumerator<TViewModel>)this.GetEnumerator();
        }

        #endregion
    }
}
