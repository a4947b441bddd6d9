/*
 * Extends the typed list view model in two ways: one variant keeps a weak link to an owning parent
 * view model, and the other presents its loaded items as groups keyed by a caller-supplied
 * selector. The grouped variant builds its Groups collection on demand from the current items. It
 * orders them by the group key, in the direction recorded for GroupFieldName in the pagination
 * sort fields. Each search, paging read, delete and offset reset runs the base behaviour first and
 * then raises a change notice for Groups, so bound views re-read it and get a freshly built set.
 */
using zenteNix.Helpers;
using zenteNix.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zenteNix.ViewModels
{
    public class BaseListViewModel<TViewModel, TViewModelParent> : BaseListViewModel<TViewModel>
        where TViewModel : BaseViewModel, new()
        where TViewModelParent : BaseViewModel, new()
    {
        #region Variables

        /// <summary>
        /// Held weakly so the list does not keep its parent alive; the parent can be collected
        /// while this list survives.
        /// </summary>
        WeakReference<TViewModelParent> _Parent = null;

        #endregion

        #region Constructor

        public BaseListViewModel(TViewModelParent parent)
        {
            this.Parent = parent;
        }

        #endregion

        #region Properties

        public TViewModelParent Parent
        {
            get
            {
                // Returns null both when no parent was ever set and when the target has since been
                // collected.
                if (_Parent != null && _Parent.TryGetTarget(out TViewModelParent result))
                {
                    return result;
                }
                return null;
            }
            set
            {
                // Compares against the resolved Parent, so once the parent has been collected it
                // reads as null, and assigning null then skips the notice.
                if (Parent != value)
                {
                    _Parent = new WeakReference<TViewModelParent>(value);
                    RaisePropertyChanged("Parent");
                }
            }
        }



        #endregion

    }

    public class BaseGroupListViewModel<TViewModel, TGroupViewModel> : BaseListViewModel<TViewModel>
        where TViewModel : BaseViewModel, new()
        where TGroupViewModel : IBaseGroupViewModel, new()
    {
        #region Variables

        Func<TViewModel, object> _GroupFieldFunc = null;

        #endregion

        #region Properties

        public Func<TViewModel, object> GroupFieldFunc
        {
            get { return _GroupFieldFunc; }
            set { _GroupFieldFunc = value; }
        }

        public string GroupFieldName { get; set; }



        public IrObservableCollection<TGroupViewModel> Groups
        {
            get
            {
                if (GroupFieldName == null || GroupFieldFunc == null)
                    throw new NorsarixException("GroupFieldName should be initialized for " + ViewModelType.Name, null);
                var items = (IrObservableCollection<TViewModel>)_Items;
                SortFieldViewModel sortField;
                eSort sortWay;
                // The direction comes from the sort field registered under GroupFieldName; with no
                // sort fields, or no entry for that name, it defaults to ascending.
                if (((IPagination)this).CurrentSortFields != null && ((IPagination)this).CurrentSortFields.TryGetValue(GroupFieldName, out sortField))
                    sortWay = sortField.SortWay;
                else
                    sortWay = eSort.ASC;
                IEnumerable<TViewModel> query;
                if (sortWay == eSort.ASC)
                    query = items.AsQueryable().OrderBy(GroupFieldFunc);
                else
                    query = items.AsQueryable().OrderByDescending(GroupFieldFunc);

                // GroupBy keeps keys in order of first appearance, so the groups follow the sort:
                // items keyed B, A, B sorted ascending give group A with one item, then group B
                // with two.
                return new IrObservableCollection<TGroupViewModel>(
                    query.GroupBy(GroupFieldFunc)
                        .Select(grp =>
                        {
                            TGroupViewModel viewModel = new TGroupViewModel();
                            viewModel.Key = grp.Key;
                            viewModel.Items = grp;
                            return viewModel;
                        })
                        );
            }
        }





        #endregion

        #region Methods

        public async override Task SearchAsync(string filter, bool waitDelay = true)
        {
            await base.SearchAsync(filter, waitDelay);
            RaisePropertyChanged("Groups");
        }

        public override System.Collections.IList ReadNextData()
        {

            var result = base.ReadNextData();
            RaisePropertyChanged("Groups");
            return result;
        }




        public override void Delete(BaseViewModel viewModel)
        {
            base.Delete(viewModel);
            RaisePropertyChanged("Groups");
        }

        public override void ResetOffset()
        {
            base.ResetOffset();
            RaisePropertyChanged("Groups");
        }


        #endregion
    }
}
