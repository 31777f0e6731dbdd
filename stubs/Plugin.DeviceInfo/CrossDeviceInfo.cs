// Stand-in for Xam.Plugin.DeviceInfo, which no registry here serves: the device id is this
// machine's stable id (/etc/machine-id, else its host name).
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        public string Id { get; } = File.Exists("/etc/machine-id")
            ? File.ReadAllText("/etc/machine-id").Trim()
            : Environment.MachineName;
    }
}
