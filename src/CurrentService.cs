/*
 * Runs as a bindable Android service that listens for location fixes and rebroadcasts each one,
 * with a reverse-geocoded address, to WeAreTrackingActivity.GPSServiceRecievers. A client binds
 * with GPSServiceConnections; when the connection arrives it marks the binder bound and calls
 * StartLocationUpdates, which registers the service itself as listener, so fixes start only after
 * binding. OnLocationChanged stores each fix in string fields, geocodes it and sends the
 * broadcast, and OnDestroy unregisters the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Tracking;
using Tracking.Resources.Models;

namespace Tracking
{
    [Service]
    public class CurrentService : Service, ILocationListener
    {
        private string _location = string.Empty;
        private string _latitude = string.Empty;
        private string _longitude = string.Empty;
        private string _latitudes = string.Empty;
        private string _longitudes = string.Empty;
        private string _address = string.Empty;
        private string _remarks = string.Empty;
        /// <summary>
        /// Fetched from the application context when the instance is constructed;
        /// StartLocationUpdates and OnDestroy both use it.
        /// </summary>
        protected LocationManager _locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
        private const string _sourceAddress = "Yamunanagar";
        public const string LOCATION_UPDATE_ACTION = "LOCATION_UPDATED";
        private Location _currentLocation;

        public event EventHandler<LocationChangedEventArgs> LocationChanged = delegate { };

        /// <summary>
        /// Returned by OnBind; a client in the same process casts the IBinder back to this type to
        /// reach the service instance through Service. GPSServiceConnections sets IsBound.
        /// </summary>
        public class GPSServiceBinders : Binder
        {
            protected CurrentService LocService;
            public CurrentService Service
            {
                get { return LocService; }
            }

            public bool IsBound { get; set; }
            public GPSServiceBinders(CurrentService service)
            {
                LocService = service;
            }
        }

        private IBinder _binder;


        public override IBinder OnBind(Intent intent)
        {
            // Each OnBind call creates a new binder, each one wrapping this same instance.
            _binder = new GPSServiceBinders(this);
            return _binder;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Sticky asks the system to recreate the service after it is killed while started.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removes this listener so that no fixes are delivered after destruction.
            _locationManager.RemoveUpdates(this);
        }

        public void StartLocationUpdates()
        {

            Criteria locationCriteria = new Criteria();
            locationCriteria.Accuracy = Accuracy.Coarse;
            locationCriteria.PowerRequirement = Power.Low;

            // Passing true makes GetBestProvider consider only enabled providers. The chosen
            // provider is then asked for updates no more often than every 15000 ms and 10 m of
            // movement.
            var locationProvider = _locationManager.GetBestProvider(locationCriteria, true);
            // With every provider off there is none to listen to.
            if (locationProvider == null)
                return;
            /* 
             why? https://developer.xamarin.com/api/member/Android.Locations.LocationManager.RequestLocationUpdates/p/System.String/Android.Locations.Criteria/System.TimeSpan/System.Single/Android.Locations.ILocationListener/
             The timeSpan parameter is a minimum bound for the time between location updates, and the distance parameter is a minimum bound for how often onLocationChanged will be called.
             */
            _locationManager.RequestLocationUpdates(locationProvider, 15000, 10, this);
        }


        public void OnLocationChanged(Location location)
        {
            try
            {
                _currentLocation = location;

                if (_currentLocation == null)
                {
                    return;
                }
                else
                {
                    // A fix at latitude 30.5 and longitude 77.25 gives _location "30.5,77.25".
                    // string.Format uses the current culture, so in a locale with a decimal comma
                    // the extras read "30,5".
                    _location = _currentLocation.Latitude + "," + _currentLocation.Longitude;
                    _latitude = string.Format("{0}", _currentLocation.Latitude);
                    _longitude = string.Format("{0}", _currentLocation.Longitude);
                }
                //-- For GeoCoder
                Geocoder geoCoder = new Geocoder(this);
                // A geocoder failure throws into the catch below, which only sets the fallback
                // text; no broadcast is sent.
                IList<Address> addresses = geoCoder.GetFromLocation(_currentLocation.Latitude, _currentLocation.Longitude, 1);
                Address address = addresses.FirstOrDefault();
                if (address != null)
                {
                    StringBuilder deviceAddress = new StringBuilder();
                    // MaxAddressLineIndex is the last valid index, hence <=. Each line is followed
                    // by "," and a newline, so lines "A" and "B" give "A,\nB,\n". With no lines
                    // the address is empty.
                    for (int i = 0; i <= address.MaxAddressLineIndex; i++)
                    {
                        deviceAddress.Append(address.GetAddressLine(i)).AppendLine(",");
                    }
                    _address = deviceAddress.ToString();
                }
                else
                {
                    _address = "Unable to determine the address.";
                }

                //=== First Address
                IList<Address> sourceaddresses = geoCoder.GetFromLocationName(_sourceAddress, 1);
                // Geocodes the fixed place name in _sourceAddress; each NewLatLng is null when its
                // lookup found nothing.
                Address sourceaddress = sourceaddresses.FirstOrDefault();
                NewLatLng _storeTravelledLoc = sourceaddress == null ? null : new NewLatLng(sourceaddress.Latitude, sourceaddress.Longitude);
                NewLatLng _storeTravelledLocs = address == null ? null : new NewLatLng(address.Latitude, address.Longitude);

                // An explicit intent to the receiver class with its LOCATION_UPDATED action. All
                // three extras are strings, so the receiver must read them with GetStringExtra.
                Intent intent = new Intent(this, typeof(WeAreTrackingActivity.GPSServiceRecievers));
                intent.SetAction(WeAreTrackingActivity.GPSServiceRecievers.LOCATION_UPDATED);
                intent.AddCategory(Intent.CategoryDefault);
                intent.PutExtra("Latitude", _latitude);
                intent.PutExtra("Longitude", _longitude);
                intent.PutExtra("Address", _address);
                SendBroadcast(intent);


            }
            catch (Exception ex)
            {
                // The coordinate fields and _currentLocation were set before geocoding began, so
                // they keep the new fix.
                _address = "Unable to determine the address.";
            }
        }

        /// <summary>
        /// Provider and status changes are ignored; the provider chosen in StartLocationUpdates
        /// stays registered.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {

        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }


        /// <summary>
        /// Passed to BindService by a client. The binder given to the constructor may be null, and
        /// the one the system delivers replaces it.
        /// </summary>
        public class GPSServiceConnections : Java.Lang.Object, IServiceConnection
        {
            private GPSServiceBinders _binder;

            public event Action Connected;

            public GPSServiceConnections(GPSServiceBinders binder)
            {
                if (binder != null)
                {
                    this._binder = binder;
                }
            }

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                // The cast works only for a local GPSServiceBinders; for any other binder nothing
                // is done and Connected is not raised.
                var serviceBinder = service as GPSServiceBinders;
                if (serviceBinder != null)
                {
                    this._binder = serviceBinder;
                    this._binder.IsBound = true;
                    // trigger the wiring up of the LocationChanged event
                    serviceBinder.Service.StartLocationUpdates();
                    // Connected is raised after StartLocationUpdates has run, even when no
                    // provider was enabled and no listener was registered.
                    if (Connected != null)
                    {
                        Connected();
                    }
                }
            }

            public void OnServiceDisconnected(ComponentName name)
            {
                // Only clears IsBound; the binder and its service reference stay stored.
                this._binder.IsBound = false;
            }
        }
    }
}
