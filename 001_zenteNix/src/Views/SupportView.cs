namespace zenteNix.Views
{
    /// <summary>
    /// Screen of the hidden Support menu entry.
    /// </summary>
    public class SupportView : BaseView
    {
    }
}
