// Stands in for Xamarin.Essentials' DeviceInfo: the OS version, given by the device stand-in.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static Version Version { get; set; } = new Version(13, 0);
    }
}
