// Stand-in for namespaces of Mono.Android and Google Play Services that the app imports and uses nothing from:
// one internal marker type each, so that their using lines compile.
namespace Android.Drm { internal static class Marker { } }
namespace Android.Telephony { internal static class Marker { } }
namespace Android.Telephony.Gsm { internal static class Marker { } }
namespace Android.Database { internal static class Marker { } }
namespace Android.Provider { internal static class Marker { } }
namespace Android.Content.Res { internal static class Marker { } }
namespace Android.Hardware { internal static class Marker { } }
namespace Android.Text { internal static class Marker { } }
namespace Android.Graphics.Drawables { internal static class Marker { } }
namespace Android.Views.InputMethods { internal static class Marker { } }
namespace Android.Support.V4.Content { internal static class Marker { } }
namespace Android.Gms.Common.Apis { internal static class Marker { } }
namespace Java.Net { internal static class Marker { } }
namespace Java.Util { internal static class Marker { } }
