namespace zenteNix.ViewModels
{
    /// <summary>
    /// Row of the filter editor: a criterium or a sort field, grouped by its category.
    /// </summary>
    public class SearchCriteriumOrSortViewModel : BaseViewModel
    {
        public SearchCriteriumViewModel Criterium { get; set; }

        public SortFieldViewModel SortField { get; set; }

        public string CategoryTitle => Criterium != null ? Criterium.CategoryTitle : SortField?.CategoryTitle;
    }

    public class SearchCriteriumOrSortGroupViewModel : BaseGroupViewModel<string, SearchCriteriumOrSortViewModel>
    {
    }
}
