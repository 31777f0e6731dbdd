using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TelviVex;
using TelviVexServer;

/// <summary>The service in-process on a free port, App.pUrl pointed at it, and the app started on the stand-in device.</summary>
public sealed class Harness : IDisposable
{
    public readonly WebApplication Server;
    public readonly Service Service;
    public Phone Phone;
    public readonly string DeviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
    public int Exits;

    public Harness()
    {
        Server = TelviVexServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
        Server.StartAsync().GetAwaiter().GetResult();
        Service = Server.Services.GetRequiredService<Service>();
        App.pUrl = Server.Urls.First() + "/";
        Android.App.AndroidHost.StorageFolder = Path.Combine(Path.GetTempPath(), "telvivex-tests");
        Android.App.AndroidHost.Exit = () => Exits++;
        Plugin.Connectivity.CrossConnectivity.Current = new Plugin.Connectivity.ConnectivityImplementation();
    }

    /// <summary>Points the app at a port where nothing answers, as when the connection drops; ServiceUp points it back.</summary>
    public void ServiceDown() => App.pUrl = "http://127.0.0.1:1/";
    public void ServiceUp() => App.pUrl = Server.Urls.First() + "/";

    public string Get(string call) => new HttpClient().GetStringAsync(App.pUrl + call).GetAwaiter().GetResult();

    /// <summary>Registers this device with the service and enters its OTP, as the Register page does.</summary>
    public Harness Registered(string mobile = "9876543210", bool enterOtp = true)
    {
        Get($"Register.aspx?unid={DeviceId}&mobno={mobile}&username=Ravi");
        if (enterOtp)
            Get($"chkOtp.aspx?unid={DeviceId}&otp={Service.registrations[DeviceId].Otp}");
        return this;
    }

    public Phone Start()
    {
        Phone = Phone.Start();
        return Phone;
    }

    public string Screen => Phone.Screen();

    public bool WaitFor(string text, int timeoutMs = 10000) => Phone.WaitFor(() => Phone.Screen().Contains(text), timeoutMs);

    public void Dispose()
    {
        // The device's main-thread context would hold the server's shutdown.
        System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        Server.StopAsync().GetAwaiter().GetResult();
    }
}
