/*
 * Platform-supplied facts about the device: the kind of OS, the OS version as text, and the model
 * name.
 */
namespace solbeRel.DependencyServices
{
    public interface IDS_DeviceInfo
    {
        TargetOS OS { get; }
        string OSVersion { get; }
        string Model { get; }
    }
}
