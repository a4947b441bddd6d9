namespace zenteNix.Helpers.Search
{
    /// <summary>
    /// Binding paths on a search filter being edited (a SearchFilterViewModel).
    /// </summary>
    public static class SearchFilter
    {
        public const string Groups = nameof(zenteNix.ViewModels.SearchFilterViewModel.Groups);
    }
}
