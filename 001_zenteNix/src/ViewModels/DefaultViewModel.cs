namespace zenteNix.ViewModels
{
    /// <summary>
    /// Binding context of views that only need the common members, such as Translate.
    /// </summary>
    public class DefaultViewModel : BaseViewModel
    {
    }
}
