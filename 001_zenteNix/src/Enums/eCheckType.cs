namespace zenteNix.Enums
{
    /// <summary>
    /// Values of CheckViewModel.CheckType (mchk_type); 0 to 3 as CheckTypeDisplay shows them.
    /// </summary>
    public enum eCheckType
    {
        CheckOut = 0,
        CheckIn = 1,
        Expertise = 2,
        StockCheck = 3,
        Control_Safety_Environment_Teams = 4
    }
}
