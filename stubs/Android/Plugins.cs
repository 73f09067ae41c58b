// Stand-in for Xamarin's Plugin.CurrentActivity, Plugin.Connectivity and Plugin.Permissions.
using Android.App;
using Android.Content.PM;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    /// <summary>Reads the device's network switch.</summary>
    public class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Android's connectivity service is never asked here, unlike in the plugin.
        /// </summary>
        public bool IsConnected => AndroidHost.Device.NetworkOn;
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        /// <summary>
        /// This ignores the result, unlike the plugin, which completes its waiting permission
        /// requests.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
