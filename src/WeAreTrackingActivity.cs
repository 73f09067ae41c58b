/*
 * Shows a tracked phone's position on a map. The position is either this device's own fix or
 * another user's points fetched over HTTP, and the screen can also draw the route between recorded
 * points. Positions arrive through the GPS service broadcast (UpdateUI), a one-shot Geolocator
 * fix, or server queries. Each path fills UpdatedCurrentUserPosition or CurrentUserPosition, sets
 * Current_latitude/Current_longitude, and ends in UpdateMapView, which draws the marker and then
 * the polyline. Two shared flags steer every path: myStatus picks own versus another user's data,
 * and historyStatus picks a single point versus the whole route. A 30-second timer, started by the
 * auto-refresh checkbox, repeats the refresh and on every second tick uploads the position and
 * polls for notifications.
 */
namespace Tracking
{
    using Android;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Locations;
    using Android.OS;
    using Android.Provider;
    using Android.Runtime;
    using Android.Support.V4.View;
    using Android.Support.V4.App;
    using Android.Support.Design.Widget;
    using Android.Support.V4.Widget;
    using Android.Support.V7.App;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;
    using Java.Util;
    using Tracking.Resources.Models;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Android.Support.V4.Content;
    using Tracking.Resources;
    using Plugin.Permissions;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using System.Threading;
    using Android.Gms.Common.Apis;
    using System.Timers;
    using Android.Graphics;

    /// <summary>
    /// Activity pinned to portrait and not a launcher entry. It is reached only through intents
    /// carrying UniqueID, MobileNumber, TrackerName, Self and optionally Latitude and Longitude,
    /// and it receives the map through IOnMapReadyCallback.
    /// </summary>
    [Activity(Label = "Location Tracker", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class WeAreTrackingActivity : AppCompatActivity,
        IOnMapReadyCallback
    {
        private DrawerLayout drawerLayout;
        private NavigationView navigationView;
        /// <summary>
        /// Map fragment from the layout; its GetMapAsync supplies GMap later through OnMapReady.
        /// </summary>
        private MapFragment SelfTrackingMGR;
        /// <summary>
        /// Null until OnMapReady runs, so drawing happens only after that; UpdateMapView checks for
        /// null before touching it.
        /// </summary>
        private GoogleMap GMap;
        private CheckBox autoRefreshChkBox;
        /// <summary>
        /// Zoom level reused for every camera move; GMap_CameraChange keeps it at 10 or above by
        /// resetting lower values to 16.
        /// </summary>
        private int zoom = 16;
        /// <summary>
        /// Markers added by UpdateMapView; each redraw removes the listed ones before placing a new
        /// marker.
        /// </summary>
        private List<Marker> markerList = new List<Marker>();
        private List<Marker> arrowMarkerList = new List<Marker>();
        /// <summary>
        /// Points actually drawn as the route polyline, numbered from 0; DrawMapRoute reads only
        /// this list.
        /// </summary>
        private List<WeAreTrackingUserDetailsModels> CurrentUserPosition = new List<WeAreTrackingUserDetailsModels>();
        /// <summary>
        /// Staging list of points gathered from fixes, broadcasts or the history query;
        /// CopyCurrentLocation turns it into CurrentUserPosition.
        /// </summary>
        private List<WeAreTrackingLatLng> UpdatedCurrentUserPosition = new List<WeAreTrackingLatLng>();
        private Polyline mpolyline;
        private string Current_latitude = "";
        private string Current_longitude = "";
        private PolylineOptions mpolylineoption = new PolylineOptions();
        private string UserMobileNumber = "";
        private string UniqueID = "";
        /// <summary>
        /// Auto-refresh timer; it fires every 30 seconds on a pool thread, only while the checkbox
        /// is ticked.
        /// </summary>
        private System.Timers.Timer UpdateUserLocationDetailsTimer;
        private Button btnViewCustomMap;
        private Button btnSelectDateFrom;
        private Button btnSelectDateTo;
        private Button btnNotification;
        private ProgressBar loading;
        /// <summary>
        /// Copy of the mobile number, passed on when navigating to other pages.
        /// </summary>
        private string UMobileNumber = "";
        /// <summary>
        /// Query range as month-day-year text; both ends start as today and change through the date
        /// picker dialogs.
        /// </summary>
        private string toselecetDate = "";
        private string fromselecetDate = "";
        /// <summary>
        /// True when showing this device's own position, false when showing another user's position
        /// fetched from the server.
        /// </summary>
        private bool myStatus = false;
        /// <summary>
        /// Address sent with uploads; it is set from the GPS service broadcast and reset to the
        /// placeholder when a Geolocator fix arrives.
        /// </summary>
        private string currentAddress = "Not Found";
        /// <summary>
        /// Self extra from the starting intent; "Self" selects own-device mode, and anything else
        /// selects the other-user mode.
        /// </summary>
        private string checkingSelf = "";
        private string _UpdateLatitude = "";
        private string _UpdateLongitude = "";
        private TextView myEditText;
        private string TrackerName = "";
        /// <summary>
        /// Last created instance, set in OnCreate so the broadcast receiver, which holds no
        /// reference to the activity, can forward updates to it.
        /// </summary>
        public static WeAreTrackingActivity Instance;
        /// <summary>
        /// Back navigation detaches from location updates and returns to the page the mode came
        /// from. Own tracking goes to the home page; otherwise the tracked-by list opens with the
        /// id and number. FinishAffinity closes this activity and those below it in the task first,
        /// so pressing back on the started page does not come back here.
        /// </summary>
        public override void OnBackPressed()
        {
            this.UnRegisterBroadcastReceiver();
            this.StopListening();
            if (checkingSelf == "Self")
            {
                this.FinishAffinity();
                Intent homePage = new Intent(this, typeof(HomePageActivity));
                StartActivity(homePage);
            }
            else
            {
                this.FinishAffinity();
                Intent WeTrackedByPage = new Intent(this, typeof(WeTrackedByActivity));
                WeTrackedByPage.PutExtra("UniqueID", UniqueID);
                WeTrackedByPage.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(WeTrackedByPage);
            }
        }
        /// <summary>
        /// Set once the view button is pressed and never cleared; after that, timer ticks in own
        /// mode fetch the server history instead of the local point.
        /// </summary>
        private bool customViewMap;
        /// <summary>
        /// True while "Location With Route" is selected; decides whether refreshes draw the whole
        /// route or only the latest point.
        /// </summary>
        private bool historyStatus;
        /// <summary>
        /// Tick counter for the timer; it runs from 1 to 3, so uploads and notification checks
        /// happen on every second tick.
        /// </summary>
        private int timerCount = 1;
        private RadioButton radioCurrent;
        private RadioButton radioLocationPath;
        /// <summary>
        /// Running ID for staged points. It keeps climbing across fixes, broadcasts, history loads
        /// and successful uploads, and nothing here resets it.
        /// </summary>
        private int recordCnt = 1;

        /// <summary>
        /// Wires the views, reads the intent extras with fallbacks, requests the map, and then
        /// starts the first data load for the chosen mode. The route controls stay disabled until
        /// DrawMapRoute finishes a first drawing.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.WeAreTrackingLayout);
            // Set before any receiver or service can deliver updates, since GPSServiceRecievers
            // forwards through this static.
            Instance = this;
            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
            SetSupportActionBar(toolbar);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            this.SupportActionBar.SetDisplayShowTitleEnabled(true);
            this.SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.navigation_drawer_icon);
            this.SupportActionBar.Title = "Location Tracking";
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            SelfTrackingMGR = FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
            btnViewCustomMap = FindViewById<Button>(Resource.Id.btnCurrentLocation);
            btnSelectDateTo = FindViewById<Button>(Resource.Id.btn_to_date);
            btnSelectDateFrom = FindViewById<Button>(Resource.Id.btn_from_date);
            loading = FindViewById<ProgressBar>(Resource.Id.Loading);
            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);
            autoRefreshChkBox = FindViewById<CheckBox>(Resource.Id.chkRefresh);
            myEditText = FindViewById<TextView>(Resource.Id.myEditText);
            radioCurrent = FindViewById<RadioButton>(Resource.Id.radioCurrent);
            radioLocationPath = FindViewById<RadioButton>(Resource.Id.radioLocationPath);
            radioCurrent.Click += radioButton_OnClick;
            radioLocationPath.Click += radioButton_OnClick;
            // Created here but started only by the auto-refresh checkbox; 30000 ms gives a tick
            // every 30 seconds.
            UpdateUserLocationDetailsTimer = new System.Timers.Timer();
            UpdateUserLocationDetailsTimer.Interval = 30000;
            UpdateUserLocationDetailsTimer.Elapsed += UpdateUserLocationDetailsTimer_Elapsed;
            // Missing extras fall back to fixed defaults, so the query strings are never built
            // from a null id or number.
            UniqueID = Intent.GetStringExtra("UniqueID") ?? "0";
            UserMobileNumber = Intent.GetStringExtra("MobileNumber") ?? "43434";
            Current_latitude = Intent.GetStringExtra("Latitude");
            Current_longitude = Intent.GetStringExtra("Longitude");
            TrackerName = Intent.GetStringExtra("TrackerName") ?? "Location Tracking";
            checkingSelf = Intent.GetStringExtra("Self") ?? "Other";
            UMobileNumber = UserMobileNumber;
            myEditText.Text = TrackerName;
            SetUpMap();
            // Runs before the map is ready, so on a fresh start GMap is null and this draws
            // nothing. OnMapReady repeats the drawing once a latitude is present.
            UpdateMapView();
            autoRefreshChkBox.CheckedChange += AutoRefreshChkBox_CheckedChange;
            btnNotification.Click += BtnNotification_Click;
            btnNotification.Enabled = true;
            // Both ends of the range start at today's date in MM-dd-yyyy form, so the first server
            // query covers only the current day.
            toselecetDate = DateTime.Now.ToString("MM-dd-yyyy");//Current selected date
            fromselecetDate = DateTime.Now.ToString("MM-dd-yyyy");//Current selected date
            if (navigationView != null)
            {
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }
            btnSelectDateFrom.Text = fromselecetDate;
            btnSelectDateTo.Text = toselecetDate;
            if (checkingSelf == "Self")
            {
                myStatus = true; //my location status
                // Below API 23 the bound GPS service supplies positions; from API 23 on, a single
                // Geolocator fix is requested instead.
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                {
                    this.RegisterService();//register gps service
                }
                else
                {
                    GetLocationDetailsVersion23();
                }
            }
            else
            {
                myStatus = false; //other location status
                // Other-user mode shows the server's current-location list right away; the staging
                // list is emptied so no stale points mix in.
                UpdatedCurrentUserPosition.Clear();//clear all locations
                this.GetUserCurrentLocationDetails();//get user current location details
            }

            //Set the listener events for buttons
            btnSelectDateFrom.Click += BtnSelectDateFrom_Click;//select current date
            btnSelectDateTo.Click += BtnSelectDateTo_Click;//select to day
            btnViewCustomMap.Click += BtnViewCustomMap_Click;//view button press

            // Disabled until DrawMapRoute has drawn once and enables all three, so the user cannot
            // switch views before any position exists.
            radioLocationPath.Enabled = false;
            radioCurrent.Enabled = false;
            btnViewCustomMap.Enabled = false;
            historyStatus = false;
        }
        /// <summary>
        /// Starts continuous Geolocator updates at most every 25 seconds and after 10 metres of
        /// movement, with heading included. The IsListening check keeps the handler from being
        /// attached twice.
        /// </summary>
        private async Task StartListening()
        { 
            if (CrossGeolocator.Current.IsListening)
                return;
            await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(25), 10, true, null);
            CrossGeolocator.Current.PositionChanged += PositionChanged; 
        }
        /// <summary>
        /// Only stores the new coordinates; nothing is redrawn until a later refresh reads them.
        /// </summary>
        private void PositionChanged(object sender, PositionEventArgs e)
        { 
            var position = e.Position;
            this.Current_latitude = position.Latitude.ToString();
            this.Current_longitude = position.Longitude.ToString(); 
        }
        /// <summary>
        /// Stops updates and detaches the handler; returns at once when no listening is active.
        /// </summary>
        private async Task StopListening()
        {
            if (!CrossGeolocator.Current.IsListening)
                return;
            await CrossGeolocator.Current.StopListeningAsync();
            CrossGeolocator.Current.PositionChanged -= PositionChanged; 
        }
        /// <summary>
        /// Takes one Geolocator fix with 70 m desired accuracy, stages it, and then refreshes the
        /// view the same way UpdateUI does for broadcasts. Because it is async void, callers
        /// continue at its first await, and errors surface only as a toast with the exception text.
        /// </summary>
        private async void GetLocationDetailsVersion23()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 70;
                var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(35000));
                if (position != null)
                {
                    Current_latitude = position.Latitude.ToString(); //Store the current latitude
                    Current_longitude = position.Longitude.ToString();//Store the current longitude
                    // A Geolocator fix carries no address, so the placeholder is restored before
                    // the next upload.
                    currentAddress = "Not Found";
                    // Staged with the running recordCnt as its ID; for example, recordCnt 4 gives
                    // ID 4 and leaves the counter at 5.
                    WeAreTrackingLatLng dataShow = new WeAreTrackingLatLng
                    {
                        ID = recordCnt,
                        Latitude = Current_latitude,
                        Longitude = Current_longitude
                    };
                    UpdatedCurrentUserPosition.Add(dataShow);
                    recordCnt++;
                    if (myStatus) //if my current location
                    {
                        if (historyStatus) //history is true then copy current location
                        {
                            // Route mode: the staged points, meaning the new fix appended to
                            // whatever is already staged, become the drawn route.
                            CopyCurrentLocation();
                        }
                        else //just view current location
                        {
                            // Current-only mode: both lists are emptied, so DrawMapRoute falls
                            // back to a single point at the new position.
                            UpdatedCurrentUserPosition.Clear();//clear updated current user locations
                            CurrentUserPosition.Clear();//clear current user locations
                            UpdateMapView();
                        }
                    }
                    else//other current location
                    {
                        if (historyStatus) //history is true then get other user locations
                        {
                            // Other-user mode does not draw the local fix; it reloads that user's
                            // data from the server instead.
                            this.GetUserLocationDetails();
                        }
                        else //just view other user current locations
                        {
                            UpdatedCurrentUserPosition.Clear();//clear current user locations
                            CurrentUserPosition.Clear();//clear current user locations
                            this.GetUserCurrentLocationDetails();//get user current location details
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex + "", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Dispatches on the radio button's visible text, so the labels in the layout must match
        /// these two strings exactly; any other text does nothing.
        /// </summary>
        void radioButton_OnClick(object sender, EventArgs v)
        {
            RadioButton radio = (RadioButton)sender;
            string result = radio.Text;
            switch (result)
            {
                case "Current Location":
                    // Current view: the lists are cleared so only the latest point is drawn, taken
                    // either locally or from the server's current-location query.
                    historyStatus = false; // Current location history is false
                    if (checkingSelf == "Self")
                    {
                        myStatus = true; //my location status
                        UpdatedCurrentUserPosition.Clear();//clear all locations
                        CurrentUserPosition.Clear();//clear current user locations
                        UpdateMapView();
                    }
                    else
                    {
                        myStatus = false; //other location status
                        UpdatedCurrentUserPosition.Clear();//clear all locations
                        CurrentUserPosition.Clear();//clear current user locations
                        GetUserCurrentLocationDetails();//get user current location details
                    }
                    break;
                case "Location With Route":
                    // Route view: own mode draws the points already staged, while other-user mode
                    // loads the history for the selected date range.
                    historyStatus = true; //history is true
                    if (checkingSelf == "Self")
                    {
                        myStatus = true; //my location status
                        CopyCurrentLocation();
                    }
                    else
                    {
                        myStatus = false; //other location status
                        GetUserLocationDetails();
                    }
                    break;
            }
        }
        /// <summary>
        /// Posts a notification with default sound, vibration and lights. The fixed ID 1 makes each
        /// new notification replace the previous one instead of stacking.
        /// </summary>
        private void PlayNotificationSound()
        {
            var builder = new Android.Support.V7.App.NotificationCompat.Builder(this);
            builder.SetDefaults((int)NotificationDefaults.All).SetContentTitle("Request").SetContentText("Are You accept Request.").SetContentInfo("Tracking").SetSmallIcon(Resource.Drawable.button_bg1);
            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.Notify(1, builder.Build());
        }
        /// <summary>
        /// Polls the server for a pending count returned as plain text. "0" means none and leaves
        /// the button unchanged; any other text is shown on the button in red and posts the
        /// notification. Network or read failures are swallowed, so the button simply stays as it
        /// was.
        /// </summary>
        private async void RegularCheckNotification()
        {
            try
            {
                string Value = "http://www.tracker-service.example/webapi.aspx?NotificationCnt=1&UserID=" + UniqueID;
                var client = new HttpClient();
                var response = await client.GetAsync(Value);
                if (response.IsSuccessStatusCode)
                {
                    string val = response.Content.ReadAsStringAsync().Result;
                    if (val != "0")
                    {
                        btnNotification.Text = val.ToString();
                        btnNotification.SetBackgroundResource(Resource.Drawable.button_bg1);//set background
                        btnNotification.SetTextColor(Color.Red);//set font color
                        btnNotification.Visibility = ViewStates.Visible;
                        PlayNotificationSound();
                        btnNotification.Enabled = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Loads another user's current-location points for the date range and draws them as the
        /// route, with the last point becoming the marker. An empty JSON array skips
        /// deserialisation and leaves the map as it was; on any exception only the spinner is
        /// hidden.
        /// </summary>
        private async void GetUserCurrentLocationDetails()
        {
            // Cleared before the request, so a failed or empty response leaves no old route behind
            // for the next drawing.
            CurrentUserPosition.Clear();
            int recordCnt = 0;
            try
            {
                string Value = "http://www.tracker-service.example/webapi.aspx?CurrentLocation=1&UserID=" + UniqueID + "&Mobile=" + UserMobileNumber + "&DATE_FROM=" + fromselecetDate + "&DATE_TO=" + toselecetDate + "&LocalTime=1";
                var client = new HttpClient();
                var response = await client.GetAsync(Value);
                if (response.IsSuccessStatusCode)
                {
                    string val = response.Content.ReadAsStringAsync().Result;
                    if (val != "[]")
                    {
                        List<UserLocationDetailsViewModel> values = JsonConvert.DeserializeObject<List<UserLocationDetailsViewModel>>(val);
                        recordCnt = values.Count;
                        for (int i = 0; i < values.Count; i++)
                        {
                            // IDs are the list positions; for example, three returned points get
                            // IDs 0, 1 and 2.
                            WeAreTrackingUserDetailsModels dataShow = new WeAreTrackingUserDetailsModels
                            {
                                ID = i,
                                Latitude = values[i].Latitude,
                                Longitude = values[i].Longitude
                            };
                            CurrentUserPosition.Add(dataShow);
                            // The code treats the last element as the current position, so the
                            // order of the server's array decides where the marker goes.
                            if (i == values.Count - 1)
                            {
                                Current_latitude = values[i].Latitude;
                                Current_longitude = values[i].Longitude;
                            }
                        }
                        UpdateMapView();
                    }
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shape of each item in the server's JSON arrays. Json.NET maps the Latitude and Longitude
        /// fields onto these strings, which stay as text until they are parsed for drawing.
        /// </summary>
        public class UserLocationDetailsViewModel
        {
            public string Longitude { get; set; }
            public string Latitude { get; set; }
        }
        /// <summary>
        /// The timer runs only while the box is checked; unchecking stops further ticks but not a
        /// refresh that is already in progress.
        /// </summary>
        private void AutoRefreshChkBox_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                UpdateUserLocationDetailsTimer.Start();
            }
            else
            {
                UpdateUserLocationDetailsTimer.Stop();
            }
        }
        /// <summary>
        /// Loads the history for the chosen dates. Setting customViewMap makes later timer ticks in
        /// own mode keep using that history.
        /// </summary>
        private void BtnViewCustomMap_Click(object sender, EventArgs e)
        {
            loading.Visibility = ViewStates.Visible;
            customViewMap = true;
            this.GetUserLocationDetails();
        }
        /// <summary>
        /// Opens a calendar dialog for the end date. The field changes on every calendar tap, but
        /// the button label changes only on the confirm button. Cancel just closes, so a date
        /// tapped before cancelling still applies to the next query even though the label is
        /// unchanged.
        /// </summary>
        private void BtnSelectDateTo_Click(object sender, EventArgs e)
        {
            var promptView = this.LayoutInflater.Inflate(Resource.Layout.DatePickLayout, null);
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this).Create();
            builder.SetView(promptView);
            builder.SetCanceledOnTouchOutside(false);
            //Initialize the CalendarView
            CalendarView calendarPicker = promptView.FindViewById<CalendarView>(Resource.Id.calendarViewPicker);
            calendarPicker.DateChange += (s, er) =>
            {
                var day = er.DayOfMonth;
                // CalendarView months are zero-based, so one is added. The parts are not
                // zero-padded, unlike the MM-dd-yyyy text set in OnCreate.
                var month = er.Month + 1;
                var year = er.Year;
                toselecetDate = month + "-" + day + "-" + year;
            };
            Button btnToday = promptView.FindViewById<Button>(Resource.Id.btnToday);
            btnToday.Click += (s, ev) =>
            {
                btnSelectDateTo.Text = toselecetDate;
                builder.Dismiss();
            };
            Button btnCancel = promptView.FindViewById<Button>(Resource.Id.btnCancel);
            btnCancel.Click += (s, ev) =>
            {
                builder.Dismiss();
            };
            builder.Show();
        }
        /// <summary>
        /// Same dialog for the start date, writing fromselecetDate under the same rules as
        /// BtnSelectDateTo_Click.
        /// </summary>
        private void BtnSelectDateFrom_Click(object sender, EventArgs e)
        {
            var promptView = this.LayoutInflater.Inflate(Resource.Layout.DatePickLayout, null);
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this).Create();
            builder.SetView(promptView);
            builder.SetCanceledOnTouchOutside(false);
            //Initialize the CalendarView
            CalendarView calendarPicker = promptView.FindViewById<CalendarView>(Resource.Id.calendarViewPicker);
            calendarPicker.DateChange += (s, er) =>
            {
                var day = er.DayOfMonth;
                var month = er.Month + 1;
                var year = er.Year;
                fromselecetDate = month + "-" + day + "-" + year;
            };
            Button btnToday = promptView.FindViewById<Button>(Resource.Id.btnToday);
            btnToday.Click += (s, ev) =>
            {
                btnSelectDateFrom.Text = fromselecetDate;
                builder.Dismiss();
            };
            Button btnCancel = promptView.FindViewById<Button>(Resource.Id.btnCancel);
            btnCancel.Click += (s, ev) =>
            {
                builder.Dismiss();
            };
            builder.Show();
        }
        /// <summary>
        /// Opens NewHomeActivity with the user id; the timer is stopped first so no tick runs
        /// against this finished activity.
        /// </summary>
        private void BtnNotification_Click(object sender, EventArgs e)
        {
            this.UpdateUserLocationDetailsTimer.Stop();
            loading.Visibility = ViewStates.Visible;
            this.FinishAffinity();
            Intent approvalPageIntent = new Intent(this, typeof(NewHomeActivity));
            approvalPageIntent.PutExtra("UniqueID", UniqueID);
            StartActivity(approvalPageIntent);
        }

        /// <summary>
        /// Timer ticks arrive on a pool thread, so all work is posted to the UI thread, where views
        /// and the map may be touched. Each tick repeats the refresh for the current mode, and
        /// every second tick also uploads the position and checks notifications.
        /// </summary>
        private void UpdateUserLocationDetailsTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                timerCount++;
                if (myStatus) //if my current location
                {
                    // Below API 23, positions come from the bound service, so only the view is
                    // refreshed here.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                    {
                        if (customViewMap)
                        {
                            this.GetUserLocationDetails();
                        }
                        else if (historyStatus) //history is true then copy current location
                        {
                            loading.Visibility = ViewStates.Visible;
                            CopyCurrentLocation();
                        }
                        else //just view current location
                        {
                            loading.Visibility = ViewStates.Visible;
                            UpdatedCurrentUserPosition.Clear();//clear updated current user locations
                            CurrentUserPosition.Clear();//clear current user locations
                            UpdateMapView();
                        }
                    }
                    else if (customViewMap)
                    {
                        this.GetUserLocationDetails();
                    }
                    else
                    {
                        // GetLocationDetailsVersion23 returns at its first await, so the branch
                        // below redraws with the position already stored; the new fix redraws
                        // again when it arrives.
                        GetLocationDetailsVersion23();
                        if (historyStatus) //history is true then copy current location
                        {
                            loading.Visibility = ViewStates.Visible;
                            CopyCurrentLocation();
                        }
                        else //just view current location
                        {
                            loading.Visibility = ViewStates.Visible;
                            UpdatedCurrentUserPosition.Clear();//clear updated current user locations
                            CurrentUserPosition.Clear();//clear current user locations
                            UpdateMapView();
                        }
                    }
                }
                else//other current location
                {
                    if (historyStatus) //history is true then get other user locations
                    {
                        loading.Visibility = ViewStates.Visible;
                        this.GetUserLocationDetails();
                    }
                    else //just view other user current locations
                    {
                        loading.Visibility = ViewStates.Visible;
                        UpdatedCurrentUserPosition.Clear();//clear current user locations
                        CurrentUserPosition.Clear();//clear current user locations
                        this.GetUserCurrentLocationDetails();//get user current location details
                    }
                }
                // timerCount starts at 1 and is raised first: tick one makes it 2, and tick two
                // makes it 3, which triggers the upload and poll and resets it to 1. That gives
                // one upload every 60 seconds.
                if (timerCount == 3)
                {
                    BackGroundProcessMethod();
                    RegularCheckNotification();
                    timerCount = 1;
                }
            });
        }
        /// <summary>
        /// Uploads the current position, a local timestamp in yyyyMMddHHmmss form and the
        /// URL-escaped address as query parameters. A success response raises recordCnt and shows a
        /// short toast; failures show the exception text.
        /// </summary>
        private async void BackGroundProcessMethod()
        {
            try
            {
                string Value = "http://tracker-service.example/webapi.aspx?AddLocation=L&UserID=" + UniqueID + "&Lat=" + Current_latitude + "&Lng=" + Current_longitude + "&datetime=" + DateTime.Now.ToString("yyyyMMddHHmmss") + "&Address=" + System.Uri.EscapeDataString(currentAddress ?? "");
                var client = new HttpClient();
                var response = await client.GetAsync(Value);
                if (response.IsSuccessStatusCode)
                {
                    recordCnt++;
                    Toast.MakeText(this, "1", ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex + "", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Loads the selected user's history for the date range into the staging list, then draws
        /// it as the route through CopyCurrentLocation. IDs continue from the field recordCnt, not
        /// the local variable, so they keep rising across calls; CopyCurrentLocation renumbers them
        /// from 0 anyway.
        /// </summary>
        private async void GetUserLocationDetails()
        {
            // Cleared first so the route consists only of this response; an empty array leaves the
            // list empty and the map unchanged.
            UpdatedCurrentUserPosition.Clear();
            int recordCnt = 0;
            try
            {
                string Value = "http://www.tracker-service.example/webapi.aspx?LocationDetails=1&UserID=" + UniqueID + "&Mobile=" + UserMobileNumber + "&DATE_FROM=" + fromselecetDate + "&DATE_TO=" + toselecetDate + "&LocalTime=1";
                var client = new HttpClient();
                var response = await client.GetAsync(Value);
                if (response.IsSuccessStatusCode)
                {
                    string val = response.Content.ReadAsStringAsync().Result;
                    if (val != "[]")
                    {
                        List<UserLocationDetailsViewModel> values = JsonConvert.DeserializeObject<List<UserLocationDetailsViewModel>>(val);
                        recordCnt = values.Count;
                        for (int i = 0; i < values.Count; i++)
                        {
                            WeAreTrackingLatLng dataShow = new WeAreTrackingLatLng
                            {
                                ID = this.recordCnt,
                                Latitude = values[i].Latitude,
                                Longitude = values[i].Longitude
                            };
                            UpdatedCurrentUserPosition.Add(dataShow);
                            this.recordCnt++;
                        }
                        CopyCurrentLocation(); //get all locations
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a response that does not deserialise, only hides the
                // spinner.
                loading.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Requests the map only while none is held; GetMapAsync answers through OnMapReady.
        /// </summary>
        private void SetUpMap()
        {
            if (GMap == null)
            {
                SelfTrackingMGR.GetMapAsync(this);
            }
        }
        /// <summary>
        /// Receives the map asynchronously, enables the standard controls and starts tracking zoom
        /// changes. Data can arrive before this point, in which case UpdateMapView skipped it; the
        /// check below draws that pending position.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            GMap.UiSettings.CompassEnabled = true;
            GMap.UiSettings.ZoomControlsEnabled = true;
            GMap.UiSettings.RotateGesturesEnabled = true;
            GMap.UiSettings.MyLocationButtonEnabled = true;
            GMap.CameraChange += GMap_CameraChange;
            // A location that came before the map is drawn now.
            if (!string.IsNullOrEmpty(Current_latitude))
            {
                UpdateMapView();
            }
        }
        /// <summary>
        /// Keeps the user's zoom for later redraws. Convert.ToInt32 rounds the float, so 9.7
        /// becomes 10 and is kept, while 9.4 becomes 9 and is replaced by 16.
        /// </summary>
        private void GMap_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            var zm = e.Position;
            zoom = Convert.ToInt32(zm.Zoom);
            if (zoom < 10)
            {
                zoom = 16;
            }
        }
        /// <summary>
        /// Clears the map, places one draggable marker at Current_latitude/Current_longitude with
        /// the coordinates in its info window, animates the camera there at the stored zoom, and
        /// then draws the route. The strings are parsed with the current culture, which matches how
        /// double.ToString wrote them on this device.
        /// </summary>
        private void UpdateMapView()
        {
            if (GMap != null)
            {
                // Clear removes every marker and polyline, so the route has to be drawn again each
                // time, which DrawMapRoute does below.
                GMap.Clear(); //clear the map
                LatLng latLng = new LatLng(Convert.ToDouble(Current_latitude), Convert.ToDouble(Current_longitude)); //latitude and longitude for google marker
                CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(latLng, zoom);
                foreach (Marker marker in markerList)
                {
                    marker.Remove();
                }
                var markerOptions = new MarkerOptions();
                markerOptions.Draggable(true);
                markerOptions.SetTitle("Mobile :" + UserMobileNumber + "  Here.");
                markerOptions.SetPosition(new LatLng(Convert.ToDouble(Current_latitude), Convert.ToDouble(Current_longitude))); //latitude and longitude for google marker
                markerOptions.SetSnippet("Latitude: " + Convert.ToDouble(Current_latitude) + " Longitude: " + Convert.ToDouble(Current_longitude)); //show current coordinates on info
                Marker marker1 = GMap.AddMarker(markerOptions);
                GMap.AnimateCamera(cameraUpdate);
                markerList.Add(marker1);
                loading.Visibility = ViewStates.Gone;
                DrawMapRoute();
            }
        }
        /// <summary>
        /// Builds a fresh polyline from CurrentUserPosition; when that list is empty, a one-point
        /// line at the current position is added instead. Either way, the view controls are enabled
        /// and the spinner hidden. A coordinate that fails to parse stops the drawing and only
        /// hides the spinner.
        /// </summary>
        private void DrawMapRoute()
        {
            try
            {
                // A new options object each time, so points from an earlier route never carry
                // over.
                mpolylineoption = new PolylineOptions();
                if (CurrentUserPosition.Count > 0)
                {
                    foreach (var c in CurrentUserPosition)
                    {
                        mpolylineoption.Add(new LatLng(Convert.ToDouble(c.Latitude), Convert.ToDouble(c.Longitude))); //draw line from array corrdinates
                    }
                    mpolyline = GMap.AddPolyline(mpolylineoption);
                    radioLocationPath.Enabled = true;
                    radioCurrent.Enabled = true;
                    btnViewCustomMap.Enabled = true;
                    loading.Visibility = ViewStates.Gone;
                }
                else
                {
                    mpolylineoption.Add(new LatLng(Convert.ToDouble(Current_latitude), Convert.ToDouble(Current_longitude)));
                    mpolyline = GMap.AddPolyline(mpolylineoption);
                    radioLocationPath.Enabled = true;
                    radioCurrent.Enabled = true;
                    btnViewCustomMap.Enabled = true;
                    loading.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
                return;
            }
        }
        /// <summary>
        /// Dispatches on the menu item's title text. Items that leave the page detach the receiver,
        /// clear both lists, stop the timer and finish the task before starting the target. The
        /// remaining items only toggle their check state and close the drawer.
        /// </summary>
        void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var menuItem = e.MenuItem;
            string itemSelected = menuItem.ToString();
            switch (itemSelected)
            {
                case "Who Tracked Me":
                    this.UnRegisterBroadcastReceiver();
                    CurrentUserPosition.Clear();//clear current user positions
                    UpdatedCurrentUserPosition.Clear();
                    UpdateUserLocationDetailsTimer.Stop();
                    this.FinishAffinity();
                    Intent WeTrackedByPage = new Intent(this, typeof(WeTrackedByActivity));
                    WeTrackedByPage.PutExtra("UniqueID", UniqueID);
                    StartActivity(WeTrackedByPage);
                    break;
                case "Whom To Track":
                    this.UnRegisterBroadcastReceiver();
                    CurrentUserPosition.Clear();//clear current user positions
                    UpdatedCurrentUserPosition.Clear();
                    UpdateUserLocationDetailsTimer.Stop();
                    this.FinishAffinity();
                    Intent whomToTrackPage = new Intent(this, typeof(NewWeAreTrackingActivity));
                    whomToTrackPage.PutExtra("UniqueID", UniqueID);
                    StartActivity(whomToTrackPage);
                    break;
                case "My Location":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    break;
                case "Buy Package":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    break;
                case "Home":
                    this.UnRegisterBroadcastReceiver();
                    CurrentUserPosition.Clear();//clear current user positions
                    UpdatedCurrentUserPosition.Clear();
                    UpdateUserLocationDetailsTimer.Stop();
                    this.FinishAffinity();
                    Intent homePage = new Intent(this, typeof(HomePageActivity));
                    StartActivity(homePage);
                    break;
                case "Share App":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    var intent = new Intent();
                    intent.SetAction(Intent.ActionSend);
                    intent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                    intent.SetType("text/plain");
                    StartActivity(intent);
                    break;
                case "Contact Us":
                    this.FinishAffinity();
                    Intent contactUsPage = new Intent(this, typeof(ContactUsActivity));
                    contactUsPage.PutExtra("UniqueID", UniqueID);
                    contactUsPage.PutExtra("MobileNumber", UMobileNumber);
                    StartActivity(contactUsPage);
                    break;
                case "Rate App":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    RateApp();
                    break;
                case "Terms-Conditions":
                    this.FinishAffinity();
                    Intent termsConditionsPage = new Intent(this, typeof(TermsConditionActivity));
                    termsConditionsPage.PutExtra("UniqueID", UniqueID);
                    termsConditionsPage.PutExtra("MobileNumber", UMobileNumber);
                    StartActivity(termsConditionsPage);
                    break;
                case "About Us":
                    // No action; the drawer stays open.
                    break;
                // Logout also empties the local SQLite tables in cart1.db3 under the app data
                // folder, so the login page starts without stored login or location rows.
                case "Logout":
                    this.UnRegisterBroadcastReceiver();
                    CurrentUserPosition.Clear();//clear current user positions
                    UpdatedCurrentUserPosition.Clear();
                    UpdateUserLocationDetailsTimer.Stop();
                    this.FinishAffinity();
                    string dpPath1 = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
                    var dba1 = new SQLiteConnection(dpPath1, true);
                    dba1.DeleteAll<NewLatLngs>();
                    dba1.DeleteAll<LoginModels>();
                    dba1.DeleteAll<LoginModels>();
                    dba1.DeleteAll<MobileTrackingModels>();
                    dba1.Dispose();
                    Intent logOutPage = new Intent(this, typeof(MainActivity));
                    StartActivity(logOutPage);
                    break;
                default:
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    break;
            }
        }
        /// <summary>
        /// Opens the store page through the market scheme. If no app handles that scheme,
        /// ActivityNotFoundException falls back to the web address. NewTask is needed because the
        /// intent is started from the application context rather than from this activity.
        /// </summary>
        private void RateApp()
        {
            var appPackageName = Application.Context.PackageName;
            try
            {
                var uri = Android.Net.Uri.Parse("market://details?id=" + appPackageName);
                var inte = new Intent(Intent.ActionView, uri);
                inte.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(inte);
            }
            catch (ActivityNotFoundException)
            {
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName);
                var inte = new Intent(Intent.ActionView, uri);
                inte.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(inte);
            }
        }
        /// <summary>
        /// Service plumbing for devices below API 23; the connection object is kept so OnDestroy
        /// can unbind it.
        /// </summary>
        private CurrentService.GPSServiceBinders _binder;
        private CurrentService.GPSServiceConnections _gpsServiceConnection;
        private Intent _gpsServiceIntent;
        /// <summary>
        /// The registered receiver, or null when none is registered; UnRegisterBroadcastReceiver
        /// relies on that.
        /// </summary>
        private GPSServiceRecievers _receiver;

        /// <summary>
        /// The home button shows the drawer icon set in OnCreate, so tapping it opens the
        /// navigation drawer instead of navigating up.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        drawerLayout.OpenDrawer(GravityCompat.Start);
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Fills the navigation drawer's menu rather than the toolbar; returning true lets the
        /// options menu show.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            navigationView.InflateMenu(Resource.Menu.nav_menu_items);
            return true;
        }

        /// <summary>
        /// Binds the GPS service with AutoCreate, which creates the service if it is not running
        /// and keeps it alive while bound.
        /// </summary>
        private void RegisterService()
        {
            _gpsServiceConnection = new CurrentService.GPSServiceConnections(_binder);
            _gpsServiceIntent = new Intent(Application.Context, typeof(CurrentService));
            BindService(_gpsServiceIntent, _gpsServiceConnection, Bind.AutoCreate);
        }


        /// <summary>
        /// Listens for LOCATION_UPDATED broadcasts with the default category and forwards them
        /// through GPSServiceRecievers.
        /// </summary>
        private void RegisterBroadcastReceiver()
        {
            var filter = new IntentFilter(GPSServiceRecievers.LOCATION_UPDATED);
            filter.AddCategory(Intent.CategoryDefault);
            _receiver = new GPSServiceRecievers();
            RegisterReceiver(_receiver, filter);
        }

        /// <summary>
        /// The null check lets this run when nothing is registered. Clearing the field keeps a
        /// second call from unregistering the same receiver twice, which Android rejects with an
        /// exception.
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
        /// Handles a LOCATION_UPDATED broadcast: the staging list is cleared, the reported
        /// coordinates and address are stored and staged, and the view refreshes by mode. Because
        /// staging is cleared first, route mode in own tracking draws only this one point.
        /// </summary>
        public void UpdateUI(Intent intent)
        {
            UpdatedCurrentUserPosition.Clear();
            Current_latitude = intent.GetStringExtra("Latitude");
            Current_longitude = intent.GetStringExtra("Longitude");
            currentAddress = intent.GetStringExtra("Address");
            WeAreTrackingLatLng dataShow = new WeAreTrackingLatLng
            {
                ID = recordCnt,
                Latitude = Current_latitude,
                Longitude = Current_longitude
            };
            UpdatedCurrentUserPosition.Add(dataShow);
            recordCnt++;
            if (myStatus) //if my current location
            {
                if (historyStatus) //history is true then copy current location
                {
                    CopyCurrentLocation();
                }
                else //just view current location
                {
                    UpdatedCurrentUserPosition.Clear();//clear updated current user locations
                    CurrentUserPosition.Clear();//clear current user locations
                    UpdateMapView();
                }
            }
            else//other current location
            {
                if (historyStatus) //history is true then get other user locations
                {
                    this.GetUserLocationDetails();
                }
                else //just view other user current locations
                {
                    UpdatedCurrentUserPosition.Clear();//clear current user locations
                    CurrentUserPosition.Clear();//clear current user locations
                    this.GetUserCurrentLocationDetails();//get user current location details
                }
            }
        }
        /// <summary>
        /// Registered both through the attribute and at runtime. It hands matching intents to
        /// Instance, so Instance must be set before a broadcast arrives.
        /// </summary>
        [BroadcastReceiver]
        internal class GPSServiceRecievers : BroadcastReceiver
        {
            public static readonly string LOCATION_UPDATED = "LOCATION_UPDATED";
            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Action.Equals(LOCATION_UPDATED))
                {
                    //Load Location in to activity
                    Instance.UpdateUI(intent);
                }
            }
        }
        /// <summary>
        /// Rebuilds the drawn route from the staged points with IDs 0 to n-1, moves the marker to
        /// the last point, and redraws. For example, staged IDs 7, 8 and 9 become 0, 1 and 2, with
        /// the marker on the third. An empty staging list keeps the old marker position and draws a
        /// single point there.
        /// </summary>
        private void CopyCurrentLocation()
        {
            CurrentUserPosition.Clear();
            int recCnt = UpdatedCurrentUserPosition.Count;
            for (int i = 0; i < UpdatedCurrentUserPosition.Count; i++)
            {
                WeAreTrackingUserDetailsModels dataShow = new WeAreTrackingUserDetailsModels
                {
                    ID = i,
                    Latitude = UpdatedCurrentUserPosition[i].Latitude,
                    Longitude = UpdatedCurrentUserPosition[i].Longitude
                };
                CurrentUserPosition.Add(dataShow);
                if (i == recCnt - 1)
                {
                    Current_latitude = UpdatedCurrentUserPosition[i].Latitude;
                    Current_longitude = UpdatedCurrentUserPosition[i].Longitude;
                }
            }
            UpdateMapView();
        }
        protected override void OnResume()
        {
            base.OnResume();
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        /// <summary>
        /// Stops the timer so no further ticks reach this activity, and unbinds the GPS service
        /// when RegisterService bound it. In other modes the connection is null and nothing is
        /// unbound.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UpdateUserLocationDetailsTimer.Stop();
            if (_gpsServiceConnection != null)
            {
                UnbindService(_gpsServiceConnection);
            }
        }
    }
}
