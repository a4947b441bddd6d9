/*
 * Describes one sort criterion of a search filter: the field, its direction, case sensitivity and
 * a translated category title. It is stored with a foreign key to its filter. The owning filter is
 * either passed to the constructor or looked up through MainController by SearchFilter_GUID.
 * Changing SortWay raises a change for SortOrderIcon so the icon shown follows the direction.
 */
using zenteNix.Controllers;
using zenteNix.Models;
using solbeRel;
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using Xamarin.Forms;

namespace zenteNix.ViewModels
{
    [GuidColumn("SortField_GUID", null)]
    [IsDeletableColumn("SortField_is_deletable", "SortFieldViewModel")]
    [DisableLog]
    public class SortFieldViewModel : BaseViewModel
    {
        #region Constructors
        public SortFieldViewModel() : base()
        {
            this.IsEditable = true;
        }
        public SortFieldViewModel(SearchFilterViewModel filter) : this()
        {
            // A filter given here is not persisted, and SearchFilter prefers it over the Guid
            // lookup.
            this._SearchFilter = filter;
        }
        #endregion

        #region private members
        private SearchFilterViewModel _SearchFilter = null;
        #endregion
         
        #region Property
        [PrimaryKey()]
        public System.Guid SortField_GUID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }
        
        [NotNull()]
        [Default(0)]
        [JsonIgnore()]
        public bool SortField_is_deletable
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }
        
        [NotNull()]
        [ForeignKey(typeof(SearchFilterViewModel))]
        public System.Guid SearchFilter_GUID
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }

        /// <summary>
        /// If a filter was passed to the constructor, later changes to SearchFilter_GUID do not
        /// change what this returns.
        /// </summary>
        public SearchFilterViewModel SearchFilter => this._SearchFilter ?? MainController.Instance.GetViewModelByKey<SearchFilterViewModel>(this.SearchFilter_GUID);

        public string CategoryTitle
        {
            get
            {
                return GetInputValue();
            }
            set
            {
                // The translation of the given key is stored instead of the key, so reading the
                // property back returns translated text.
                this.SetInputValue((value == null) ? null : Translator.Instance[value]);
            }

        }

        public string Field
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }
        
        public eSort SortWay
        {
            get { return GetInputValue(); }
            // SortOrderIcon is computed from SortWay, so its change is raised here to update the
            // bound image.
            set { SetInputValue(value); RaisePropertyChanged(nameof(SortOrderIcon), false); }
        }

        public bool CaseSensitive
        {
            get { return GetInputValue(); }
            set { SetInputValue(value); }
        }
        [Ignore()]
        public ImageSource SortOrderIcon
        {
            // The returned file name becomes an ImageSource through Xamarin.Forms' implicit
            // conversion from string.
            get
            {
                // Any value other than ASC shows the descending icon.
                return (this.SortWay == eSort.ASC) ? "Ascending_Sorting_Black.png" : "Descending_Sorting_Black.png";
            }
        }
        #endregion
    }
}
