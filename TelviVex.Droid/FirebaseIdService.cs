/*
 * Receives Firebase Cloud Messaging events and turns incoming messages into local notifications
 * that open MainActivity when tapped. When a new token is issued, OnNewToken sends it with the
 * device id to the server's UpdateRegId.aspx page, as MainActivity.OnSuccess also does.
 * OnMessageReceived passes either the data payload or the notification payload to one of the two
 * SendNotification overloads. Each overload builds a one-shot PendingIntent and hands the title
 * and body to MountAlert. MountAlert chooses a builder by Android version, creates the channel on
 * 26 and later, and posts the notification. The title, body and notification manager are kept in
 * fields that every call overwrites.
 */
using Android.App;
using System.Net.Http;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;
using TelviVex.Services;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelviVex.Droid
{
    [Service(Name = "selrabex.telvivex.FirebaseIdService", IsolatedProcess = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseIdService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        // Each SendNotification call sets these just before MountAlert, so they hold the title and
        // body of the latest message handled.
        string messageTitle, messageBody;
        // MountAlert assigns this in whichever version branch runs, before Notify uses it.
        NotificationManager notificationManager;

        // Because this is async void, control returns to Firebase at the first await.
        // base.OnNewToken runs only after the request has finished or failed.
        public async override void OnNewToken(string token)
        {
            HttpClient client = new HttpClient();
            // Example: with device id abc and token t1, the request is App.pUrl +
            // "UpdateRegId.aspx?unid=abc&regid=t1". The values are joined as they are, with no URL
            // encoding.
            string stringUrl = App.pUrl + "UpdateRegId.aspx?";

            stringUrl = stringUrl + "unid=" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
            stringUrl = stringUrl + "&regid=" + token;

           
            string response;
            List<Dictionary<string, object>> rows;

            try
            {
                // The try block catches and drops a failed request or a reply that is not a JSON
                // array of objects, and this method does not send the token again.
                response = await client.GetStringAsync(stringUrl);
                rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                
            }
            catch (Exception ex)
            {
            }

            // This runs whether the request succeeded or failed.
            base.OnNewToken(token);
        }

        // A message with any data entries takes the first branch, even if it also has a
        // notification payload. A message with only a notification takes the second branch. A
        // message with neither shows nothing.
        public override void OnMessageReceived(RemoteMessage message)
        {
            if (message.Data.Count > 0)
            {
                Log.Debug("Data - ", "Message data: " + message.Data);
                SendNotification(message.Data);
            }
            else
            {
                if (message.GetNotification() != null)
                {
                    Log.Debug("Notification - ", "Message notification: " + message.Data);
                    SendNotification(message.GetNotification());
                }
            }
        }

        // Every data key is copied into the MainActivity intent as an extra, so the activity can
        // read the payload after a tap. The title and body are then read back from the "title" and
        // "message" extras, and either is null if its key is missing.
        public void SendNotification(IDictionary<string, string> data)
        {
            try
            {
                var intent = new Intent(this, typeof(MainActivity));
                // With MainActivity's SingleTop launch mode, ClearTop lets a running instance
                // receive this intent in OnNewIntent instead of a new copy being stacked on top.
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.IncludeStoppedPackages);
                foreach (string key in data.Keys)
                {
                    intent.PutExtra(key, data[key]);
                }

                // A request code of its own keeps each notification's intent and extras apart, and
                // OneShot means it can be used once, for a single tap. Android 12 and later require
                // the Immutable flag.
                var pendingIntent = PendingIntent.GetActivity(this, Environment.TickCount, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

                messageTitle = intent.GetStringExtra("title");
                messageBody  = intent.GetStringExtra("message");

                MountAlert(messageTitle, messageBody, pendingIntent);
            }
            catch (Exception ex)
            {
            }
        }

        // A notification-only message has no data entries, so this intent has no extras. The title
        // and body come from the notification payload.
        public void SendNotification(RemoteMessage.Notification notification)
        {

            try
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.IncludeStoppedPackages);
                var pendingIntent = PendingIntent.GetActivity(this, Environment.TickCount, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

                messageTitle = notification.Title;
                messageBody = notification.Body;

                MountAlert(messageTitle, messageBody, pendingIntent);

            }
            catch (Exception ex)
            {
            }
        }

        // Below API 21 and from 21 to 25 the two branches build the same notification with no
        // channel. From 26 on, the channel is created first and the builder is tied to its id,
        // with a large icon and the accent color added. Any exception while building or posting is
        // caught, and nothing is shown.
        private void MountAlert(string title, string message, PendingIntent intent)
        {
            try
            {
                var channelId = "TelviVex";
                var channelName = "Android Channel";

                var alertSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                Notification.Builder builder = null;

                if ((int)Android.OS.Build.VERSION.SdkInt < 21)
                {
                    builder = new Notification.Builder(this)
                            .SetSmallIcon(Resource.Drawable.ic_action_apple)
                            .SetContentTitle(title)
                            .SetContentText(message)
                            .SetAutoCancel(true)
                            .SetStyle(new Notification.BigTextStyle().BigText(message))
                            .SetContentIntent(intent);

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
                           .SetContentIntent(intent);

                    notificationManager = NotificationManager.FromContext(this);
                }

                if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    // "TelviVex" is the same id that MainActivity creates at startup. Once a
                    // channel exists, creating it again does not change its importance, sound,
                    // vibration or lights, so the settings below only apply if this call creates
                    // it.
                    var notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.Default);
                    notificationChannel.EnableVibration(true);
                    // Passing null for the sound and its attributes leaves the channel silent, but
                    // only when this call is the one that creates the channel.
                    notificationChannel.SetSound(null, null);
                    notificationChannel.ShouldShowLights();
                    notificationChannel.EnableLights(true);
                    notificationChannel.SetShowBadge(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;

                    notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                    notificationManager.CreateNotificationChannel(notificationChannel);


                    // The builder must get the same channelId that was just registered, or Android
                    // 8 and later will not show the notification.
                    builder = new Notification.Builder(this, channelId)
                            .SetSmallIcon(Resource.Drawable.ic_action_apple )
                            .SetLargeIcon(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Mipmap.icon))
                            .SetColor(ContextCompat.GetColor(this, Resource.Color.colorAccent))
                            .SetContentTitle(title)
                            .SetContentText(message)
                            .SetAutoCancel(true)
                            .SetStyle(new Notification.BigTextStyle().BigText(message))
                            .SetContentIntent(intent);
                }

                if (notificationManager != null && builder != null)
                {
                    // The millisecond tick count gives each notification its own id, so a later one
                    // does not replace one that is still showing.
                    int notificationId = Environment.TickCount;
                    // The id is an int from the tick count, so it wraps after about 24.9 days of
                    // uptime and can be negative. Two notifications posted in the same millisecond
                    // share an id, and the second replaces the first.
                    notificationManager.Notify(notificationId, builder.Build());
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
