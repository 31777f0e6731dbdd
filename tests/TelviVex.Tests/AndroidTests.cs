/*
 * Runs the app on the simulated Android host and checks the platform wiring. Startup sets the
 * screen width, creates the notification channel, and sends the Firebase token to the service,
 * sending it again when the token rotates. Pushed data messages, notification payloads and
 * broadcast intents each produce a shown notification line.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Firebase.Messaging;
using TelviVex;
using Xunit;

public class AndroidTests
{
    [Fact]
    public void Start_sets_screen_size_channel_token_and_labels_all_tabs()
    {
        using var h = new Harness().Registered();
        h.Start();
        Assert.True(h.WaitFor("Tabs: [Home]  Search  New  Account  More"), h.Screen);
        // The width is compared to three decimal places: (1080 − 0.5) / 3 = 359.833.
        Assert.Equal((1080 - 0.5f) / 3, App.ScreenWidth, 3);
        Assert.Contains(AndroidHost.Channels, c => c.Id == "TelviVex");
        var token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
        Assert.Equal(token, App.pRegid);
        Assert.True(h.Phone.WaitFor(() => h.Service.PushTokens.GetValueOrDefault(h.DeviceId) == token));
        // Rotating the token must trigger a second upload, so the service ends up holding the new,
        // different token.
        Firebase.Iid.FirebaseInstanceId.Instance.RotateToken();
        Assert.True(h.Phone.WaitFor(() => h.Service.PushTokens[h.DeviceId] == Firebase.Iid.FirebaseInstanceId.Instance.Token && token != Firebase.Iid.FirebaseInstanceId.Instance.Token));
    }

    [Fact]
    public void Push_messages_and_broadcasts_show_notifications()
    {
        using var h = new Harness();
        h.Start();
        FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string> { ["title"] = "Offer", ["message"] = "10% off mops" }));
        FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string>(), new RemoteMessage.Notification { Title = "Order", Body = "ORD/1 dispatched" }));
        var intent = new Android.Content.Intent("com.google.android.c2dm.intent.RECEIVE");
        intent.PutExtra("title", "Stock");
        intent.PutExtra("message", "Cookers are back");
        AndroidHost.SendBroadcast(intent);
        // Lines starting with Data are dropped, leaving only the shown titles and messages.
        var shown = AndroidHost.LogLines.Where(l => !l.StartsWith("Data")).ToList();
        Assert.Contains("Offer: 10% off mops", shown);
        Assert.Contains("Order: ORD/1 dispatched", shown);
        Assert.Contains("Stock: Cookers are back", shown);
        Assert.Contains("Received intent!", AndroidHost.Toasts);
    }
}
