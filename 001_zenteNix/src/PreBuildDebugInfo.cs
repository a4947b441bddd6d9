/*
 * Exposes one static Developer instance whose login, email address and display name are fixed,
 * read-only strings.
 */
namespace zenteNix
{
    public static class PreBuildDebugInfo
    {
        public static Developer Developer = new Developer();
    }

    public class Developer
    {
        public string Login
        {
            get { return @"VssAdministrator"; }
        }

        public string EmailAddress
        {
            get { return ""; }
        }

        public string DisplayName
        {
            get { return ""; }
        }
    }
}
