// Stand-in for the device and for Xamarin.Forms' Android platform: one main thread (a queue the
// host pumps), headless platform services, Appearing/Disappearing on every change of the shown
// page, alerts held until the user answers, and routing effects attached to an Android-shaped
// container. Toasts, notifications and log lines are printed and kept.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.App
{
    public static class AndroidHost
    {
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<string> LogLines = new List<string>();
        public static readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();
        public static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        /// <summary>What ending the app's process does; a test host may catch it instead.</summary>
        public static Action Exit = () => Environment.Exit(0);

        /// <summary>Where the device keeps what outlives a run.</summary>
        public static string StorageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "telvivex-device");

        public static MainLoop Loop { get; } = new MainLoop();

        internal static void Print(string kind, string text)
        {
            (kind == "toast" ? Toasts : LogLines).Add(text);
            Console.WriteLine($"[{kind}] {text}");
        }

        internal static string Stored(string name, Func<string> make, bool replace = false)
        {
            var file = Path.Combine(StorageFolder, name);
            if (!replace && File.Exists(file))
                return File.ReadAllText(file);
            Directory.CreateDirectory(StorageFolder);
            var value = make();
            File.WriteAllText(file, value);
            return value;
        }

        internal static IEnumerable<Type> AppTypes() => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        });

        /// <summary>Starts the app as Android does: the launcher activity is created and its OnCreate runs on the main thread.</summary>
        public static Activity Launch(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            Loop.Run(() => activity.PerformCreate(null));
            return activity;
        }

        /// <summary>A broadcast reaches every receiver whose intent filter takes its action.</summary>
        public static void SendBroadcast(Intent intent)
        {
            foreach (var type in AppTypes().Where(t => t.IsSubclassOf(typeof(BroadcastReceiver)) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
        }
    }

    /// <summary>The main thread: work posted to it runs when the host pumps the queue.</summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object, bool)> queue = new BlockingCollection<(SendOrPostCallback, object, bool)>();

        public Thread Thread { get; private set; }

        bool ticking;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state, ticking && Thread.CurrentThread == Thread));

        /// <summary>Posts a timer's tick: it and the work it posts run as any work, but do not keep Pump from seeing the queue quiet.</summary>
        public void PostTick(SendOrPostCallback d) => queue.Add((d, null, true));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
                d(state);
            else
                Post(d, state);
        }

        /// <summary>Makes the calling thread the main thread and runs the action there.</summary>
        public void Run(Action action)
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            action();
            Pump(0);
        }

        /// <summary>Runs queued work until none but timer ticks has come for quietMs milliseconds.</summary>
        public void Pump(int quietMs = 300)
        {
            var quietAt = DateTime.UtcNow.AddMilliseconds(quietMs);
            while (queue.TryTake(out var work, Math.Max(0, (int)(quietAt - DateTime.UtcNow).TotalMilliseconds)))
            {
                ticking = work.Item3;
                try { work.Item1(work.Item2); }
                finally { ticking = false; }
                if (!work.Item3)
                    quietAt = DateTime.UtcNow.AddMilliseconds(quietMs);
                Xamarin.Forms.Platform.Android.HeadlessPlatform.Current?.Refresh();
            }
            Xamarin.Forms.Platform.Android.HeadlessPlatform.Current?.Refresh();
        }

        /// <summary>Pumps until the condition holds, or the time is up.</summary>
        public bool PumpUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Pump(50);
            }
            return true;
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            Registrar.RegisterAll(new Type[0]);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => HeadlessPlatform.Current = new HeadlessPlatform(application);
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    /// <summary>Shows the application with no renderer: what a platform does for the pages' life cycle.</summary>
    public class HeadlessPlatform : IEffectControlProvider
    {
        public static HeadlessPlatform Current { get; internal set; }

        public Application Application { get; }
        public Page ShownPage { get; private set; }

        public HeadlessPlatform(Application application)
        {
            Application = application;
            if (Current != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Current, "Xamarin.SendAlert");
            global::Android.App.AndroidHost.Alerts.Clear();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) => global::Android.App.AndroidHost.Alerts.Add(args));
            // As Android's platform does, a new MainPage drops the modal pages shown over the old one.
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    while (application.MainPage.Navigation.ModalStack.Count > 0)
                        application.MainPage.Navigation.PopModalAsync(false);
            };
            application.SendStart();
            Refresh();
        }

        /// <summary>The root of what the user sees: the top modal, else MainPage.</summary>
        public Page ShownRoot => Application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Application.MainPage;

        /// <summary>The page the user sees: the top modal, else MainPage, down through tabs and navigation.</summary>
        public Page FindShownPage()
        {
            var page = ShownRoot;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        /// <summary>Enables every element, attaches effects and sends Appearing/Disappearing when the shown page changed.</summary>
        public void Refresh()
        {
            if (Application.MainPage != null)
            {
                Enable(Application.MainPage);
                foreach (var modal in Application.MainPage.Navigation.ModalStack)
                    Enable(modal);
            }
            var shown = FindShownPage();
            if (shown == ShownPage)
                return;
            var old = ShownPage;
            ShownPage = shown;
            old?.SendDisappearing();
            shown?.SendAppearing();
        }

        void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
                visual.IsPlatformEnabled = true;
            var controller = (IElementController)element;
            if (element.Effects.Count > 0 && controller.EffectControlProvider == null)
                controller.EffectControlProvider = this;
            foreach (var child in controller.LogicalChildren.ToList())
                Enable(child);
        }

        /// <summary>The container an effect gets: for a tabbed page, Android's layout with the bottom tab bar second.</summary>
        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (!(effect is PlatformEffect platformEffect))
                return;
            var container = new global::Android.Views.ViewGroup();
            var page = new global::Android.Views.ViewGroup();
            page.Children.Add(new global::Android.Views.ViewGroup());
            page.Children.Add(new global::Google.Android.Material.BottomNavigation.BottomNavigationView());
            container.Children.Add(page);
            typeof(PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>).GetProperty("Container").SetValue(platformEffect, container);
        }

        /// <summary>The bottom tab bar of an attached effect's container, if any.</summary>
        public static global::Google.Android.Material.BottomNavigation.BottomNavigationView TabBar(Element element) =>
            element.Effects.OfType<RoutingEffect>().Select(e => typeof(RoutingEffect).GetField("Inner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(e))
                .OfType<PlatformEffect>().Select(e => (e.Container?.GetChildAt(0) as global::Android.Views.ViewGroup)?.GetChildAt(1))
                .OfType<global::Google.Android.Material.BottomNavigation.BottomNavigationView>().FirstOrDefault();
    }

    public class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(360, 780);
        public override double ScalingFactor => 3;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class PlatformServices : IPlatformServices
    {
        static global::Android.App.MainLoop Loop => global::Android.App.AndroidHost.Loop;

        public bool IsInvokeRequired => Thread.CurrentThread != Loop.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Loop.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // As Android's handler: the next tick is scheduled only after the callback returned true.
            Timer timer = null;
            timer = new Timer(_ => Loop.PostTick(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, _ => 14 };

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(Stream.Null);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) { }
        public void QuitApplication() { }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        class NoTicker : Ticker
        {
            protected override void DisableTimer() { }
            protected override void EnableTimer() { }
        }
    }
}
