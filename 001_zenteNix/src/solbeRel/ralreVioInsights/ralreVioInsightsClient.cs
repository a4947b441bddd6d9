/*
 * Forwards every error report unchanged to iMobInsightsClient.Report, keeping the same severity
 * and handled defaults under a second class name.
 */
using System;

namespace solbeRel.ralreVioInsights
{
    /// <summary>
    /// Other name of solbeRel.iMobInsights.iMobInsightsClient.
    /// </summary>
    public static class ralreVioInsightsClient
    {
        public static void Report(Exception exception, iMobInsights.Severity severity = iMobInsights.Severity.Error, bool handled = true)
        {
            iMobInsights.iMobInsightsClient.Report(exception, severity, handled);
        }
    }
}
