namespace zenteNix.Views
{
    /// <summary>
    /// Whether tapping a list row opens its detail view (Optional) or not (None).
    /// </summary>
    public enum ESelection
    {
        None,
        Optional
    }
}
