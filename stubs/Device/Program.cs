// The stand-in device's console: starts the app, prints the screen, reads one input line at a time
// on its own thread while the main loop keeps running, as a phone's does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Firebase.Messaging;

namespace Device
{
    public static class Program
    {
        const string Help = "input: N | tap TEXT | type N|FIELD = TEXT | tab NAME | swipe next|prev | back | yes | no | wait SECONDS"
            + " | push TITLE|MESSAGE | pushn TITLE|MESSAGE | broadcast TITLE|MESSAGE | newtoken | show | help | quit";

        public static void Main()
        {
            var phone = Phone.Start();
            phone.Pump(1000);
            Console.WriteLine(Help);
            Console.Write(phone.Screen());
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string read;
                while ((read = Console.ReadLine()) != null)
                    lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            string line;
            while (Phone.Loop.PumpUntil(() => lines.Count > 0 || lines.IsCompleted, int.MaxValue)
                && lines.TryTake(out line) && line.Trim() != "quit")
            {
                try
                {
                    Do(phone, line.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                // Lets the service's answers arrive before the screen is shown.
                phone.Pump(1000);
                Console.Write(phone.Screen());
            }
        }

        static void Do(Phone phone, string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var parts = rest.Split('|', 2);
            switch (verb.ToLowerInvariant())
            {
                case "tap": phone.Tap(rest); break;
                case "type":
                    var eq = rest.IndexOf('=');
                    phone.Type(rest.Substring(0, eq).Trim(), rest.Substring(eq + 1).Trim());
                    break;
                case "tab": phone.SelectTab(rest); break;
                case "swipe": phone.Swipe(rest != "prev"); break;
                case "back":
                    if (!phone.Back())
                    {
                        Console.WriteLine("(the app's activity closed)");
                        // Ends the whole process, while Android only finishes the activity and may
                        // keep the app's process alive.
                        Environment.Exit(0);
                    }
                    break;
                case "yes": case "ok": phone.Answer(true); break;
                case "no": phone.Answer(false); break;
                case "wait": Phone.Loop.PumpUntil(() => false, (int)(double.Parse(rest) * 1000)); break;
                case "push":
                    FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string> { ["title"] = parts[0], ["message"] = parts.Length > 1 ? parts[1] : "" }));
                    phone.Pump();
                    break;
                case "pushn":
                    // Sends a notification message straight to OnMessageReceived, while on a
                    // device such a message, when the app is in the background, goes to the system
                    // tray and does not reach that method.
                    FirebaseMessagingService.Deliver(new RemoteMessage(new Dictionary<string, string>(),
                        new RemoteMessage.Notification { Title = parts[0], Body = parts.Length > 1 ? parts[1] : "" }));
                    phone.Pump();
                    break;
                case "broadcast":
                    var intent = new Android.Content.Intent("com.google.android.c2dm.intent.RECEIVE");
                    intent.PutExtra("title", parts[0]);
                    intent.PutExtra("message", parts.Length > 1 ? parts[1] : "");
                    AndroidHost.SendBroadcast(intent);
                    phone.Pump();
                    break;
                case "newtoken": Firebase.Iid.FirebaseInstanceId.Instance.RotateToken(); phone.Pump(); break;
                case "show": phone.Pump(); break;
                case "help": Console.WriteLine(Help); break;
                default:
                    if (int.TryParse(verb, out _))
                        phone.Tap(verb);
                    else
                        Console.WriteLine(Help);
                    break;
            }
        }
    }
}
