/*
 * Keeps a search filter that is itself the list of its search criteria, loaded lazily from storage
 * by the filter GUID, next to a sort field list that is also loaded lazily. The indexer returns
 * the criterion for a field name and creates and registers one on first use, so callers can set
 * values without checking that it exists. Property changes on loaded or indexer-created criteria
 * and on loaded sort fields are raised again on the filter. On save, each child is deleted if it
 * is marked deleted, or else stamped with the filter GUID and inserted or updated. Deleting the
 * filter deletes every child.
 */
using solbeRel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Models;
using zenteNix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite.Net.Attributes;
using Newtonsoft.Json;

namespace zenteNix.ViewModels
{
    [GuidColumn( GuidColumnAccessor = "SearchFilter_GUID")]
    [IsDeletableColumn(IsDeletableColumnName = "SearchFilter_is_deletable")]
    [DisableLog]
    public class SearchFilterViewModel : BaseListViewModel<SearchCriteriumViewModel>
    {
        public SearchFilterViewModel()
        {
            NbItemToLoad = 0;
            IsEditable = true;
        }

        BaseGroupListViewModel<SearchCriteriumOrSortViewModel, SearchCriteriumOrSortGroupViewModel> _ListSearchCriteriumOrSort;
        public BaseGroupListViewModel<SearchCriteriumOrSortViewModel, SearchCriteriumOrSortGroupViewModel> GroupSearchCriteriumOrSort
        {
            get
            {
                // Built only on first access and then cached, so criteria or sort fields added
                // later, for example through the indexer, are not wrapped into this grouped list.
                if (_ListSearchCriteriumOrSort == null)
                {
                    _ListSearchCriteriumOrSort = new BaseGroupListViewModel<SearchCriteriumOrSortViewModel, SearchCriteriumOrSortGroupViewModel>();
                    _ListSearchCriteriumOrSort.GroupFieldName = nameof(SearchCriteriumOrSortViewModel.CategoryTitle);
                    _ListSearchCriteriumOrSort.GroupFieldFunc = (vm => vm.CategoryTitle);
                    // Reading CriteriumList triggers the lazy criteria load, and criteria are
                    // added before sort fields.
                    foreach (SearchCriteriumViewModel vm in CriteriumList.Items)
                    {
                        _ListSearchCriteriumOrSort.Items.Add(new SearchCriteriumOrSortViewModel { Criterium = vm });
                    }
                    foreach (SortFieldViewModel vm in SortFieldList.Items)
                    {
                        _ListSearchCriteriumOrSort.Items.Add(new SearchCriteriumOrSortViewModel { SortField = vm });
                    }
                }
                return _ListSearchCriteriumOrSort;
            }
        }

        public Helpers.IrObservableCollection<SearchCriteriumOrSortGroupViewModel> Groups => GroupSearchCriteriumOrSort.Groups;

        /// <summary>
        /// Only the type's Name is kept; SearchViewModelType resolves it back through the
        /// controller's name lookup.
        /// </summary>
        public SearchFilterViewModel(Type searchViewModelType)
            : this()
        {
            SearchViewModelName = searchViewModelType.Name;
        }

        /// <summary>
        /// Maps FieldName to its criterion and is filled by the CriteriumList load and by the
        /// indexer; if two loaded criteria share a field name, the later one wins.
        /// </summary>
        Dictionary<string, SearchCriteriumViewModel> _CriteriumDico = new Dictionary<string, SearchCriteriumViewModel>();

        #region Fields

        [PrimaryKey]
        public Guid SearchFilter_GUID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }


        [NotNull, Default(0), JsonIgnore]
        public bool SearchFilter_is_deletable
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        #endregion
        #region FilterTitle

        [Input("IS_title")]
        public string FilterTitle
        {
            get { return GetInputValue(); }
            // Title is derived from FilterTitle, so its change is raised as well.
            set { SetInputValue(value); RaisePropertyChanged(TitlePropertyName); }
        }

        public override string Title
        {
            get
            {
                // With FilterTitle "Open" the result is the IS_editfilter translation followed by
                // " (Open)"; a null FilterTitle gives the translation alone.
                return Translator.Instance["IS_editfilter"] + (FilterTitle != null ? " (" + FilterTitle + ")" : "");
            }
        }
        #endregion FilterTitle

        #region SearchViewModelName

        public string SearchViewModelName
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [Ignore]
        public Type SearchViewModelType
        {
            get
            {
                if (SearchViewModelName == null)
                    return null;
                return MainController.Instance.ViewModelTypesByName[SearchViewModelName];
            }
        }
        #endregion SearchViewModelName

        #region CriteriumList

        [Ignore]
        public SearchFilterViewModel CriteriumList
        {
            get
            {
                // Loads only once, while the list is still empty, and returns this, so
                // CriteriumList.Items is this filter's own Items.
                if (GUID != Guid.Empty && Items.Count == 0)
                {
                    NbItemToLoad = 0;
                    // The default search filter is set before reading, so the read returns only
                    // criteria linked to this filter.
                    SearchFilters.Default["SearchFilter_GUID"].Value = SearchFilter_GUID;
                    if (SearchFilter_GUID != Guid.Empty)
                    {
                        ResetOffset();
                        ReadNextData(); // lecture des critères de recherche liés à SearchFilter_GUID
                        foreach (SearchCriteriumViewModel criterium in Items)
                        {
                            // Indexes each loaded criterion by field name and forwards its
                            // changes, so the indexer finds stored criteria instead of creating
                            // duplicates.
                            _CriteriumDico[criterium.FieldName] = criterium;
                            criterium.PropertyChanged += Criterium_PropertyChanged;
                        }
                    }

                }
                return this;
            }
        }

        /// <summary>
        /// Raised again under the same property name, so anyone listening to the filter sees edits
        /// made to its criteria and sort fields.
        /// </summary>
        private void Criterium_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }



        /// <summary>
        /// Reads the dictionary without triggering the lazy load. A first this["City"] creates a
        /// criterion with FieldName "City" and Operator Equals (Like for a quick search filter),
        /// then stores and subscribes it. A second call returns the same instance.
        /// </summary>
        public SearchCriteriumViewModel this[string fieldName]
        {
            get
            {
                SearchCriteriumViewModel criteriumForCtx = null;
                if (!_CriteriumDico.TryGetValue(fieldName, out criteriumForCtx))
                {
                    criteriumForCtx = new SearchCriteriumViewModel(this);
                    criteriumForCtx.IsEditable = true;
                    // Quick search filters match on containment; every other filter matches whole
                    // values.
                    criteriumForCtx.Operator = (this is QuickSearchFilterViewModel) ? eTypeOperator.Like : eTypeOperator.Equals;
                    criteriumForCtx.FieldName = fieldName;
                    _CriteriumDico.Add(fieldName, criteriumForCtx);
                    Items.Add(criteriumForCtx);
                    criteriumForCtx.PropertyChanged += Criterium_PropertyChanged;
                }
                return criteriumForCtx;
            }
        }

        /// <summary>
        /// Dictionnaire des critères de recherche
        /// </summary>
        public Dictionary<string, SearchCriteriumViewModel> CriteriumDico { get { return _CriteriumDico; } }

        #endregion CriteriumList


        // Sauvegarder les critères
        public override void OnSaved()
        {
            // Sauvegarde des valeurs
            foreach (SearchCriteriumViewModel criteriumVM in CriteriumList.Items)
            {
                // A criterion marked deleted is removed from storage rather than saved.
                if (criteriumVM.IsDeleted)
                    criteriumVM.Delete();
                else
                {
                    // The GUID is stamped before saving, so a criterion created through the
                    // indexer is linked to this filter.
                    criteriumVM.SearchFilter_GUID = SearchFilter_GUID;
                    criteriumVM.InsertOrUpdate();
                }
            }
            // Sauvegarde des sorties
            foreach (SortFieldViewModel sortFieldVM in SortFieldList.Items)
            {
                if (sortFieldVM.IsDeleted)
                    sortFieldVM.Delete();
                else
                {
                    sortFieldVM.SearchFilter_GUID = SearchFilter_GUID;
                    sortFieldVM.InsertOrUpdate();
                }
            }
        }

        /// <summary>
        /// Reading CriteriumList and SortFieldList loads any children that are not loaded yet, so
        /// stored children are deleted even if they were never displayed.
        /// </summary>
        public override void OnDeleting()
        {
            base.OnDeleting();
            foreach (SearchCriteriumViewModel criteriumVM in CriteriumList.Items)
            {
                criteriumVM.Delete();
            }
            foreach (SortFieldViewModel sortFieldVM in SortFieldList.Items)
            {
                sortFieldVM.Delete();
            }
        }

        /// <summary>
        /// Makes sure a criterion exists for each name and clears its value; going through
        /// CriteriumList loads stored criteria first. For example, AddFields("A", "B") leaves
        /// criteria A and B with null values.
        /// </summary>
        public void AddFields(params string[] fieldsVMName)
        {
            foreach (var fieldVMName in fieldsVMName)
            {
                CriteriumList[fieldVMName].Value = null;
            }
        }

        #region SortFieldList
        BaseListViewModel<SortFieldViewModel> _SortFieldList;
        public BaseListViewModel<SortFieldViewModel> SortFieldList
        {
            get
            {
                // Built once. With an empty filter GUID it stays empty and unsubscribed, and a
                // GUID assigned later does not trigger a load.
                if (_SortFieldList == null)
                {
                    _SortFieldList = new BaseListViewModel<SortFieldViewModel>();
                    _SortFieldList.NbItemToLoad = 0;
                    if (SearchFilter_GUID == Guid.Empty) return _SortFieldList;
                    // Restricts the read to this filter's sort fields and restarts from the first
                    // offset.
                    _SortFieldList.SearchFilters.Default["SearchFilter_GUID"].Value = SearchFilter_GUID;
                    _SortFieldList.ResetOffset();
                    _SortFieldList.ReadNextData();
                    foreach (SortFieldViewModel sortField in _SortFieldList.Items)
                    {
                        sortField.PropertyChanged += Criterium_PropertyChanged;
                    }
                }
                return _SortFieldList;
            }
        }
        #endregion SortFieldList

        #region SortFieldName
        /// <summary>
        /// Nom du champ de tri
        /// </summary>
        [Input("IS_orderby", Association = "SortFieldList")]
        public string SortFieldName
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }
        #endregion SortFieldName


    }
}
