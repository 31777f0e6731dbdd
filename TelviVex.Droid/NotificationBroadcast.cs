using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace TelviVex.Droid
{
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new[] { Intent.ActionBootCompleted }, Categories = new[] { Intent.CategoryDefault })]
        [IntentFilter(new string[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "@PACKAGE_NAME@" })]
        [IntentFilter(new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "@PACKAGE_NAME@" })]
        [IntentFilter(new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "@PACKAGE_NAME@" })]
    public class NotificationBroadcast : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            {
                Android.OS.PowerManager pm = Android.OS.PowerManager.FromContext(context);
                // A partial wake lock keeps the CPU running while the work is handed to
                // NotificationService. EnqueueWork returns without waiting for the work, which holds
                // its own wake lock and may start in the background from Android 8 on, where
                // StartService may not.
                var wakeLock = pm.NewWakeLock(Android.OS.WakeLockFlags.Partial, "GCM Broadcast Reciever Tag");
                wakeLock.Acquire();

                // Boot broadcasts carry none of these extras, so the values are null in that case.
                string message = intent.GetStringExtra("message");
                string title = intent.GetStringExtra("title");
                string id = intent.GetStringExtra("id");

                

                Intent serviceIntent = new Intent(Application.Context, typeof(NotificationService));
                serviceIntent.PutExtra("message", message);
                serviceIntent.PutExtra("title", title);
                serviceIntent.PutExtra("id", id);
                serviceIntent.PutExtra("data", intent.GetBundleExtra("data"));
                AndroidX.Core.App.JobIntentService.EnqueueWork(Application.Context, Java.Lang.Class.FromType(typeof(NotificationService)), 1, serviceIntent);

                wakeLock.Release();
            }

            // Shown for every broadcast this receiver gets, including boot.
            Toast.MakeText(context, "Received intent!", ToastLength.Short).Show();
        }
    }
}
