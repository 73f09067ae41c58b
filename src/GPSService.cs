/*
 * Runs as a bindable Android service that reports location fixes to
 * HomePageActivity.GPSServiceReciever. A client binds through GPSServiceConnection, whose
 * OnServiceConnected marks the binder bound and calls StartLocationUpdates, so the service
 * registers itself as listener only after binding. Each fix in OnLocationChanged is stored as
 * strings, reverse-geocoded into an address and broadcast along with the provider name. OnDestroy
 * removes the listener, and OnStartCommand returns Sticky, so a started instance is recreated
 * after being killed.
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
using Tracking.Resources.Models;
using Tracking;


namespace Tracking
{
    [Service]
    public class GPSService: Service, ILocationListener
    {
        private string _location = string.Empty;
        private string _latitude = string.Empty;
        private string _longitude = string.Empty;
        private string _latitudes = string.Empty;
        private string _longitudes = string.Empty;
        private string _address = string.Empty;
        private string _remarks = string.Empty;
        /// <summary>
        /// Fetched from the application context at construction; StartLocationUpdates and OnDestroy
        /// share it.
        /// </summary>
        protected LocationManager _locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
        private const string _sourceAddress= "Yamunanagar";
         public const string LOCATION_UPDATE_ACTION = "LOCATION_UPDATED";
        private Location _currentLocation;

        public event EventHandler<LocationChangedEventArgs> LocationChanged = delegate { };

        /// <summary>
        /// OnBind returns this binder. A client in the same process casts it back to reach the
        /// running service through Service, and GPSServiceConnection keeps IsBound.
        /// </summary>
        public class GPSServiceBinder : Binder
        {
            protected GPSService LocService;
            public GPSService Service
            {
                get { return LocService; }
            }

            public bool IsBound { get; set; }
            public GPSServiceBinder(GPSService service)
            {
                LocService = service;
            }
        }

        private IBinder _binder;
        

        public override IBinder OnBind(Intent intent)
        {
            // Every OnBind creates a new binder, each one wrapping this instance.
            _binder = new GPSServiceBinder(this);
            return _binder;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Unregisters this listener, so no fixes are delivered once the service is gone.
            _locationManager.RemoveUpdates(this);
        }


        /// <summary>
        /// Set by StartLocationUpdates and sent as the "Provider" extra with each broadcast; it is
        /// null when no enabled provider was found.
        /// </summary>
        string _locationProvider;
        public void StartLocationUpdates()
        {

            Criteria locationCriteria = new Criteria();
            locationCriteria.Accuracy = Accuracy.Coarse;
            locationCriteria.PowerRequirement = Power.Low;

            // With true only enabled providers count. Updates are then requested no more often
            // than every 17000 ms and 10 m of movement.
            _locationProvider = _locationManager.GetBestProvider(locationCriteria, true);
            // With every provider off there is none to listen to.
            if (_locationProvider == null)
                return;
                /* 
                 why? https://developer.xamarin.com/api/member/Android.Locations.LocationManager.RequestLocationUpdates/p/System.String/Android.Locations.Criteria/System.TimeSpan/System.Single/Android.Locations.ILocationListener/
                The timeSpan parameter is a minimum bound for the time between location updates, and the distance parameter is a minimum bound for how often onLocationChanged will be called.
                */
                _locationManager.RequestLocationUpdates(_locationProvider, 17000, 10, this);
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
                        _location = _currentLocation.Latitude + "," + _currentLocation.Longitude;
                        // Latitude 30.5 and longitude 77.25 become "30.5" and "77.25";
                        // string.Format follows the current culture, so a decimal-comma locale
                        // yields "30,5".
                        _latitude = string.Format("{0}", _currentLocation.Latitude);
                        _longitude = string.Format("{0}", _currentLocation.Longitude);
                        //-- For GeoCoder
                        Geocoder geoCoder = new Geocoder(this);
                        IList<Address> addresses = geoCoder.GetFromLocation(_currentLocation.Latitude, _currentLocation.Longitude, 1);
                        Address address = addresses.FirstOrDefault();
                        if (address != null)
                        {
                            StringBuilder deviceAddress = new StringBuilder();
                            // MaxAddressLineIndex is the last valid index, hence <=. Every line
                            // gets "," plus a newline, so "A" and "B" become "A,\nB,\n", and an
                            // address with no lines gives an empty string.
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
                        // Looks up the fixed place name in _sourceAddress; each NewLatLng stays
                        // null when its lookup returned nothing.
                        Address sourceaddress = sourceaddresses.FirstOrDefault();
                        NewLatLng _storeTravelledLoc = sourceaddress == null ? null : new NewLatLng(sourceaddress.Latitude, sourceaddress.Longitude);
                        NewLatLng _storeTravelledLocs = address == null ? null : new NewLatLng(address.Latitude, address.Longitude);

                        // An explicit intent to HomePageActivity's receiver with its
                        // LOCATION_UPDATED action. The four extras are strings, and "Provider" may
                        // be null.
                        Intent intent = new Intent(this, typeof(HomePageActivity.GPSServiceReciever));
                        intent.SetAction(HomePageActivity.GPSServiceReciever.LOCATION_UPDATED);
                        intent.AddCategory(Intent.CategoryDefault);
                        intent.PutExtra("Latitude", _latitude);
                        intent.PutExtra("Longitude", _longitude);
                        intent.PutExtra("Address", _address);
                        intent.PutExtra("Provider", _locationProvider);
                        SendBroadcast(intent);
                    }
            }
            catch (Exception ex)
            {
                // Any exception from geocoding or broadcasting lands here. The coordinate fields
                // still hold the new fix, since they were set first, and a short toast is shown.
                _address = "Unable to determine the address.";
                Toast.MakeText(this, "Exeption", ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Provider and status changes are ignored; the listener stays on the provider picked
        /// earlier.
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
        /// Given to BindService by a client. A null binder passed to the constructor is not stored,
        /// and the binder delivered on connection replaces whatever was there.
        /// </summary>
        public class GPSServiceConnection : Java.Lang.Object, IServiceConnection
        {
            private GPSServiceBinder _binder;

            public event Action Connected;

            public GPSServiceConnection(GPSServiceBinder binder)
            {
                if (binder != null)
                {
                    this._binder = binder;
                }
            }

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                // Only a local GPSServiceBinder passes this cast; anything else leaves the
                // connection unchanged and Connected is not raised.
                var serviceBinder = service as GPSServiceBinder;
                if (serviceBinder != null)
                {
                    this._binder = serviceBinder;
                    this._binder.IsBound = true;
                    // trigger the wiring up of the LocationChanged event
                    serviceBinder.Service.StartLocationUpdates();
                    // Connected is raised after StartLocationUpdates returns, even if it found no
                    // enabled provider and registered nothing.
                    if (Connected != null)
                    {
                        Connected();
                    }
                }
            }

            public void OnServiceDisconnected(ComponentName name)
            {
                // Only clears IsBound; the stored binder and its service are kept.
                this._binder.IsBound = false;
            }
        }
    }
}
