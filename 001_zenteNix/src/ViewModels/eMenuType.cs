namespace zenteNix.ViewModels
{
    /// <summary>
    /// Entries of the flyout menu, also the keys of the cached pages.
    /// </summary>
    public enum eMenuType
    {
        Checks,
        Setup,
        PrivacyPolicy,
        TermOfUse,
        Support
    }
}
