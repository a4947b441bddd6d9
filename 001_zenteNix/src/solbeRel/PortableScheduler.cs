using System.Threading.Tasks;

namespace solbeRel
{
    /// <summary>
    /// Task scheduler running its tasks at a thread priority; each platform supplies one
    /// (IDS_Tools.GetPriorityScheduler).
    /// </summary>
    public abstract class PortableScheduler : TaskScheduler
    {
    }
}
