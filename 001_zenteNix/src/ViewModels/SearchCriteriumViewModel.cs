using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.Models;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// One criterium of a search filter, stored with the filter through SearchFilter_GUID; its
    /// value is kept in ValueJson.
    /// </summary>
    [GuidColumn("SearchCriterium_GUID")]
    [DisableLog]
    public class SearchCriteriumViewModel : BaseViewModel
    {
        #region Fields

        private SearchFilterViewModel _SearchFilter;
        private object _Value;

        #endregion

        #region Constructors

        public SearchCriteriumViewModel()
        {
        }

        public SearchCriteriumViewModel(SearchFilterViewModel searchFilter) : this()
        {
            _SearchFilter = searchFilter;
        }

        #endregion

        #region Properties

        [PrimaryKey]
        public Guid SearchCriterium_GUID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        [NotNull]
        [ForeignKey(typeof(SearchFilterViewModel))]
        public Guid SearchFilter_GUID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Property of the filtered view model, or a path through sub-properties.
        /// </summary>
        public string FieldName
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public eTypeOperator Operator
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Optional condition template; {0} receives the qualified column.
        /// </summary>
        public string SQL
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public string CategoryTitle
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        public string ValueJson
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// Alias of the joined table the condition applies to, set while a query is built.
        /// </summary>
        [Ignore]
        public string Alias { get; set; }

        /// <summary>
        /// The filter given to the constructor, otherwise the one stored under SearchFilter_GUID.
        /// </summary>
        [Ignore]
        public SearchFilterViewModel SearchFilter
        {
            get { return _SearchFilter ?? MainController.Instance.GetViewModelByKey<SearchFilterViewModel>(SearchFilter_GUID); }
            set { _SearchFilter = value; }
        }

        [Ignore]
        public object Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The value is written to ValueJson only when the criterium is saved.
        /// </summary>
        public override void OnSaving()
        {
            base.OnSaving();

            CriteriumValue crt = null;
            if (Value is BaseViewModel)
            {
                crt = new CriteriumValue { Key = ((BaseViewModel)Value).GUID, ViewModelTypeName = Value.GetType().Name };
            }
            else if (Value != null)
            {
                crt = new CriteriumValue { Value = Value, ValueType = Value.GetType().FullName };
            }
            ValueJson = crt == null ? null : NorsarixJsonConvert.SerializeObject(crt);
        }

        /// <summary>
        /// A stored row gets its value back from ValueJson.
        /// </summary>
        public override bool EndInit()
        {
            CriteriumValue crt = ValueJson == null ? null : NorsarixJsonConvert.DeserializeObject<CriteriumValue>(ValueJson);
            if (crt?.Key != null)
            {
                _Value = MainController.Instance.GetViewModelByKey(MainController.Instance.ViewModelTypesByName[crt.ViewModelTypeName], crt.Key.Value);
            }
            else if (crt?.Value != null && crt.ValueType != null)
            {
                _Value = Tools.ChangeType(crt.Value, Type.GetType(crt.ValueType));
            }
            else
            {
                _Value = crt?.Value;
            }
            return base.EndInit();
        }

        #endregion
    }
}
