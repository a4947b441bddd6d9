namespace zenteNix.ViewModels
{
    /// <summary>
    /// The search-box filter: its criteria share the typed text and any one of them may match.
    /// </summary>
    public class QuickSearchFilterViewModel : SearchFilterViewModel
    {
    }
}
