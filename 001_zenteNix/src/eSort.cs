namespace zenteNix
{
    /// <summary>
    /// Sort direction; the name is written as is into ORDER BY.
    /// </summary>
    public enum eSort
    {
        ASC,
        DESC
    }
}
