/*
 * Background job that turns an enqueued intent's "title" and "message" extras into a local
 * notification. Tapping the notification opens MainActivity on top of a back stack built from its
 * parent activities. The job builds the pending intent, chooses a notification builder by Android
 * version, creates the "Telvivex" channel on 26 and later, and posts the notification. Any
 * exception in these steps is caught, and no notification appears.
 */
using Android.App;
using Android.Net;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Graphics;
using AndroidX.Core.Content;
using System;

namespace TelviVex.Droid
{
    /// <summary>
    /// Android requires BIND_JOB_SERVICE so that only the system's job scheduler can bind this
    /// service, which JobIntentService uses on Android 8 and later.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public  class NotificationService : AndroidX.Core.App.JobIntentService
    {
        /// <summary>
        /// JobIntentService runs this on a worker thread, under a wake lock, even while the app is in
        /// the background.
        /// </summary>
        protected override void OnHandleWork(Intent intent)
        {
            // This intent carries none of the received extras, so a tap opens MainActivity without
            // the payload.
            Intent mainActivity = new Intent(this, typeof(MainActivity));
            NotificationManager notificationManager = NotificationManager.FromContext(this);

            // Extras is null if the intent has none. The first GetString then throws, the catch
            // below handles it, and nothing is shown.
            Bundle valuesForActivity = intent.Extras;

            try
            {
                var stackBuilder = TaskStackBuilder.Create(this);
                var title = valuesForActivity.GetString("title");
                var message = valuesForActivity.GetString("message");

                // AddParentStack first adds the activities declared as MainActivity's parents.
                // AddNextIntent then puts MainActivity on top, so pressing Back leaves it for
                // those parents.
                stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
                stackBuilder.AddNextIntent(mainActivity);
                // Like FirebaseIdService, this uses the tick count as the request code, a one-shot
                // intent and the Immutable flag that Android 12 and later require.
                PendingIntent resultPendingIntent = stackBuilder.GetPendingIntent(Environment.TickCount, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

                // Channel ids are case-sensitive, so "Telvivex" is a different channel from the
                // "TelviVex" channel used elsewhere.
                var channelId = "Telvivex";
                var channelName = "Android Channel";

                var alertSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                Notification.Builder builder = null;

                // The branch below 21 and the branch from 21 to 25 build the same notification
                // without a channel.
                if ((int)Android.OS.Build.VERSION.SdkInt < 21)
                {
                    builder = new Notification.Builder(this)
                            .SetSmallIcon(Resource.Drawable.ic_action_apple)
                            .SetContentTitle(title)
                            .SetContentText(message)
                            .SetAutoCancel(true)
                            .SetStyle(new Notification.BigTextStyle().BigText(message))
                            .SetContentIntent(resultPendingIntent);

                    notificationManager = NotificationManager.FromContext(this);
                }
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21 && (int)Android.OS.Build.VERSION.SdkInt < 26)
                {
                    builder = new Notification.Builder(this)
                           .SetSmallIcon(Resource.Drawable.ic_action_apple)
                           .SetContentTitle(title)
                           .SetContentText(message)
                           .SetAutoCancel(true)
                           .SetStyle(new Notification.BigTextStyle().BigText(message))
                           .SetContentIntent(resultPendingIntent);

                    notificationManager = NotificationManager.FromContext(this);
                }

                if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    var notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.Default);
                    notificationChannel.EnableVibration(true);
                    // Passing null leaves the channel silent, but only when this call is the one
                    // that first creates "Telvivex". Later calls do not change its settings.
                    notificationChannel.SetSound(null, null);
                    notificationChannel.ShouldShowLights();
                    notificationChannel.EnableLights(true);
                    notificationChannel.SetShowBadge(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;

                    notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                    notificationManager.CreateNotificationChannel(notificationChannel);

                    // The builder must use the channel id just registered, or Android 8 and later
                    // will not show the notification.
                    builder = new Notification.Builder(this, channelId)
                        .SetSmallIcon(Resource.Drawable.ic_action_apple)
                        .SetLargeIcon(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Mipmap.icon))
                        .SetColor(ContextCompat.GetColor(this, Resource.Color.colorAccent))
                        .SetContentTitle(title)
                        .SetContentText(message)
                        .SetAutoCancel(true)
                        .SetStyle(new Notification.BigTextStyle().BigText(message))
                        .SetContentIntent(resultPendingIntent);

                }

                if (notificationManager != null && builder != null)
                {
                    // The millisecond tick count gives each notification its own id, so a later one
                    // does not replace an earlier one.
                    int notificationId = Environment.TickCount;
                    // Two jobs handled in the same millisecond get the same id, and the second
                    // notification replaces the first.
                    notificationManager.Notify(notificationId, builder.Build());
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
