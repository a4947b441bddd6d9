namespace zenteNix.ViewModels
{
    /// <summary>
    /// Comparison of a search criterium; Like matches anywhere in the column.
    /// </summary>
    public enum eTypeOperator
    {
        Equals,
        NotEquals,
        Like,
        List,
        IsNull,
        NotIsNull,
        LowerThan,
        LowerThanEquals,
        GreaterThanEquals
    }

    /// <summary>
    /// Kind of statement BaseListViewModel builds for a view model type.
    /// </summary>
    public enum eTypeQuery
    {
        Select,
        Count,
        Delete
    }
}
