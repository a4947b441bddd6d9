namespace zenteNix.ViewModels
{
    /// <summary>
    /// Display mode of the check list; Day and Week hold the number of days the previous and next
    /// buttons move by.
    /// </summary>
    public enum eTypeView
    {
        Day = 1,
        Week = 7,
        Alerts,
        Todo
    }
}
