// Stand-in for Xamarin.GooglePlayServices.Maps: a map fragment whose GoogleMap keeps markers, polylines and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => Latitude + "," + Longitude;
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal string Title, Snippet;
        internal LatLng Position;
        /// <summary>
        /// The draggable setting is ignored in this stub.
        /// </summary>
        public MarkerOptions Draggable(bool draggable) => this;
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly GoogleMap map;
        internal Marker(GoogleMap map, MarkerOptions options) { this.map = map; Title = options.Title; Snippet = options.Snippet; Position = options.Position; }
        public string Title { get; }
        public string Snippet { get; }
        public LatLng Position { get; }
        public void Remove() => map.Markers.Remove(this);
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> Points = new List<LatLng>();
        public PolylineOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
    }

    public class Polyline : Java.Lang.Object
    {
        readonly GoogleMap map;
        internal Polyline(GoogleMap map, PolylineOptions options) { this.map = map; Points = options.Points.ToList(); }
        public IList<LatLng> Points { get; }
        public void Remove() => map.Polylines.Remove(this);
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapFragment : Android.App.Fragment
    {
        GoogleMap map;
        public GoogleMap Map => map;

        /// <summary>OnMapReady is called on the UI thread.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map ??= new GoogleMap();
            AndroidHost.Device.Ui.Enqueue(() => callback.OnMapReady(map));
        }
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
        public bool RotateGesturesEnabled { get; set; }
        public bool MyLocationButtonEnabled { get; set; }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(CameraPosition position) { Position = position; }
        internal CameraPosition Position { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(new CameraPosition(latLng, zoom));
    }

    public class GoogleMap : Java.Lang.Object
    {
        public readonly List<Marker> Markers = new List<Marker>();
        public readonly List<Polyline> Polylines = new List<Polyline>();
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public Marker AddMarker(MarkerOptions options) {  var marker = new Marker(this, options); Markers.Add(marker); return marker; }
        public Polyline AddPolyline(PolylineOptions options) { var line = new Polyline(this, options); Polylines.Add(line); return line; }
        public void Clear() { Markers.Clear(); Polylines.Clear(); }

        /// <summary>
        /// The camera moves at once and CameraChange fires synchronously, unlike Google Maps, which
        /// animates the move over time.
        /// </summary>
        public void AnimateCamera(CameraUpdate update)
        {
            CameraPosition = update.Position;
            CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition));
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) { Position = position; }
            public CameraPosition Position { get; }
        }
    }
}
