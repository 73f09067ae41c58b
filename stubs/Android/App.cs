// Stand-in for Mono.Android's Java.Lang, Android.Runtime, Android.OS, Android.Content and Android.App:
// contexts, intents, broadcasts, services, activities and their lifecycle, dialogs, toasts and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// The handle is always IntPtr.Zero in this stub, unlike Mono.Android, where it refers to
        /// the peer Java object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        /// <summary>
        /// Dispose does nothing in this stub, unlike Mono.Android, which releases the Java
        /// reference.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.SdkInt;
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        public static void KillProcess(int pid) { if (pid == MyPid()) Device.EndProcess(); }
    }

    public interface IBinder { }

    public class Binder : Java.Lang.Object, IBinder { }

    public static class BatteryManager
    {
        public const string ExtraLevel = "level";
        public const string ExtraScale = "scale";
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags are ignored, and any package name gets an answer carrying the app's own
        /// version name, unlike Android, which throws NameNotFoundException for a package that is
        /// not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
            => new PackageInfo { PackageName = packageName, VersionName = Resources.VersionName };
    }
}

namespace Android.Content
{
    using Android.OS;

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000 }

    [Flags]
    public enum Bind { None = 0, AutoCreate = 1 }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(System.Type type) { ClassName = type.FullName; }
        public string ClassName { get; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => AndroidHost.Resources.PackageName;
        public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();

        /// <summary>
        /// Only the location and notification names give a service here, and each call builds a new
        /// one; every other name gives null, including names Android serves.
        /// </summary>
        public virtual object GetSystemService(string name) => name switch
        {
            LocationService => new Android.Locations.LocationManager(),
            NotificationService => new Android.App.NotificationManager(),
            _ => null
        };

        /// <summary>An explicit intent starts the app's activity; an implicit one is handed to another app.</summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null)
            {
                var ui = Device.Ui;
                ui.Enqueue(() => Device.Launch(intent));
                return;
            }
            // Only a market link fails to resolve here; every other implicit intent is just
            // recorded in Device.HandedOn, where Android would resolve it to another app or throw
            // ActivityNotFoundException.
            if (intent.Data?.Scheme == "market") throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Device.HandedOn.Add(intent);
        }

        public virtual void SendBroadcast(Intent intent) => Device.Broadcast(intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null) Device.Receivers.Add((receiver, filter));
            // The battery intent returned here is fixed at level 100 of scale 100, unlike Android,
            // which returns the current battery state.
            if (filter.Actions.Contains(Intent.ActionBatteryChanged))
                return new Intent(Intent.ActionBatteryChanged).PutExtra(BatteryManager.ExtraLevel, 100).PutExtra(BatteryManager.ExtraScale, 100);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (Device.Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                throw new ArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>Creates the service, binds it and hands its binder to the connection on the UI thread.</summary>
        public virtual bool BindService(Intent service, IServiceConnection connection, Bind flags)
        {
            // Each bind creates a fresh service instance and ignores the flags, unlike Android,
            // which keeps one running instance shared by all of that service's connections.
            var instance = (Android.App.Service)Activator.CreateInstance(service.ComponentType);
            Device.Bound[connection] = instance;
            instance.OnCreate();
            var binder = instance.OnBind(service);
            Device.Ui.Enqueue(() => connection.OnServiceConnected(new ComponentName(service.ComponentType), binder));
            return true;
        }

        /// <summary>Unbinds the connection; its service, bound by no one else here, is destroyed.</summary>
        public virtual void UnbindService(IServiceConnection connection)
        {
            if (!Device.Bound.Remove(connection, out var instance)) throw new ArgumentException("Service not registered: " + connection);
            instance.OnDestroy();
        }
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, System.Type type) { ComponentType = type; }

        public System.Type ComponentType { get; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// The category is ignored in this stub.
        /// </summary>
        public Intent AddCategory(string category) => this;
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }
        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public override string ToString()
            => "Intent { " + string.Join(" ", new[] { Action == null ? null : "act=" + Action, Data == null ? null : "dat=" + Data, Type == null ? null : "typ=" + Type,
                ComponentType == null ? null : "cmp=" + ComponentType.Name }.Where(s => s != null)
                .Concat(Extras.Select(e => e.Key + "=" + e.Value))) + " }";
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Actions.Add(action); }
        public List<string> Actions { get; } = new List<string>();
        /// <summary>
        /// The category is ignored in this stub, so filters match on their actions alone.
        /// </summary>
        public void AddCategory(string category) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; }
        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public static class ActivityManager { }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }
    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Intent intent);
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
    }

    public class Activity : ContextWrapper
    {
        public enum Lifecycle { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

        readonly AndroidHost.UiThread ui = Device.Ui;
        public Lifecycle State { get; private set; }
        public bool IsFinishing { get; private set; }
        public Intent Intent { get; set; }
        public View ContentView { get; private set; }
        public string Title { get; set; }
        internal readonly Menu OptionsMenu = new Menu();

        public Activity()
        {
            Title = (Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute)) as ActivityAttribute)?.Label;
        }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public FragmentManager FragmentManager => new FragmentManager(this);

        static IEnumerable<Application.IActivityLifecycleCallbacks> Callbacks => Device.Application?.Callbacks.ToList() ?? new List<Application.IActivityLifecycleCallbacks>();

        protected virtual void OnCreate(Bundle savedInstanceState) { foreach (var c in Callbacks) c.OnActivityCreated(this, savedInstanceState); }
        protected virtual void OnStart() { foreach (var c in Callbacks) c.OnActivityStarted(this); }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { foreach (var c in Callbacks) c.OnActivityResumed(this); }
        protected virtual void OnPause() { foreach (var c in Callbacks) c.OnActivityPaused(this); }
        protected virtual void OnStop() { foreach (var c in Callbacks) c.OnActivityStopped(this); }
        protected virtual void OnDestroy() { foreach (var c in Callbacks) c.OnActivityDestroyed(this); }

        /// <summary>
        /// The saved state passed to OnCreate is always null, so an activity never gets back a
        /// bundle as it can on Android when it is recreated.
        /// </summary>
        internal void PerformCreate() { State = Lifecycle.Created; OnCreate(null); }
        internal void PerformStart() { State = Lifecycle.Started; OnStart(); }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { State = Lifecycle.Resumed; OnResume(); }
        internal void PerformPause() { State = Lifecycle.Paused; OnPause(); }
        internal void PerformStop() { State = Lifecycle.Stopped; OnStop(); }
        internal void PerformDestroy() { State = Lifecycle.Destroyed; OnDestroy(); }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            ui.Enqueue(() => Device.Destroy(this));
        }

        /// <summary>Finishes this activity and every one below it in the task.</summary>
        public void FinishAffinity()
        {
            int index = Device.Activities.IndexOf(this);
            foreach (var activity in Device.Activities.Take(index + 1).Reverse().ToList()) activity.Finish();
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) { ContentView = view; }
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void RunOnUiThread(Action action)
        {
            if (ui.IsCurrent) action(); else ui.Enqueue(action);
        }

        public Permission CheckSelfPermission(string permission)
            => AndroidHost.Resources.Permissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        /// <summary>
        /// Always false in this stub, unlike Android, which can ask for a rationale after a denial.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;
        /// <summary>
        /// Every requested permission is reported granted without asking, unlike Android, which
        /// prompts the user. CheckSelfPermission still reads only Resources.Permissions, so it can
        /// report Denied afterwards.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
            => ui.Enqueue(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public class Fragment : Java.Lang.Object
    {
        public int Id { get; internal set; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        internal FragmentManager(Activity activity) { this.activity = activity; }
        public Fragment FindFragmentById(int id) => activity.ContentView?.FindFragment(id);
        public T FindFragmentById<T>(int id) where T : Fragment => (T)FindFragmentById(id);
    }

    /// <summary>A window over an activity, shown from Show to Hide or Dismiss.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal Dialog(Context context) { Owner = context as Activity; }
        public Activity Owner { get; }
        public string TitleText { get; private set; }
        public string MessageText { get; private set; }
        public View View { get; private set; }
        public readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();
        public bool IsShowing => Device.Dialogs.Contains(this);

        public void SetTitle(string title) => TitleText = title;
        public void SetMessage(string message) => MessageText = message;
        public void SetView(View view) => View = view;
        /// <summary>
        /// The setting is ignored in this stub.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(0, text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(1, text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(2, text, handler);
        void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            while (Buttons.Count <= which) Buttons.Add((null, null));
            Buttons[which] = (text, handler);
        }

        public void Show() { if (!IsShowing) Device.Dialogs.Add(this); }
        public void Hide() => Device.Dialogs.Remove(this);
        public void Dismiss() => Device.Dialogs.Remove(this);

        /// <summary>A press of the button with that text: its handler, then the dialog is dismissed.</summary>
        public void Press(string text)
        {
            int which = Buttons.FindIndex(b => b.Text == text);
            Buttons[which].Handler?.Invoke(this, new DialogClickEventArgs(-1 - which));
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            public Builder(Context context) { this.context = context; }
            public AlertDialog Create() => new AlertDialog(context);
        }
    }

    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>Posts the notification; one without a small icon is refused, as Android refuses it.</summary>
        public void Notify(int id, Notification notification)
        {
            if (notification.SmallIcon == 0) throw new ArgumentException("Invalid notification (no valid small icon)");
            Device.Notifications.Add(notification.Title + " / " + notification.Text);
        }
    }
}
