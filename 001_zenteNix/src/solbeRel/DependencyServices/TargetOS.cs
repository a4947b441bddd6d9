/*
 * Operating systems the app targets; only Android is listed.
 */
namespace solbeRel.DependencyServices
{
    public enum TargetOS
    {
        Android
    }
}
