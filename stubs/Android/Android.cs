// Stand-in for the Android SDK classes that TelviVex.Droid calls (called members only). Toasts,
// notifications and log lines are printed and kept in AndroidHost; services run at once.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Standard, SingleTop, SingleTask, SingleInstance }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, IncludeStoppedPackages = 0x20 }

    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";

        public Res.Resources Resources { get; } = new Res.Resources();
        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        /// <summary>
        /// The stub gives null for every name but NotificationService, including PowerService,
        /// whereas Android returns the matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? Android.App.NotificationManager.Instance : null;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent(string action) => Action = action;

        /// <summary>
        /// Both arguments are ignored here, so the intent has no target component and a null
        /// Action, unlike Android, which sets the component to the given class.
        /// </summary>
        public Intent(Context context, Type type) { }

        public string Action { get; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);

        Intent Put(string name, object value)
        {
            Extras = Extras ?? new Bundle();
            Extras.Values[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);
        public Bundle GetBundleExtra(string name) => Extras != null && Extras.Values.TryGetValue(name, out var v) ? v as Bundle : null;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
    }

    public class AssetManager : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    /// <summary>A 1080 x 2340 phone screen at density 3.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => 1080;
        public int HeightPixels => 2340;
        public float Density => 3f;
    }

    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            Android.App.AndroidHost.Print("log", tag + " " + message);
            return 0;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
    }

    public enum BuildVersionCodes { O = 26, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Tiramisu in this stub, whereas Android reports the running device's API
            /// level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Android.App.AndroidHost.Exit();
        }
    }

    [Flags]
    public enum WakeLockFlags { Partial = 1 }

    public class PowerManager : Java.Lang.Object
    {
        public static PowerManager FromContext(Context context) => new PowerManager();

        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            /// <summary>
            /// Acquire and Release only flip a flag here, whereas Android wake locks are
            /// reference-counted by default, so one Release after two Acquires still leaves the
            /// lock held.
            /// </summary>
            public void Acquire() => IsHeld = true;
            public void Release() => IsHeld = false;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }

    public class AudioAttributes : Java.Lang.Object
    {
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => new Android.Net.Uri();
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Content.Res.Resources resources, int id) => new Bitmap();
    }

    public enum TypefaceStyle { Normal = 0 }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface CreateFromAsset(Content.Res.AssetManager assets, string path) => new Typeface();
    }
}

namespace Android.Views
{
    public interface IMenu
    {
    }

    public class View : Java.Lang.Object
    {
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();

        public View GetChildAt(int index) => index < Children.Count ? Children[index] : null;
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
        /// <summary>
        /// The typeface is ignored here, whereas Android applies it to the text.
        /// </summary>
        public void SetTypeface(Android.Graphics.Typeface typeface, Android.Graphics.TypefaceStyle style) { }
    }

    public class LinearLayout : Android.Views.ViewGroup
    {
    }

    public class Toast : Java.Lang.Object
    {
        string text;

        /// <summary>From Android 11 (R) a text toast has no view for the app to style.</summary>
        public Android.Views.View View { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            var layout = new LinearLayout();
            layout.Children.Add(new TextView { Text = text });
            return new Toast { text = text, View = Build.VERSION.SdkInt >= BuildVersionCodes.R ? null : layout };
        }

        /// <summary>
        /// Shown as a printed line kept by AndroidHost, not drawn on screen as on Android.
        /// </summary>
        public void Show() => Android.App.AndroidHost.Print("toast", text);
    }
}
