/*
 * Severity levels written into each report line; Report uses Error by default.
 */
namespace solbeRel.iMobInsights
{
    public enum Severity
    {
        Warning,
        Error,
        Critical
    }
}
