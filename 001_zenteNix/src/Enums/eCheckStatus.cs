namespace zenteNix.Enums
{
    /// <summary>
    /// Values of CheckViewModel.Status (mchk_pos).
    /// </summary>
    public enum eCheckStatus
    {
        ToDo = 0,
        Done = 1
    }
}
