// Stand-in for the Android system that runs an app: its process, UI thread, activity stack, resources,
// and the device's settings and records (toasts, notifications, intents handed to other apps, a crash).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace AndroidHost
{
    /// <summary>The UI thread: runs every app callback in turn, with itself as the SynchronizationContext.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int pending;
        public bool Dead { get; private set; }

        public UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { if (!Dead) action(); }
                catch (Exception e) { Device.CrashWith(e); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }

        public bool IsCurrent => Thread.CurrentThread == thread;
        public bool Idle => pending == 0;

        /// <summary>The app's async methods begun on this thread and not yet ended (each awaits a request or a location).</summary>
        public int Operations => operations;
        int operations;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void Enqueue(Action action)
        {
            if (Dead) return;
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            if (Dead) return;
            using var done = new ManualResetEventSlim();
            Enqueue(() => { try { action(); } finally { done.Set(); } });
            while (!done.Wait(50)) if (Dead) return;
        }

        public void Stop()
        {
            Dead = true;
            queue.CompleteAdding();
        }
    }

    /// <summary>The device and the app's process running on it.</summary>
    public static class Device
    {
        // device settings
        public static int SdkInt = 28;
        public static bool LocationOn = true;
        public static bool NetworkOn = true;

        // the process
        public static UiThread Ui { get; private set; }
        public static Assembly App { get; private set; }
        public static Application Application { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        public static bool ProcessEnded { get; private set; }
        public static Exception Crash { get; private set; }

        // what a person sees besides the screen, since it was last taken
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<string> Notifications = new List<string>();
        public static readonly List<Intent> HandedOn = new List<Intent>();

        public static Activity Top => Activities.LastOrDefault();

        /// <summary>Starts the app's process as Android does: the [Application] class, then the launcher activity (or the one asked for).</summary>
        public static void StartApp(Assembly app, Type activity = null)
        {
            Ui?.Stop();
            App = app;
            Resources.Load(app);
            Activities.Clear(); Created.Clear(); Dialogs.Clear(); Receivers.Clear(); Bound.Clear();
            Toasts.Clear(); Notifications.Clear(); HandedOn.Clear();
            Gps.Reset();
            Crash = null; ProcessEnded = false;
            Ui = new UiThread();
            var types = app.GetTypes();
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcher = activity ?? types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Ui.Invoke(() =>
            {
                Application = appType != null
                    ? (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
                    : new Application();
                Application.Context = Application;
                Application.OnCreate();
            });
            Ui.Enqueue(() => Launch(new Intent(Application, launcher)));
        }

        /// <summary>The app's files folder, as Xamarin.Android lays it out: SpecialFolder.Personal is dir, ApplicationData dir/.config,
        /// and the temp path (which the app may empty) its own cache folder dir/cache.</summary>
        public static void UseDataFolder(string dir)
        {
            Directory.CreateDirectory(Path.Combine(dir, ".config"));
            Directory.CreateDirectory(Path.Combine(dir, "cache"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(dir, "cache"));
            Environment.SetEnvironmentVariable("HOME", dir);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }

        public static void EndProcess()
        {
            ProcessEnded = true;
            Ui?.Stop();
        }

        public static void CrashWith(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Crash = e;
            EndProcess();
        }

        /// <summary>Waits until nothing is queued on the UI thread and no request is in flight (no async method of the app awaits anything but a location).</summary>
        public static bool WaitIdle(TimeSpan max)
        {
            var until = DateTime.UtcNow + max;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < until)
            {
                if (Ui == null || Ui.Dead) return true;
                bool awaitingRequest = Ui.Operations > Gps.Geolocator.Waiting;
                if (!Ui.Idle || awaitingRequest) quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(150)) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Creates an activity of the intent's class and brings it to the front (on the UI thread).</summary>
        internal static void Launch(Intent intent)
        {
            var below = Top;
            below?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            Activities.Add(activity);
            Created.Add(activity);
            activity.PerformCreate();
            if (!Activities.Contains(activity)) return;
            activity.PerformStart();
            activity.PerformResume();
            activity.OnCreateOptionsMenu(activity.OptionsMenu);
            if (below != null && Activities.Contains(below) && !below.IsFinishing) below.PerformStop();
        }

        /// <summary>Finishes an activity: it is destroyed and the one below comes to the front.</summary>
        internal static void Destroy(Activity activity)
        {
            if (!Activities.Contains(activity)) return;
            bool wasTop = Top == activity;
            if (activity.State == Activity.Lifecycle.Resumed) activity.PerformPause();
            if (activity.State != Activity.Lifecycle.Stopped) activity.PerformStop();
            activity.PerformDestroy();
            Activities.Remove(activity);
            Dialogs.RemoveAll(d => d.Owner == activity);
            if (wasTop && Top != null && Top.State == Activity.Lifecycle.Stopped && !Top.IsFinishing)
            {
                Top.PerformRestart();
                Top.PerformStart();
                Top.PerformResume();
            }
        }

        /// <summary>Sends an app's broadcast: to the receiver class it names, or to registered receivers whose filter matches.</summary>
        internal static void Broadcast(Intent intent)
        {
            if (intent.ComponentType != null)
            {
                Ui.Enqueue(() => ((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType, true)).OnReceive(Application, intent));
                return;
            }
            foreach (var (receiver, filter) in Receivers.ToList())
                if (filter.Actions.Contains(intent.Action)) Ui.Enqueue(() => receiver.OnReceive(Application, intent));
        }

        /// <summary>Lets time pass for the app's timers: each running System.Timers.Timer held by an activity of this process
        /// (a finished one too, as a timer runs until it is stopped) or a service fires once per interval.</summary>
        public static void PassTime(TimeSpan time)
        {
            var holders = new List<object>(Created);
            holders.AddRange(Bound.Values);
            foreach (var holder in holders)
                for (var type = holder.GetType(); type != null && type != typeof(object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (field.GetValue(holder) is System.Timers.Timer timer && timer.Enabled)
                            for (int n = 0; n < (int)(time.TotalMilliseconds / timer.Interval); n++) Fire(timer);
        }

        static readonly MethodInfo timerCallback = typeof(System.Timers.Timer).GetMethod("MyTimerCallback", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo timerCookie = typeof(System.Timers.Timer).GetField("_cookie", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The timer's own callback, as its thread-pool timer calls it when the interval has passed.</summary>
        static void Fire(System.Timers.Timer timer)
        {
            if (timer.Enabled) timerCallback.Invoke(timer, new[] { timerCookie.GetValue(timer) });
        }

        /// <summary>The services bound by the app, by their connection.</summary>
        internal static readonly Dictionary<IServiceConnection, Service> Bound = new Dictionary<IServiceConnection, Service>();
        /// <summary>Every activity created in this process, finished ones too.</summary>
        static readonly List<Activity> Created = new List<Activity>();
    }

    /// <summary>The device's network: the app's requests go to the web API stand-in while the network switch is on,
    /// and fail to connect while it is off.</summary>
    public sealed class Network : IWebProxy
    {
        readonly Uri server;
        static readonly Uri Off = Closed();
        public Network(Uri server) { this.server = server; }
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination) => Device.NetworkOn ? server : Off;
        public bool IsBypassed(Uri host) => false;

        /// <summary>A loopback port that nothing listens on.</summary>
        static Uri Closed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new Uri("http://127.0.0.1:" + port);
        }
    }

    /// <summary>The app's resources: Tracking.Resource's ids, the resource files and the manifest embedded in the app.</summary>
    public static class Resources
    {
        static readonly Dictionary<int, (string Kind, string Name)> names = new Dictionary<int, (string, string)>();
        static Assembly app;
        public static XDocument Manifest { get; private set; }
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static void Load(Assembly assembly)
        {
            app = assembly;
            names.Clear();
            var designer = assembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var resource = assembly.GetType(designer.FullName);
            foreach (var kind in resource.GetNestedTypes())
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                    names[(int)field.GetValue(null)] = (kind.Name, field.Name);
            using var manifest = assembly.GetManifestResourceStream("AndroidManifest.xml");
            Manifest = XDocument.Load(manifest);
        }

        public static string NameOf(int id) => names.TryGetValue(id, out var n) ? n.Name : null;

        public static int IdOf(string name) => names.FirstOrDefault(p => p.Value.Kind == "Id" && p.Value.Name == name).Key;

        public static XDocument Open(int id)
        {
            var (kind, name) = names[id];
            string folder = kind.ToLowerInvariant();
            var file = app.GetManifestResourceNames().First(r => r.Replace('\\', '/').StartsWith("Resources/" + folder + "/" + name + "."));
            using var stream = app.GetManifestResourceStream(file);
            return XDocument.Load(stream);
        }

        public static string PackageName => (string)Manifest.Root.Attribute("package");
        public static string VersionName => (string)Manifest.Root.Attribute(AndroidNs + "versionName");
        public static IEnumerable<string> Permissions => Manifest.Root.Elements("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name"));
    }
}
