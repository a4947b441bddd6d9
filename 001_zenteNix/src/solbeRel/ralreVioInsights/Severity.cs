namespace solbeRel.ralreVioInsights
{
    /// <summary>
    /// The values of solbeRel.iMobInsights.Severity under this namespace.
    /// </summary>
    public static class Severity
    {
        public const iMobInsights.Severity Error = iMobInsights.Severity.Error;
    }
}
