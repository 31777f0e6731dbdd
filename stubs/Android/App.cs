// Stand-in for Android.App and the support libraries that TelviVex.Droid calls: activities,
// services, notifications (kept and printed by AndroidHost), Firebase and the bottom navigation view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool IsolatedProcess { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute(string name) => Name = name;
        public string Name { get; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        /// <summary>
        /// An empty body, so an override that skips base.OnCreate goes on as normal, unlike
        /// Android, which throws SuperNotCalledException when an activity's OnCreate does not call
        /// its base.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual bool OnPrepareOptionsMenu(Views.IMenu menu) => true;
        public virtual bool OnCreateOptionsMenu(Views.IMenu menu) => true;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) { }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class Service : Context
    {
    }

    public enum NotificationImportance { Default = 3 }
    public enum NotificationVisibility { Public = 1 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, Immutable = 0x4000000, Mutable = 0x2000000 }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }

        /// <summary>As Android 12 (S) and later do for an app that targets them, a PendingIntent must say whether it is mutable.</summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Build.VERSION.SdkInt >= BuildVersionCodes.S && (flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0
                ? throw new ArgumentException("Targeting S+ requires FLAG_IMMUTABLE or FLAG_MUTABLE when creating a PendingIntent.")
                : new PendingIntent { Intent = intent };
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        readonly List<Intent> intents = new List<Intent>();

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder();
        /// <summary>
        /// No parent intents are added, unlike Android, which puts the parent activities named in
        /// the manifest ahead of the next intent.
        /// </summary>
        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) => this;

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        /// <summary>
        /// Only the last intent added is kept, and an empty builder gives a PendingIntent whose
        /// Intent is null, unlike Android, which throws when no intent was added.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags) => PendingIntent.GetActivity(null, requestCode, intents.LastOrDefault(), flags);
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance is dropped here, while Android keeps it on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void EnableVibration(bool vibration) { }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
        /// <summary>
        /// Always false, even after EnableLights(true), unlike Android, which returns what
        /// EnableLights last set.
        /// </summary>
        public bool ShouldShowLights() => false;
        public void EnableLights(bool lights) { }
        public void SetShowBadge(bool showBadge) { }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public override string ToString() => Title + ": " + Text;

        public class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }
            public Builder(Context context, string channelId) => notification.ChannelId = channelId;

            /// <summary>
            /// The icon is ignored and Notify never checks for one, unlike Android, where posting a
            /// notification with no valid small icon throws.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetStyle(Style style) => this;

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => notification;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        public static NotificationManager FromContext(Context context) => Instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A channel whose id is already kept is ignored, unlike Android, which updates the
            // kept channel's name and description from it.
            if (!AndroidHost.Channels.Any(c => c.Id == channel.Id))
                AndroidHost.Channels.Add(channel);
        }

        public void Notify(int id, Notification notification)
        {
            // The notification is kept and printed even when its channel was never created, unlike
            // Android, which does not post it for an app that targets Android 8 or later.
            AndroidHost.Notifications[id] = notification;
            AndroidHost.Print("notification", notification.ToString());
        }
    }
}

namespace AndroidX.Core.App
{
    /// <summary>
    /// EnqueueWork makes a new instance and runs OnHandleWork on the caller's thread and ignores
    /// jobId, unlike AndroidX, which queues the work and runs it on a background thread.
    /// </summary>
    public abstract class JobIntentService : Android.App.Service
    {
        protected abstract void OnHandleWork(Intent intent);

        /// <summary>Creates the service the class names and runs the work at once.</summary>
        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) =>
            ((JobIntentService)Activator.CreateInstance(cls.Type)).OnHandleWork(work);
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void CancelAll() => Android.App.AndroidHost.Notifications.Clear();
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Returns one fixed color for every id, unlike AndroidX, which looks up the color
        /// resource.
        /// </summary>
        public static int GetColor(Context context, int id) => unchecked((int)0xFF4E2BA0);
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public enum LabelVisibilityMode { LabelVisibilityAuto = -1, LabelVisibilitySelected = 0, LabelVisibilityLabeled = 1 }

    /// <summary>Android's bottom tab bar: with more than three tabs it labels only the selected one, unless told otherwise.</summary>
    public class BottomNavigationView : global::Android.Views.ViewGroup
    {
        public LabelVisibilityMode LabelVisibilityMode { get; set; } = LabelVisibilityMode.LabelVisibilityAuto;
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object result;

        public Task(Java.Lang.Object result) => this.result = result;

        /// <summary>The result arrives later on the main thread, as on a device.</summary>
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => listener.OnSuccess(result));
            return this;
        }
    }
}

namespace Firebase.Iid
{
    public class InstanceIdResult : Java.Lang.Object
    {
        readonly string token;

        public InstanceIdResult(string token) => this.token = token;

        public string GetToken() => token;
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The push token of this install: made once and kept in the device's storage.</summary>
        public string Token { get; private set; } = Android.App.AndroidHost.Stored("firebase-token", () => Guid.NewGuid().ToString("N"));

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.Task(new InstanceIdResult(Token));

        /// <summary>Firebase rotates the token and tells the app's messaging service.</summary>
        public void RotateToken()
        {
            Token = Android.App.AndroidHost.Stored("firebase-token", () => Guid.NewGuid().ToString("N"), replace: true);
            Firebase.Messaging.FirebaseMessagingService.Create()?.OnNewToken(Token);
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
        {
            Data = data;
            this.notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public string Title { get; set; }
            public string Body { get; set; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        /// <summary>
        /// Deliver calls this on the caller's thread, unlike Firebase, which runs OnMessageReceived
        /// on a background thread.
        /// </summary>
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>The app's messaging service, as the manifest names it.</summary>
        internal static FirebaseMessagingService Create()
        {
            // Takes the first concrete subclass in any loaded assembly and makes a new instance on
            // every call, where Android reuses the one running service.
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract);
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        /// <summary>Firebase delivers a push message to the app.</summary>
        public static void Deliver(RemoteMessage message) => Create()?.OnMessageReceived(message);
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Android.App.Activity Activity { get; private set; }

        public void Init(Android.App.Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Bundle bundle) { }

        /// <summary>
        /// Ignores the results, unlike Xamarin.Essentials, which passes them on to its pending
        /// permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
