namespace zenteNix.Models
{
    /// <summary>
    /// Operation of a Log row: C(reate), U(pdate).
    /// </summary>
    public enum eTypeLog
    {
        C,
        U
    }
}
