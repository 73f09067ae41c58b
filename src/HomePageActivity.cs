/*
 * Runs the app's home screen: it creates the local SQLite tables, loads the stored login into
 * fields, fills four tiles with text fetched from the web API, and starts location updates.
 * Positions come from the geolocator plugin on API 23 and later, or on older systems from the
 * bound GPSService, whose broadcasts reach UpdateUI through the static Instance. A timer fires
 * every 25 seconds to poll the notification count and, on API 23 and later, to post the latest
 * coordinates to the server. While the device is offline, UpdateUI stores each fix in the
 * NewLatLngs table and sets recordAvailable, and the next online update replays and deletes those
 * rows. Most navigation stops the timer before leaving, and OnRestart starts it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using SQLite;
using Tracking.Resources.Models;

namespace Tracking
{
    /// <summary>
    /// Not the launcher entry, so this screen opens only when another activity starts it by intent;
    /// the layout is locked to portrait.
    /// </summary>
    [Activity(Label = "Location Tracking", MainLauncher = false, Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]

    public class HomePageActivity : AppCompatActivity
    {
        /// <summary>
        /// Latest coordinates as text, written by PositionChanged and UpdateUI and read when
        /// building upload URLs and the extras for WeAreTrackingActivity; they stay empty until the
        /// first fix arrives.
        /// </summary>
        private string Current_latitude = "";
        private string Current_longitude = "";
        /// <summary>
        /// Filled from the stored LoginModels rows by GetUserInformation; if no login is stored it
        /// stays empty and is still appended to every API URL and passed to child screens.
        /// </summary>
        private string UniqueID = "";
        private string UFirstName = "";
        private string ULastName = "";
        private string UMobileNumber = "";
        /// <summary>
        /// Gates uploads in BackGroundProcessMethod: CheckMobileLocation clears it when no
        /// fine-accuracy provider is enabled, and the exit dialog clears it before leaving.
        /// </summary>
        private bool TrackingStatus = true;
        /// <summary>
        /// Address text delivered by the GPS service broadcast; it is escaped before going into a
        /// URL, and null is sent as an empty value.
        /// </summary>
        private string currentAddress = "Not Found";
        private int cnt = 1;
        /// <summary>
        /// Tile texts downloaded by SetNameOfMainLayout, each tagged with a running ID that
        /// MainLayoutNameSet uses to choose the target view.
        /// </summary>
        private List<MainLayoutModels> mainLayoutData = new List<MainLayoutModels>();
        /// <summary>
        /// Taken from the downloaded entry with ID 4 and compared against the installed version
        /// name.
        /// </summary>
        private string appVersion = "";

        private DrawerLayout drawerLayout;
        private NavigationView navigationView;
        private TextView txtBatteryStatus;
        /// <summary>
        /// Fires every 25 seconds to poll notifications and upload the position;
        /// System.Timers.Timer raises Elapsed on a pool thread, so the handler hands its work to
        /// the UI thread.
        /// </summary>
        private System.Timers.Timer BatteryStatusTimer;
        LocationManager locationManager;
        /// <summary>
        /// Set in OnCreate so the broadcast receiver, which holds no reference to an activity, can
        /// reach UpdateUI; it always points at the most recently created instance.
        /// </summary>
        public static HomePageActivity Instance;

        private Button btnNotification;

        private LinearLayout HomeWeAreTrackedByLayout;
        private LinearLayout HomeWeAreTrackingLayout;
        private LinearLayout HomeCurrentLocationLayout;
        private LinearLayout HomeSubscriptionLayout;


        private TextView HometxtInternetError;
        private TextView HomeLocationError;

        private TextView HomeTitle1;
        private TextView HomeTitle2;
        private TextView HomeTitle3;
        private TextView HomeTitle4;

        private TextView HomeDesc1;
        private TextView HomeDesc2;
        private TextView HomeDesc3;
        private TextView HomeDesc4;
        private ProgressBar loading;

        private GPSService.GPSServiceBinder _binder;
        /// <summary>
        /// Non-null only after RegisterService has bound the service; OnDestroy checks it before
        /// unbinding.
        /// </summary>
        private GPSService.GPSServiceConnection _gpsServiceConnection;
        private Intent _gpsServiceIntent;
        private GPSServiceReciever _receiver;
        /// <summary>
        /// Counts successful uploads starting from 1. Example: successes take it to 2, 3 and then
        /// 4, at which point BackGroundProcessMethod clears the temp directory and resets it to 1,
        /// so the clear happens after every third success.
        /// </summary>
        private int recordCnt = 1;
        /// <summary>
        /// Next ID to give a downloaded tile entry; it starts at 1 and only grows, so the first
        /// download numbers its entries 1, 2, 3 and so on in response order.
        /// </summary>
        private int rcnt = 1;
        /// <summary>
        /// True while offline fixes may be waiting in NewLatLngs; SaveLocations sets it, and
        /// checkSavedRecord recomputes it from the table's row count after a replay.
        /// </summary>
        private bool recordAvailable = false;
        private int saverecord = 1;

        private View layout;
        readonly string[] PermissionsLocation = { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
        private const int RequestLocationId = 0;

        private Boolean maplayout = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.HomeLayout);
            // Published before the receiver is registered below, since every broadcast calls
            // UpdateUI through this field.
            Instance = this;

            //Table Create
            string dbPath1 = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
            // All local data lives in one SQLite file in the app data folder; CreateTable does not
            // drop existing tables, so stored rows survive repeated launches, and using var closes
            // the connection when OnCreate returns.
            using var db1 = new SQLiteConnection(dbPath1);
            db1.CreateTable<MobileTrackingModels>();
            db1.CreateTable<MainLayoutModels>();
            // NewLatLngs holds fixes captured while offline until checkSavedRecord sends them.
            db1.CreateTable<NewLatLngs>();

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            // The home button shows the menu icon, and OnOptionsItemSelected opens the drawer when
            // it is tapped.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu);
            SupportActionBar.Title = "Location Tracking";


            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            if (navigationView != null)
            {
                // Menu taps are routed by each item's title text in OnNavigationItemSelected.
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }


            txtBatteryStatus = FindViewById<TextView>(Resource.Id.HomeBatteryStatus);
            txtBatteryStatus.Text = "";


            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);
            btnNotification.Click += BtnNotification_Click;
            // RegularCheckNotification later changes this button's text, background and colour
            // when the server reports a non-zero count.
            btnNotification.Enabled = true;

            HomeWeAreTrackedByLayout = FindViewById<LinearLayout>(Resource.Id.HomeWeAreTrackedByLayout);
            HomeWeAreTrackingLayout = FindViewById<LinearLayout>(Resource.Id.HomeWeAreTrackingLayout);
            HomeCurrentLocationLayout = FindViewById<LinearLayout>(Resource.Id.HomeCurrentLocationLayout);
            HomeSubscriptionLayout = FindViewById<LinearLayout>(Resource.Id.HomeSubscriptionLayout);

            HometxtInternetError = FindViewById<TextView>(Resource.Id.HometxtInternetError);
            HomeLocationError = FindViewById<TextView>(Resource.Id.HomeLocationError);

            HomeTitle1 = FindViewById<TextView>(Resource.Id.HomeTxtFistTitle);
            HomeTitle2 = FindViewById<TextView>(Resource.Id.HomeTxtSecondTitle);
            HomeTitle3 = FindViewById<TextView>(Resource.Id.HomeTxtThirdTitle);
            HomeTitle4 = FindViewById<TextView>(Resource.Id.HomeTxtFourthTitle);
            HomeDesc1 = FindViewById<TextView>(Resource.Id.HomeTxtFistDesc);
            HomeDesc2 = FindViewById<TextView>(Resource.Id.HomeTxtSecondDesc);
            HomeDesc3 = FindViewById<TextView>(Resource.Id.HomeTxtThirdDesc);
            HomeDesc4 = FindViewById<TextView>(Resource.Id.HomeTxtFourthDesc);
            loading = FindViewById<ProgressBar>(Resource.Id.HomeProcessbar);

            // Both error banners start hidden; CheckInterNetConnections and CheckMobileLocation
            // show them when needed.
            HometxtInternetError.Visibility = ViewStates.Gone;
            HomeLocationError.Visibility = ViewStates.Gone;

            HomeWeAreTrackedByLayout.Click += HomeWeAreTrackedByLayout_Click;
            HomeWeAreTrackingLayout.Click += HomeWeAreTrackingLayout_Click;
            HomeCurrentLocationLayout.Click += HomeCurrentLocationLayout_Click;
            HomeSubscriptionLayout.Click += HomeSubscriptionLayout_Click;
            loading.Visibility = ViewStates.Gone;
            // Reset to true here, but CheckMobileLocation below sets it false again when no
            // suitable location provider is enabled.
            TrackingStatus = true;
            // GetUserInformation runs before anything that builds an API URL so UniqueID is
            // filled; SetNameOfMainLayout is async void and returns at its first await, so the
            // remaining setup continues while the tile text downloads.
            CheckInterNetConnections();
            GetUserInformation();
            SetNameOfMainLayout();
            CheckMobileLocation();
            // Registered before LocationPermission binds the service, so the receiver is in place
            // before the service can broadcast its first fix.
            RegisterBroadcastReceiver();
            // Chooses the position source: geolocator events on API 23 and later, the bound
            // GPSService below that.
            LocationPermission();

            BatteryStatusTimer = new System.Timers.Timer();
            // Interval is in milliseconds, so one tick every 25 seconds; ticks repeat because
            // AutoReset defaults to true.
            BatteryStatusTimer.Interval = 25000;
            BatteryStatusTimer.Elapsed += BatteryStatusTimer_Elapsed;
            BatteryStatusTimer.Start();
        }

        private async Task StartListening()
        {
            // Subscribes to the shared CrossGeolocator singleton; StopListening detaches
            // PositionChanged again.
            CrossGeolocator.Current.PositionChanged += PositionChanged;
            CrossGeolocator.Current.PositionError += PositionError;

            // If the plugin is already listening, no new listening session is started.
            if (CrossGeolocator.Current.IsListening)
                return;

            // Requests updates at most every 25 seconds or after 10 metres of movement, with
            // heading included.
            await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(25), 10, true, null);
        }
        /// <summary>
        /// Only stores the coordinates; nothing is uploaded here, and the next timer tick sends
        /// them through BackGroundProcessMethod.
        /// </summary>
        private void PositionChanged(object sender, PositionEventArgs e)
        {
            //If updating the UI, ensure you invoke on main thread
            var position = e.Position;
            Current_latitude = position.Latitude.ToString();
            Current_longitude = position.Longitude.ToString();
        }

        private void PositionError(object sender, PositionErrorEventArgs e)
        {
        }

        /// <summary>
        /// Binds GPSService only below API 23; on newer systems the plugin's events supply the
        /// position and the timer uploads it.
        /// </summary>
        private async void LocationPermission()
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                await StartListening();
            }
            else
            {

                RegisterService();
            }
        }
        private async Task GetLocationPermissionAsync()
        {
            //Check to see if any permission in our group is available, if one, then all are
            const string permission = Manifest.Permission.AccessFineLocation;
            if (CheckSelfPermission(permission) == Permission.Granted)
            {
                RegisterService();
                return;
            }
            //need to request permission
            if (ShouldShowRequestPermissionRationale(permission))
            {
                Snackbar.Make(layout, "Please Allow Location Access.", Snackbar.LengthIndefinite).SetAction("OK", v => RequestPermissions(PermissionsLocation, RequestLocationId)).Show();
            }
            else
            {
                //Finally request permissions with the list of permissions and Id
                RequestPermissions(PermissionsLocation, RequestLocationId);
            }
        }

        /// <summary>
        /// Forwards the results to the Permissions plugin so requests it is waiting on can
        /// complete; the base implementation is not called.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        private async void GetLocationDetailsVersion23()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 70;
                var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(35000));
                if (position != null)
                {
                    Current_latitude = position.Latitude.ToString();
                    Current_longitude = position.Longitude.ToString();

                    BackGroundProcessMethod();
                }
                else
                {
                    Toast.MakeText(this, "Location Not Available ", ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex + "", ToastLength.Short).Show();
            }

        }
        private async void SendDeniedMessage()
        {
            string url = "http://www.locator-service.example/webapi.aspx?LocationDenied=1&Userid=" + UniqueID + "";
            HttpClient pClient = new HttpClient();
            HttpResponseMessage pResponse = await pClient.GetAsync(url);
            if (pResponse.IsSuccessStatusCode)
            {

            }
        }
        private void CheckAppVersion()
        {
            string pAppVersion = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName.ToString();
            if (pAppVersion != appVersion)
            {
                Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
                Android.App.AlertDialog alert = dialog.Create();
                alert.SetTitle("Location Tracking");
                alert.SetMessage("Dear User, Latest version has been updated on play store. Please Download it, to use special features.");
                alert.SetButton("Update", (c, ev) =>
                {
                    RateApp();
                    alert.Hide();
                });
                alert.Show();
            }
            else
            {
                RegisterService();
                BatteryStatusTimer.Start();
            }
        }
        /// <summary>
        /// RegisterBroadcastReceiver runs only from OnCreate, so after this unregistration, service
        /// broadcasts reach UpdateUI again only if the activity is created anew.
        /// </summary>
        private void HomeSubscriptionLayout_Click(object sender, EventArgs e)
        {
            UnRegisterBroadcastReceiver();
            StartActivity(new Intent(this, typeof(SubscriptionActivity)));
        }
        /// <summary>
        /// Deletes the whole temp directory tree and recreates it empty; any failure, such as a
        /// file in use, is swallowed so the upload path carries on.
        /// </summary>
        private void clearCashe()
        {
            try
            {
                string path = System.IO.Path.GetTempPath();
                if (System.IO.Directory.Exists(path))
                    System.IO.Directory.Delete(path, true);
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Back does not simply pop this screen: it asks for confirmation, and only Yes shuts down;
        /// No just dismisses the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog alert = dialog.Create();
            alert.SetTitle("Location Tracking");
            alert.SetMessage("Are You Sure to Close App.");
            alert.SetButton("Yes", (c, ev) =>
            {
                BatteryStatusTimer.Stop();
                // The timer is stopped and TrackingStatus cleared first, so a broadcast arriving
                // during shutdown cannot trigger another upload.
                TrackingStatus = false;
                // FinishAffinity closes every activity in this task before MainActivity is started
                // with the Exit extra.
                this.FinishAffinity();
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("Exit", "App");
                StartActivity(intent);
                alert.Hide();

            });
            alert.SetButton2("No", (c, ev) =>
            {
                alert.Hide();
            });
            alert.Show();
        }
        /// <summary>
        /// Opens the app's store listing for the current package name, first through the market
        /// scheme and, if no store app can handle it, as a web page.
        /// </summary>
        private void RateApp()
        {
            string appPackageName = Android.App.Application.Context.PackageName; // getPackageName() from Context or Activity object
            try
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appPackageName));
                // NewTask is needed because the intent is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException anfe)
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }
        /// <summary>
        /// Maps entries by ID, not by list position: IDs 1 to 3 fill the first three tiles, ID 5
        /// fills the fourth, and ID 4 is never shown but supplies appVersion. Example: five items
        /// numbered 1 to 5 fill tiles one to three from items one to three, tile four from the
        /// fifth item, and take appVersion from the fourth item's desc. Other IDs are ignored, and
        /// a tile with no matching entry keeps its layout text.
        /// </summary>
        private void MainLayoutNameSet()
        {
            for (int i = 0; i < mainLayoutData.Count; i++)
            {
                if (mainLayoutData[i].ID == 1)
                {
                    HomeTitle1.Text = mainLayoutData[i].Title;
                    HomeDesc1.Text = mainLayoutData[i].desc;
                }
                if (mainLayoutData[i].ID == 2)
                {
                    HomeTitle2.Text = mainLayoutData[i].Title;
                    HomeDesc2.Text = mainLayoutData[i].desc;
                }
                if (mainLayoutData[i].ID == 3)
                {
                    HomeTitle3.Text = mainLayoutData[i].Title;
                    HomeDesc3.Text = mainLayoutData[i].desc;
                }
                if (mainLayoutData[i].ID == 5)
                {
                    HomeTitle4.Text = mainLayoutData[i].Title;
                    HomeDesc4.Text = mainLayoutData[i].desc;
                }
                if (mainLayoutData[i].ID == 4)
                {
                    appVersion = mainLayoutData[i].desc;
                }
            }
        }
        /// <summary>
        /// Downloads the tile texts as a JSON array of Title and desc pairs and numbers them with
        /// rcnt in response order before MainLayoutNameSet places them. The progress bar is shown
        /// here and hidden only in UpdateUI once a latitude is reported. Network and parse failures
        /// are swallowed and leave the tiles unchanged.
        /// </summary>
        private async void SetNameOfMainLayout()
        {
            loading.Visibility = ViewStates.Visible;
            // The list is emptied first so only entries from this response are placed.
            mainLayoutData.Clear();
            try
            {
                string url = "http://www.locator-service.example/webapi.aspx?HomePageText=1&Userid=3";
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string result = response.Content.ReadAsStringAsync().Result;
                    if (result != null)
                    {
                        var MainLayoutData = JsonConvert.DeserializeObject<List<MainLayoutViewModel>>(result);
                        for (int i = 0; i < MainLayoutData.Count; i++)
                        {
                            MainLayoutModels MainLayoutData1 = new MainLayoutModels()
                            {
                                ID = rcnt,
                                Title = MainLayoutData[i].Title,
                                desc = MainLayoutData[i].desc
                            };
                            mainLayoutData.Add(MainLayoutData1);
                            rcnt++;
                        }
                        MainLayoutNameSet();
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Stops the timer and the geolocator before opening the map for the user's own position;
        /// the coordinates passed are the last stored strings, which are empty if no fix has
        /// arrived yet.
        /// </summary>
        private async void HomeCurrentLocationLayout_Click(object sender, EventArgs e)
        {
            BatteryStatusTimer.Stop();
            await StopListening();
            Intent intent = new Intent(this, typeof(WeAreTrackingActivity));
            intent.PutExtra("UniqueID", UniqueID);
            intent.PutExtra("MobileNumber", UMobileNumber);
            intent.PutExtra("Latitude", Current_latitude);
            intent.PutExtra("Longitude", Current_longitude);
            intent.PutExtra("Self", "Self");
            StartActivity(intent);
        }
        /// <summary>
        /// Returns without detaching anything when the plugin is not listening; only
        /// PositionChanged is removed, and PositionError stays subscribed.
        /// </summary>
        private async System.Threading.Tasks.Task StopListening()
        {
            if (!CrossGeolocator.Current.IsListening)
                return;
            await CrossGeolocator.Current.StopListeningAsync();

            CrossGeolocator.Current.PositionChanged -= PositionChanged;
        }
        /// <summary>
        /// Shows the spinner and stops the timer before leaving; OnRestart restarts the timer on
        /// return, but the spinner stays until UpdateUI next receives a latitude.
        /// </summary>
        private void HomeWeAreTrackingLayout_Click(object sender, EventArgs e)
        {
            BatteryStatusTimer.Stop();
            loading.Visibility = ViewStates.Visible;
            Intent intent = new Intent(this, typeof(WeTrackedByActivity));
            intent.PutExtra("UniqueID", UniqueID);
            intent.PutExtra("MobileNumber", UMobileNumber);
            StartActivity(intent);
        }
        /// <summary>
        /// Same pattern as the other tiles: stop the timer, show the spinner, and pass the user's
        /// ID and mobile number as extras.
        /// </summary>
        private void HomeWeAreTrackedByLayout_Click(object sender, EventArgs e)
        {
            BatteryStatusTimer.Stop();
            loading.Visibility = ViewStates.Visible;
            Intent intent = new Intent(this, typeof(NewWeAreTrackingActivity));
            intent.PutExtra("UniqueID", UniqueID);
            intent.PutExtra("MobileNumber", UMobileNumber);
            StartActivity(intent);
        }
        /// <summary>
        /// Opens NewHomeActivity with the user's ID and mobile number; the timer stays stopped
        /// until OnRestart.
        /// </summary>
        private void BtnNotification_Click(object sender, EventArgs e)
        {
            BatteryStatusTimer.Stop();
            loading.Visibility = ViewStates.Visible;
            Intent intent = new Intent(this, typeof(NewHomeActivity));
            intent.PutExtra("UniqueID", UniqueID);
            intent.PutExtra("MobileNumber", UMobileNumber);
            StartActivity(intent);
        }
        /// <summary>
        /// Reads every stored login row; when several exist, the loop leaves the last row's values
        /// in the fields, and with no rows all four stay empty strings. Password is read but not
        /// kept.
        /// </summary>
        private void GetUserInformation()
        {
            string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
            using var db = new SQLiteConnection(dbPath);
            TableQuery<LoginModels> table = db.Table<LoginModels>();
            List<LoginModels> logins = table.Select(values => new LoginModels
            {
                ID = values.ID,
                UserID = values.UserID,
                FirstName = values.FirstName,
                LastName = values.LastName,
                Mobile = values.Mobile,
                Password = values.Password
            }).ToList();
            if (logins.Count > 0)
            {
                foreach (var item in logins)
                {
                    UniqueID = item.UserID;
                    UFirstName = item.FirstName;
                    ULastName = item.LastName;
                    UMobileNumber = item.Mobile;
                }
            }
        }
        /// <summary>
        /// Checked once at creation, so the banner is not refreshed later, although UpdateUI checks
        /// connectivity again for every fix.
        /// </summary>
        private void CheckInterNetConnections()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                HometxtInternetError.Visibility = ViewStates.Gone;
            }
            else
            {
                HometxtInternetError.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// The server returns the unread count as plain text. Any body other than exactly "0" is
        /// shown on the button and posts a system notification, so each tick repeats the alert
        /// while the count stays non-zero. A later "0" leaves the button as it was, and request
        /// failures are swallowed.
        /// </summary>
        private async void RegularCheckNotification()
        {
            try
            {
                string url = "http://www.locator-service.example/webapi.aspx?NotificationCnt=1&UserID=" + UniqueID + "";
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string result = response.Content.ReadAsStringAsync().Result;
                    if (result != "0")
                    {
                        btnNotification.Text = result.ToString();
                        btnNotification.SetBackgroundResource(Resource.Drawable.notifybg);
                        btnNotification.SetTextColor(Android.Graphics.Color.Red);
                        btnNotification.Visibility = ViewStates.Visible;
                        PlayNotificationSound();
                        btnNotification.Enabled = true;
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Asks only for enabled providers that can give fine accuracy; an empty list shows the
        /// banner and blocks uploads through TrackingStatus. This runs only from OnCreate, so
        /// turning location on later does not set the flag again.
        /// </summary>
        private void CheckMobileLocation()
        {


            locationManager = (LocationManager)GetSystemService(LocationService);
            Criteria criteria = new Criteria
            {
                Accuracy = Accuracy.Fine

            };
            IList<String> providers = locationManager.GetProviders(criteria, true);
            if (providers.Any())
            {
                HomeLocationError.Visibility = ViewStates.Gone;
                TrackingStatus = true;

            }
            else
            {
                HomeLocationError.Visibility = ViewStates.Visible;
                TrackingStatus = false;
            }
        }
        private void CheckMobileBatteryStatus()
        {
            IntentFilter ifilter = new IntentFilter(Intent.ActionBatteryChanged);
            Intent batteryStatus = RegisterReceiver(null, ifilter);

            int level = batteryStatus.GetIntExtra(BatteryManager.ExtraLevel, -1);
            int scale = batteryStatus.GetIntExtra(BatteryManager.ExtraScale, -1);
            float pBatteryStatus = (float)System.Math.Floor(level * 100.0 / scale);
            if (pBatteryStatus < 10)
            {
            }
        }
        /// <summary>
        /// Elapsed runs on a pool thread, so the work is posted to the UI thread, where toasts and
        /// button changes must happen. Below API 23 only the notification poll runs here, because
        /// uploads there are driven by service broadcasts through UpdateUI.
        /// </summary>
        private void BatteryStatusTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                RegularCheckNotification();
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    BackGroundProcessMethod();
                }
            });
        }
        /// <summary>
        /// Posts with default sound, vibration and lights under the fixed ID 1, so repeated calls
        /// replace the earlier notification instead of stacking new ones.
        /// </summary>
        private void PlayNotificationSound()
        {
            var builder = new Android.Support.V7.App.NotificationCompat.Builder(this);
            builder.SetDefaults((int)NotificationDefaults.All).SetContentTitle("Request").SetContentText("Are You accept Request.").SetContentInfo("Tracking").SetSmallIcon(Resource.Drawable.notifybg);

            var notificationManager = (Android.App.NotificationManager)GetSystemService(Android.Content.Context.NotificationService);

            notificationManager.Notify(1, builder.Build());
        }
        /// <summary>
        /// Sends the current coordinates, the local time as a 14-digit yyyyMMddHHmmss stamp and the
        /// escaped address in one GET request; the coordinates go in as their ToString text. Each
        /// success increments recordCnt and shows a toast, and any exception is shown as a toast.
        /// </summary>
        private async void BackGroundProcessMethod()
        {
            try
            {
                if (TrackingStatus)
                {
                    string dtTest = "http://locator-service.example/webapi.aspx?AddLocation=L&UserID=" + UniqueID + "&Lat=" + Current_latitude + "&Lng=" + Current_longitude + "&datetime=" + DateTime.Now.ToString("yyyyMMddHHmmss") + "&Address=" + System.Uri.EscapeDataString(currentAddress ?? "");
                    HttpClient pClient = new HttpClient();
                    HttpResponseMessage pResponse = await pClient.GetAsync(dtTest);

                    if (pResponse.IsSuccessStatusCode)
                    {
                        recordCnt = recordCnt + 1;
                        Toast.MakeText(this, "1", ToastLength.Short).Show();
                    }
                }
                // Checked even when TrackingStatus is false, but recordCnt changes only after a
                // successful upload, so it cannot newly reach 4 on that path. Example: a success
                // at 3 raises it to 4, this clears the temp directory and resets it to 1.
                if (recordCnt == 4)
                {
                    clearCashe();
                    recordCnt = 1;
                }
            }
            catch (System.Exception ex)
            {
                Toast.MakeText(this, ex + "", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Dispatches on menuItem.ToString(), which gives the item's title, so renaming an entry in
        /// the menu resource sends it to the final else branch, which only toggles the check state
        /// and closes the drawer.
        /// </summary>
        private async void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var menuItem = e.MenuItem;
            string checkitem = menuItem.ToString();

            if (checkitem == "Who Tracked Me")
            {
                BatteryStatusTimer.Stop();
                Intent intent = new Intent(this, typeof(WeTrackedByActivity));
                intent.PutExtra("UniqueID", UniqueID);
                StartActivity(intent);

            }
            else if (checkitem == "Whom To Track")
            {
                BatteryStatusTimer.Stop();
                Intent intent = new Intent(this, typeof(NewWeAreTrackingActivity));
                intent.PutExtra("UniqueID", UniqueID);
                StartActivity(intent);
            }
            else if (checkitem == "Buy Package")
            {

                BatteryStatusTimer.Stop();
                // Buy Package only stops the timer and closes the drawer; it opens no screen.
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
            else if (checkitem == "My Location")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                // Listening is stopped before the map opens, the same as in
                // HomeCurrentLocationLayout_Click.
                await StopListening();
                Intent intent = new Intent(this, typeof(WeAreTrackingActivity));
                intent.PutExtra("UniqueID", UniqueID);
                intent.PutExtra("MobileNumber", UMobileNumber);
                intent.PutExtra("Latitude", Current_latitude);
                intent.PutExtra("Longitude", Current_longitude);
                intent.PutExtra("Self", "Self");
                StartActivity(intent);
            }
            else if (checkitem == "Home")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
            else if (checkitem == "Share App")
            {
                BatteryStatusTimer.Stop();
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                var sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                sendIntent.SetType("text/plain");
                StartActivity(sendIntent);
            }
            else if (checkitem == "Contact Us")
            {
                Intent intent = new Intent(this, typeof(ContactUsActivity));
                intent.PutExtra("UniqueID", UniqueID);
                intent.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(intent);
            }
            else if (checkitem == "Rate App")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                RateApp();
            }
            else if (checkitem == "Terms-Conditions")
            {
                Intent intent = new Intent(this, typeof(TermsConditionActivity));
                intent.PutExtra("UniqueID", UniqueID);
                intent.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(intent);
            }
            else if (checkitem == "About Us")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
            else if (checkitem == "Logout")
            {
                // Logout removes the stored login and drops the login, tracking and tile tables;
                // NewLatLngs is left alone, so unsent offline fixes stay in the file. OnCreate's
                // CreateTable calls rebuild the three tracking-related tables on the next visit.
                BatteryStatusTimer.Stop();
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                string dbPath1 = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
                var db1 = new SQLiteConnection(dbPath1);
                db1.DeleteAll<LoginModels>();
                db1.DropTable<LoginModels>();
                db1.DropTable<MobileTrackingModels>();
                db1.DropTable<MainLayoutModels>();
                // This connection has no using, so it is disposed explicitly before MainActivity
                // starts.
                db1.Dispose();
                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
            }
            else
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
        }
        /// <summary>
        /// The toolbar's home button, shown as the menu icon, opens the drawer from the start edge;
        /// every other item falls through to the base handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Inflates the drawer's entries into the NavigationView instead of the toolbar; returning
        /// true with no toolbar items leaves the options menu empty.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            navigationView.InflateMenu(Resource.Menu.top_nav_menu);
            return true;
        }

        /// <summary>
        /// Restarts the timer that the click and menu handlers stop before leaving; geolocator
        /// listening that was stopped is not restarted here.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            BatteryStatusTimer.Start();
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnStop()
        {
            base.OnStop();
        }
        /// <summary>
        /// Stops the timer and unbinds the service only if RegisterService bound it.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            BatteryStatusTimer.Stop();
            if (_gpsServiceConnection != null)
            {
                UnbindService(_gpsServiceConnection);
            }
        }
        /// <summary>
        /// Shape of each item in the home-page text response; Json.NET matches JSON keys to Title
        /// and desc by name, ignoring case.
        /// </summary>
        public class MainLayoutViewModel
        {
            public String Title { get; set; }
            public String desc { get; set; }

        }
        public class UserLocationDetailsViewModel
        {
            public String Longitude { get; set; }
            public String Latitude { get; set; }
        }
        public class ReceiveNotification
        {
            public string MessageID { get; set; }
            public string SenderID { get; set; }
            public string ReceiverID { get; set; }
            public string MessageMode { get; set; }
            public string IsRead { get; set; }
            public string ReadDate { get; set; }
            public string AddedDate { get; set; }
            public string Mobile { get; set; }
            public string Name { get; set; }
        }

        #region Service --GPS Functionality

        /// <summary>
        /// Binds with AutoCreate, so the service is created if it is not running and stays alive
        /// while this activity holds the binding; OnDestroy unbinds it.
        /// </summary>
        private void RegisterService()
        {
            _gpsServiceConnection = new GPSService.GPSServiceConnection(_binder);
            _gpsServiceIntent = new Intent(Android.App.Application.Context, typeof(GPSService));
            BindService(_gpsServiceIntent, _gpsServiceConnection, Bind.AutoCreate);
        }

        /// <summary>
        /// Matches only broadcasts carrying the LOCATION_UPDATED action; the default category is
        /// added to the filter.
        /// </summary>
        private void RegisterBroadcastReceiver()
        {
            var filter = new IntentFilter(GPSServiceReciever.LOCATION_UPDATED);
            filter.AddCategory(Intent.CategoryDefault);
            _receiver = new GPSServiceReciever();
            RegisterReceiver(_receiver, filter);
        }
        /// <summary>
        /// Clears the field so a second call does nothing, instead of unregistering again, which
        /// Android rejects with an exception.
        /// </summary>
        private void UnRegisterBroadcastReceiver()
        {
            if (_receiver != null)
            {
                UnregisterReceiver(_receiver);
                _receiver = null;
            }
        }
        /// <summary>
        /// Forwards matching broadcasts to whichever HomePageActivity was created last through the
        /// static Instance; a receiver registered this way runs on the main thread, so UpdateUI can
        /// change views directly.
        /// </summary>
        [BroadcastReceiver]
        internal class GPSServiceReciever : BroadcastReceiver
        {
            /// <summary>
            /// RegisterBroadcastReceiver's filter and the check in OnReceive both use this action
            /// text.
            /// </summary>
            public static readonly string LOCATION_UPDATED = "LOCATION_UPDATED";

            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Action.Equals(LOCATION_UPDATED))
                {
                    HomePageActivity.Instance.UpdateUI(intent);
                }
            }
        }
        /// <summary>
        /// Each fix from the service takes one of three paths: offline, it is queued with
        /// SaveLocations; online with recordAvailable set, checkSavedRecord replays the stored rows
        /// only; online with nothing queued, it is uploaded at once through
        /// BackGroundProcessMethod.
        /// </summary>
        public void UpdateUI(Intent intent)
        {
            Current_latitude = intent.GetStringExtra("Latitude");
            Current_longitude = intent.GetStringExtra("Longitude");
            currentAddress = intent.GetStringExtra("Address");
            // Hides the spinner shown by SetNameOfMainLayout and the tile handlers once the
            // service reports a latitude.
            if (Current_latitude != "")
            {
                loading.Visibility = ViewStates.Gone;
            }
            if (CrossConnectivity.Current.IsConnected == true)
            {
                if (recordAvailable)
                {
                    checkSavedRecord();
                }
                else
                {
                    BackGroundProcessMethod();
                }
            }
            else
            {
                SaveLocations();
            }
        }
        /// <summary>
        /// Replays queued fixes in table order, one request each, with their original timestamps.
        /// Each row is deleted only after its request succeeds, so a failed row stays for the next
        /// replay, and an exception ends the loop with the remaining rows kept. Example: three rows
        /// with two successes leave one row, and recordAvailable stays true.
        /// </summary>
        private async void checkSavedRecord()
        {
            string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
            using var db = new SQLiteConnection(dbPath);
            TableQuery<NewLatLngs> table = db.Table<NewLatLngs>();
            List<NewLatLngs> savedLocations = table.Select(values => new NewLatLngs
            {
                ID = values.ID,
                Latitude = values.Latitude,
                Longitude = values.Longitude,
                DateTime = values.DateTime,
                Address = values.Address

            }).ToList();
            if (savedLocations.Count > 0)
            {
                try
                {
                    foreach (var item in savedLocations)
                    {
                        // Delete(p) removes the row matching p's primary key, so the copy carries
                        // the stored ID.
                        NewLatLngs p = new NewLatLngs()
                        {
                            ID = item.ID,
                            Longitude = item.Longitude,
                            Latitude = item.Latitude,
                            Address = item.Address,
                            DateTime = item.DateTime
                        };
                        string dtTest = "http://locator-service.example/webapi.aspx?AddLocation=L&UserID=" + UniqueID + "&Lat=" + item.Latitude + "&Lng=" + item.Longitude + "&datetime=" + item.DateTime + "&Address=" + System.Uri.EscapeDataString(item.Address ?? "") + "";
                        HttpClient pClient = new HttpClient();
                        HttpResponseMessage pResponse = await pClient.GetAsync(dtTest);

                        if (pResponse.IsSuccessStatusCode)
                        {
                            db.Delete(p);
                            Toast.MakeText(this, "0", ToastLength.Short).Show();
                        }
                    }
                }
                catch (System.Exception ex)
                {

                }
                // The flag is recomputed only when rows existed at the start; with an empty table
                // it is left unchanged.
                recordAvailable = db.Table<NewLatLngs>().Count() > 0;
            }

        }
        /// <summary>
        /// Queues the current fix with its capture time in the same yyyyMMddHHmmss format
        /// BackGroundProcessMethod sends, so replayed rows report when they were taken, not when
        /// they were sent.
        /// </summary>
        private void SaveLocations()
        {
            string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
            using var db = new SQLiteConnection(dbPath);
            NewLatLngs p = new NewLatLngs()
            {
                Latitude = Current_latitude,
                Longitude = Current_longitude,
                DateTime = DateTime.Now.ToString("yyyyMMddHHmmss"),
                Address = currentAddress
            };
            db.Insert(p);
            saverecord = 1;
            // Marks the queue as non-empty so the next online UpdateUI replays it instead of
            // uploading directly.
            recordAvailable = true;
            Toast.MakeText(this, "Location Saved in Memory", ToastLength.Short).Show();
        }
        #endregion

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();

        }
    }
}
