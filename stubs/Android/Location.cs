// Stand-in for Mono.Android's Android.Locations (location manager, geocoder over a small place list) and for
// Xamarin's Plugin.Geolocator; both get the device's fixes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Locations;
using Plugin.Geolocator.Abstractions;

namespace AndroidHost
{
    /// <summary>The device's location: a switch and the current fix, handed to whoever listens.</summary>
    public static class Gps
    {
        public static Location Fix { get; private set; }
        internal static readonly List<ILocationListener> Listeners = new List<ILocationListener>();
        internal static Plugin.Geolocator.Geolocator Geolocator = new Plugin.Geolocator.Geolocator();

        internal static void Reset()
        {
            Fix = null;
            Listeners.Clear();
            Geolocator = new Plugin.Geolocator.Geolocator();
        }

        /// <summary>A new fix: listeners get it while the location switch is on.</summary>
        public static void Give(double latitude, double longitude)
        {
            Fix = new Location("gps") { Latitude = latitude, Longitude = longitude };
            if (!Device.LocationOn) return;
            var fix = Fix;
            foreach (var listener in Listeners.ToList()) Device.Ui.Enqueue(() => listener.OnLocationChanged(fix));
            Geolocator.Deliver(fix);
        }
    }
}

namespace Android.Locations
{
    using Android.Content;
    using Android.OS;
    using AndroidHost;

    public enum Accuracy { NoRequirement = 0, Fine = 1, Coarse = 2 }
    public enum Power { NoRequirement = 0, Low = 1, Medium = 2, High = 3 }
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(Location location) { Location = location; }
        public Location Location { get; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        /// <summary>
        /// The criteria and enabledOnly are ignored, and the only provider ever listed is "gps",
        /// present only while the location switch is on.
        /// </summary>
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => Device.LocationOn ? new List<string> { "gps" } : new List<string>();

        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GetProviders(criteria, enabledOnly).FirstOrDefault();

        /// <summary>
        /// minTime and minDistance are ignored in this stub: every fix given while the switch is on
        /// reaches every listener.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (provider == null) throw new ArgumentException("invalid provider: null");
            Gps.Listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener) => Gps.Listeners.RemoveAll(l => l == listener);
    }

    public class Address : Java.Lang.Object
    {
        internal string Line;
        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
        public string Locality { get; internal set; }
        public string AdminArea { get; internal set; }
        /// <summary>
        /// Always 0, because each place in this stub has exactly one address line, "Locality,
        /// AdminArea".
        /// </summary>
        public int MaxAddressLineIndex => 0;
        public string GetAddressLine(int index) => index == 0 ? Line : null;
    }

    /// <summary>Forward and reverse geocoding over the place list shipped with the stand-in.</summary>
    public class Geocoder : Java.Lang.Object
    {
        static List<Address> places;

        public Geocoder(Context context) { }

        static List<Address> Places()
        {
            if (places != null) return places;
            using var reader = new StreamReader(typeof(Geocoder).Assembly.GetManifestResourceStream("places.csv"));
            return places = reader.ReadToEnd().Split('\n').Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Trim().Split(','))
                .Select(p => new Address
                {
                    Locality = p[0], AdminArea = p[1], Line = p[0] + ", " + p[1],
                    Latitude = double.Parse(p[2], CultureInfo.InvariantCulture), Longitude = double.Parse(p[3], CultureInfo.InvariantCulture)
                }).ToList();
        }

        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults)
            => Places().OrderBy(p => Math.Pow(p.Latitude - latitude, 2) + Math.Pow(p.Longitude - longitude, 2)).Take(maxResults).ToList();

        public IList<Address> GetFromLocationName(string locationName, int maxResults)
            => Places().Where(p => string.Equals(p.Locality, locationName, StringComparison.OrdinalIgnoreCase)).Take(maxResults).ToList();
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs { }

    public class ListenerSettings { }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    using AndroidHost;

    public static class CrossGeolocator
    {
        public static IGeolocator Current => Gps.Geolocator;
    }

    /// <summary>Gets the device's fixes: PositionChanged while listening, GetPositionAsync the current fix or the next one.</summary>
    public class Geolocator : IGeolocator
    {
        readonly List<TaskCompletionSource<Position>> waiting = new List<TaskCompletionSource<Position>>();
        internal int Waiting { get { lock (waiting) return waiting.Count(w => !w.Task.IsCompleted); } }
        /// <summary>
        /// Stored only; the accuracy has no effect on the fixes in this stub.
        /// </summary>
        public double DesiredAccuracy { get; set; }
        public bool IsListening { get; private set; }
        public event EventHandler<PositionEventArgs> PositionChanged;
        /// <summary>
        /// Handlers are discarded, so PositionError is never raised in this stub.
        /// </summary>
        public event EventHandler<PositionErrorEventArgs> PositionError { add { } remove { } }

        /// <summary>
        /// minimumTime, minimumDistance, heading and settings are ignored; while listening, every
        /// fix delivered through Gps.Give raises PositionChanged.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var fix = Gps.Fix;
            var next = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (fix != null && Device.LocationOn)
            {
                Device.Ui.Enqueue(() => next.TrySetResult(new Position(fix.Latitude, fix.Longitude)));
                return next.Task;
            }
            lock (waiting) waiting.Add(next);
            if (timeout != null) Task.Delay(timeout.Value).ContinueWith(_ => next.TrySetCanceled());
            return next.Task;
        }

        internal void Deliver(Android.Locations.Location fix)
        {
            var position = new Position(fix.Latitude, fix.Longitude);
            lock (waiting) { foreach (var w in waiting) w.TrySetResult(position); waiting.Clear(); }
            if (IsListening) Device.Ui.Enqueue(() => { if (IsListening) PositionChanged?.Invoke(this, new PositionEventArgs(position)); });
        }
    }
}
