/*
 * Holds a process-wide mutable string LOCATION and a shared lock object TOKEN.
 */
#region Using Directive


#endregion

namespace zenteNix.WebServices
{
    public static class TokenLocation
    {
        public static string LOCATION;

        public static object TOKEN = new object();
    }
}
