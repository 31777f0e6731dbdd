/*
 * Kills the app's own process at once; registered as the dependency service's ICloseApplication
 * implementation.
 */
using Android.OS;
using TelviVex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(TelviVex.Droid.CloseApplication))]

namespace TelviVex.Droid
{
    public class CloseApplication : ICloseApplication
    {
        public void closeApplication()
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
