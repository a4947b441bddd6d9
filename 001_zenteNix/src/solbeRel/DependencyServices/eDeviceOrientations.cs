using System;

namespace solbeRel.DependencyServices
{
    /// <summary>
    /// Device orientation by name ("Portrait", "Landscape"…). The implicit conversion takes the
    /// platform's own orientation enum, which the shared code cannot name.
    /// </summary>
    public struct eDeviceOrientations
    {
        public string Name { get; private set; }

        public static implicit operator eDeviceOrientations(Enum orientation)
        {
            return new eDeviceOrientations { Name = orientation?.ToString() };
        }
    }
}
