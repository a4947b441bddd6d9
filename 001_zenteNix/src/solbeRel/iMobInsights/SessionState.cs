/*
 * States passed to ChangeSessionState, which only logs them.
 */
namespace solbeRel.iMobInsights
{
    public enum SessionState
    {
        Started,
        Stopped
    }
}
