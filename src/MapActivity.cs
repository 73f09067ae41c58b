/*
 * Shows a Google map with a "You Are Here" marker and a route line through every location row
 * stored in the local SQLite file cart1.db3, and refreshes them every 20 seconds. OnCreate makes
 * sure the location table exists, requests the map asynchronously and starts a repeating timer.
 * Each tick moves to the UI thread and reloads all rows into CurrentUserPosition. Once OnMapReady
 * has stored the map, each tick also clears it and redraws the marker and the polyline. A
 * navigation drawer sends menu choices to other activities and stops the timer before leaving.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Tracking.Resources.Models;
using static Android.Gms.Maps.GoogleMap;
using System.Timers;
using static Android.App.ActivityManager;
using Newtonsoft.Json;
using SQLite;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Android.Locations;
using String = System.String;

namespace Tracking
{
    [Activity(Label = "Location Tracking", MainLauncher = false, Theme = "@style/MyTheme")]
    public class MapActivity : AppCompatActivity, IOnMapReadyCallback
    {
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        private List<Marker> markerList = new List<Marker>();
        private List<GPSModels> CurrentPositionList = new List<GPSModels>();
        /// <summary>
        /// These strings set the marker and camera position; nothing in this class reassigns them,
        /// so each redraw centres on the same point.
        /// </summary>
        string Current_latitude = "30.1290";
        string Current_longitude = "77.2674";
        /// <summary>
        /// Holds a snapshot of every stored location row; it is rebuilt on each timer tick, and
        /// DrawMapRoute reads it to lay out the route in query order.
        /// </summary>
        List<WeAreTrackingUserDetailsModels> CurrentUserPosition = new List<WeAreTrackingUserDetailsModels>();
        TextView txtBatteryStatus;
        System.Timers.Timer LocationUpdateTimer;
        public static MapActivity Instance;
        string cAddress = "";
        MapFragment SelfTrackingMGR;
        /// <summary>
        /// Stays null until OnMapReady runs; UpdateMapView checks it, so ticks that arrive before
        /// the map is ready draw nothing.
        /// </summary>
        GoogleMap GMap;
        Polyline mpolyline;
        PolylineOptions mpolylineoptions;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_map);
            Instance = this;
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_action_menu);
            SupportActionBar.Title = "Location Tracking";
            navigationView = FindViewById<NavigationView>(Resource.Id.navigation_view);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            
            
            
            

            SelfTrackingMGR = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.MYMAP);
            // CreateTable adds the LocationModels table when it is absent, so each tick's query
            // has a table to read even before any rows exist; the connection is disposed when
            // OnCreate returns.
            string dpPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
            using var Conn = new SQLiteConnection(dpPath);
            Conn.CreateTable<LocationModels>();

            if (navigationView != null)
            {
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }
            SetUpMap();
            // Ticks every 20000 ms (20 s) and repeats until stopped, so the first drawing appears
            // about 20 s after the activity opens rather than at once.
            LocationUpdateTimer = new System.Timers.Timer();
            LocationUpdateTimer.Interval = 20000;
            LocationUpdateTimer.Elapsed += LocationUpdateTimer_Elapsed;
            LocationUpdateTimer.Start();
            
        }
        void LocationUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, while GoogleMap and its
            // markers may only be touched on the UI thread, so the whole reload runs there.
            RunOnUiThread(() =>
            {
                GetLocationData();
            });
        }
        void GetLocationData()
        {
            // Cleared first so the previous tick's rows are not duplicated; if the table is empty,
            // UpdateMapView is skipped and the map keeps its last drawing.
            CurrentUserPosition.Clear();
            string dpPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
            using var Conn = new SQLiteConnection(dpPath);
            
            var table = Conn.Table<LocationModels>();
            // The projection runs over every row read from the table and copies only the ID and
            // coordinates; with three rows, the route below gets three points.
            var result = table.Select(values => new LocationModels
            {
                ID = values.ID,
                latitude = values.latitude,
                longitude = values.longitude
            }).ToList();
            if (result.Count > 0)
            {
                foreach (var ditem in result)
                {
                    WeAreTrackingUserDetailsModels dataShow = new WeAreTrackingUserDetailsModels
                    {
                        ID = ditem.ID,
                        Latitude = ditem.latitude,
                        Longitude = ditem.longitude,
                    };
                    CurrentUserPosition.Add(dataShow);
                }
                UpdateMapView();
            }
            
        }//getlocation

       

        private void SetUpMap()
        { 

            // GetMapAsync calls OnMapReady back on the main thread once the map is ready; the null
            // check skips the request when a map is already held.
            if (GMap == null)
            {
                SelfTrackingMGR.GetMapAsync(this);
            }
        }
        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            GMap.UiSettings.CompassEnabled = true;
            GMap.UiSettings.ZoomControlsEnabled = true;
            GMap.UiSettings.RotateGesturesEnabled = true;
            GMap.UiSettings.MyLocationButtonEnabled = true;

        }

        void UpdateMapView()
        {
            if (GMap != null)
            {
                // Clear removes every marker and polyline from the map, so each redraw starts
                // empty before the marker and a fresh route are added.
                GMap.Clear();

                // The camera is moved to this point at zoom level 16 only after the marker has
                // been added below.
                LatLng point = new LatLng(Convert.ToDouble(Current_latitude), Convert.ToDouble(Current_longitude));
                CameraUpdate camupdate = CameraUpdateFactory.NewLatLngZoom(point, 16);
                // markerList holds the marker from the previous redraw; removing that marker and
                // adding the new one leaves one entry after each redraw.
                foreach (var mk in markerList)
                {
                    mk.Remove();
                }

                var marker = new MarkerOptions();
                marker.Draggable(true);
                marker.SetTitle("You Are Here");
                marker.SetPosition(new LatLng(Convert.ToDouble(Current_latitude), Convert.ToDouble(Current_longitude)));
                marker.SetSnippet("Latitude: " + Convert.ToDouble(Current_latitude) + " Longitude: " + Convert.ToDouble(Current_longitude));
                var mk1 = GMap.AddMarker(marker);
                GMap.AnimateCamera(camupdate);
                markerList.Add(mk1);

                DrawMapRoute();
            }

        }
        void DrawMapRoute()
        {
            try
            {

                // A new options object is built for each redraw, because reusing the old one would
                // append the same points again and lengthen the line on every tick.
                mpolylineoptions = new PolylineOptions();
                
                foreach (var item in CurrentUserPosition)
                {

                    mpolylineoptions.Add(new LatLng(Convert.ToDouble(item.Latitude), Convert.ToDouble(item.Longitude)));
                }
                // With a single row the line has only one point, so nothing visible is drawn; any
                // exception here is caught, so the UI-thread callback goes on.
                mpolyline = GMap.AddPolyline(mpolylineoptions);
                
            }
            catch (Exception)
            {

            }
        }
        void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {

            var menuItem = e.MenuItem;
            // Menu items are told apart by their title text, so a title changed in the menu
            // resource must also change here, or that item falls through to the final branch.
            var menuTitle = menuItem.ToString();
            if (menuTitle == "Who Tracked Me")
            {
                // The timer stops before leaving, so no ticks redraw this map while
                // HomePageActivity is in front; this activity is not finished and stays behind it.
                LocationUpdateTimer.Stop();

                Intent i = new Intent(this, typeof(HomePageActivity));
                // The extra's key and value are the same tag; HomePageActivity does not read it.
                i.PutExtra("WTM", "WTM");
                StartActivity(i);
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "My Tracking Mobile")
            {
                LocationUpdateTimer.Stop();

                Intent i = new Intent(this, typeof(HomePageActivity));
                i.PutExtra("MTM", "MTM");
                StartActivity(i);
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "Subscription")
            {
                LocationUpdateTimer.Stop();
                Intent i = new Intent(this, typeof(HomePageActivity));
                i.PutExtra("SUBS", "SUBS");
                StartActivity(i);
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "Home")
            {
                LocationUpdateTimer.Stop();

                Intent i = new Intent(this, typeof(HomePageActivity));
                i.PutExtra("HOME", "HOME");
                StartActivity(i);
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "Share App")
            {

                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
                // An implicit ACTION_SEND intent of type text/plain lets the system choose a
                // sharing app; the timer is not stopped on this path.
                Android.Content.Intent i = new Android.Content.Intent();
                i.SetAction(Android.Content.Intent.ActionSend);
                i.PutExtra(Android.Content.Intent.ExtraText, "Share MireTo App");
                i.SetType("text/plain");
                this.StartActivity(i);
            }
            else if (menuTitle == "Contact Us")
            {

                // Contact Us, Rate App and Terms-Conditions only toggle the item and close the
                // drawer.
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "Rate App")
            {

                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "Terms-Conditions")
            {

                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "About Us")
            {
                
                LocationUpdateTimer.Stop();
                Intent i = new Intent(this, typeof(HomePageActivity));
                i.PutExtra("ABTUS", "ABTUS");
                StartActivity(i);
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
            else if (menuTitle == "Logout")
            {

                LocationUpdateTimer.Stop();
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
                string dpPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
                var Conn = new SQLiteConnection(dpPath);
                // sqlite-net drops a table only if it exists, so the second drop of the same table
                // does nothing.
                Conn.DropTable<LoginModels>();
                Conn.DropTable<LoginModels>();
                Conn.DropTable<MobileTrackingModels>();
                Conn.Dispose();
                // The location table is kept, so the stored route survives logout; the connection
                // is disposed before MainActivity starts.
                Intent i = new Intent(this, typeof(MainActivity));
                StartActivity(i);


            }
            else
            {
                menuItem.SetChecked(!menuItem.IsChecked);

                drawerLayout.CloseDrawers();
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Android.Resource.Id.Home is the toolbar's home button, shown with the menu icon
                // set in OnCreate; returning true marks the tap as handled.
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);

                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the drawer's items into the navigation view rather than into the menu
            // parameter, which stays empty.
            navigationView.InflateMenu(Resource.Menu.info_menu_main);
            return true;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stopping the timer ends the ticks that would otherwise post redraws to a destroyed
            // activity.
            LocationUpdateTimer.Stop();
        }
    }

}
