// Stands in for Plugin.Connectivity (Xam.Plugin.Connectivity): CrossConnectivity.Current.IsConnected, read from the
// network state the device stand-in sets on the Xamarin.Essentials stand-in (Connectivity.NetworkAccess).
using Plugin.Connectivity.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    internal class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Connected to a network, with or without internet.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                NetworkAccess _Access = Xamarin.Essentials.Connectivity.NetworkAccess;
                return _Access != NetworkAccess.None && _Access != NetworkAccess.Unknown;
            }
        }
    }
}
