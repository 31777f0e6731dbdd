/*
 * Launcher activity that hosts the Xamarin.Forms App and does the Android-side setup. OnCreate
 * starts Forms and its libraries, saves the screen size in density-independent units to App, loads
 * the App, then creates the notification channel and clears this app's notifications.
 * CreateNotificationChannel also asks Firebase for the instance id with this activity as listener.
 * The token then arrives in OnSuccess, which stores it in App.pRegid and reports it to the server.
 * MessageAndroid gives shared code the toast messages behind IMessage.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using Firebase.Iid;
using Newtonsoft.Json;
using TelviVex.Services;

[assembly: UsesPermission(Android.Manifest.Permission.Camera)]
[assembly: UsesPermission(Android.Manifest.Permission.ReadExternalStorage)]
[assembly: Xamarin.Forms.Dependency(typeof(TelviVex.Droid.MessageAndroid))]

namespace TelviVex.Droid
{
    [Activity(Label = "TelviVex", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, Android.Gms.Tasks.IOnSuccessListener
    {
       
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Both resource ids are set before base.OnCreate and LoadApplication, so the Forms
            // host has them when it builds its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // Flags only take effect when set before Forms.Init.
            Xamarin.Forms.Forms.SetFlags("Shell_Experimental", "Visual_Experimental", "CollectionView_Experimental", "FastRenderers_Experimental");
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // This references the card view renderer so the linker keeps it in the build.
            PanCardView.Droid.CardsViewRenderer.Preserve();
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);

            int pxWidth = Resources.DisplayMetrics.WidthPixels;
            int pxHeight = Resources.DisplayMetrics.HeightPixels;
            float density = Resources.DisplayMetrics.Density;

            // Example: a width of 1080 px at density 3.0 gives (1080 - 0.5) / 3 = 359.83 units.
            App.ScreenWidth  = (pxWidth  - 0.5f) / density;
            App.ScreenHeight = (pxHeight - 0.5f) / density;
        
            LoadApplication(new App());
            // This runs on every OnCreate. CancelAll then removes every notification this app is
            // showing, including ones posted by FirebaseIdService and NotificationService.
            CreateNotificationChannel();
            ClearNotifications();

        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials completes its pending permission requests only when it gets the
            // results forwarded here.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void CreateNotificationChannel()
        {
           // This runs on every Android version. The token arrives later through OnSuccess.
           FirebaseInstanceId.Instance.GetInstanceId().AddOnSuccessListener(this);

            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                var name = "TelviVex";
                var description = string.Empty;

                // Uses the id "TelviVex", the same one FirebaseIdService posts to. Creating it
                // here first fixes its settings to these defaults.
                var notificationChannel = new NotificationChannel(name, name, NotificationImportance.Default)
                {
                    Description = description
                };

                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
        }

        private void ClearNotifications()
        {
            AndroidX.Core.App.NotificationManagerCompat notificationManager = AndroidX.Core.App.NotificationManagerCompat.From(Android.App.Application.Context);
            notificationManager.CancelAll();
        }

        /// <summary>
        /// The token is read by calling the Java method getToken on the result through reflection.
        /// It is saved to App.pRegid before the network call, so it is set even if the request
        /// fails.
        /// </summary>
        public async  void OnSuccess(Java.Lang.Object result)
        {
            var regId = result.Class.GetMethod("getToken").Invoke(result).ToString();
            // Register sends this token with the registration.
            App.pRegid = regId;

            System.Net.Http.HttpClient client;

            // This is the same request as FirebaseIdService.OnNewToken: App.pUrl +
            // "UpdateRegId.aspx?unid=<device id>&regid=<token>".
            string stringUrl = App.pUrl + "UpdateRegId.aspx?";
            List<Dictionary<string, object>> rows;

            try
            {
                client = new System.Net.Http.HttpClient();

                stringUrl = stringUrl + "unid=" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                stringUrl = stringUrl + "&regid=" + regId;

                // Any failure of the request or of parsing the reply is caught below and dropped.
                string response = await client.GetStringAsync(stringUrl);
                rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
            }
            catch (Exception ex)
            {
            }
        }
    }


    /// <summary>
    /// The assembly-level Dependency attribute registers this class, so shared code resolves
    /// IMessage to these toast methods.
    /// </summary>
    public class MessageAndroid : IMessage
    {
        public void LongAlert(string message)
        {
            // Assumes the default toast view is a LinearLayout whose first child is the TextView.
            // Any other layout makes a cast fail. From Android 11 a text toast has no view, and it
            // shows in the system font. The font must exist in Assets under this exact name.
            var toast = Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long);
            var toastLayout = (Android.Widget.LinearLayout)toast.View;
            var toastTextView = (Android.Widget.TextView)toastLayout?.GetChildAt(0);
            // The font is loaded from Assets again on each call.
            Android.Graphics.Typeface typeface = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Poppins-Regular.ttf");
            toastTextView?.SetTypeface(typeface, Android.Graphics.TypefaceStyle.Normal);
            toast.Show();
        }

        /// <summary>
        /// This does the same as LongAlert, but the toast uses ToastLength.Short.
        /// </summary>
        public void ShortAlert(string message)
        {
            var toast = Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Short);
            var toastLayout = (Android.Widget.LinearLayout)toast.View;
            var toastTextView = (Android.Widget.TextView)toastLayout?.GetChildAt(0);
            Android.Graphics.Typeface typeface = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Poppins-Regular.ttf");
            toastTextView?.SetTypeface(typeface, Android.Graphics.TypefaceStyle.Normal);
            toast.Show();
        }

    }
}
