// Stand-in for Xam.Plugin.Connectivity, which no registry here serves: asks the operating system
// whether a network interface is up. Current can be replaced, as a device losing its network.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static IConnectivity Current { get; set; } = new ConnectivityImplementation();
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
