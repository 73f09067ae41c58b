/*
 * Shows the list of people the signed-in user tracks, fetched from a web API and reloaded on
 * demand, from the drawer, or by a timer every 50 seconds that also polls a notification count.
 * OnCreate reads the user's UniqueID and own number from the launching intent, wires the views,
 * and starts the timer before the first fetch. GetWeAreTrackingMobileList and SendTrackingRequest
 * both rebuild the shared WeAreTrackingMobileListItem list and pass it to DisplayTrackMobileList,
 * which binds a new adapter. CheckAuthorization reads that same list to refuse a number that is
 * already present. Most paths that leave for another screen stop and dispose the timer first.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;
using Android.Content;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using System.Collections.Generic;
using System.Timers;
using Tracking.Resources.Models;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Net;
using Android.Graphics;
using SQLite;
using System.IO;
using Android.Support.Design.Widget;
using Plugin.Permissions;
using Android.Provider;
using Android.Graphics.Drawables;
using Environment = System.Environment;

namespace Tracking
{
    /// <summary>
    /// The screen is locked to portrait and is not the launcher. It expects UniqueID and
    /// MobileNumber extras and uses "0" for either one when it is absent.
    /// </summary>
    [Activity(Label = "Location Tracker", MainLauncher = false, Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewWeAreTrackingActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private NavigationView navigationView;
        private Button btnSendRequest;
        private FloatingActionButton refreshbtn;
        private EditText txtTrackAddMobileNumber;
        bool TrackingStatus;
        private ListView WeAreTrackingMobileList;
        /// <summary>
        /// These are the rows on screen. Each successful fetch or request clears and refills them,
        /// and CheckAuthorization scans them for duplicates. ID is the row's index in the server
        /// reply, not a server key.
        /// </summary>
        List<WeAreTrackingMobileModels> WeAreTrackingMobileListItem = new List<WeAreTrackingMobileModels>();
        Button btnNotification;
        ProgressBar loading;
        /// <summary>
        /// This is the server user id taken from the intent. It is appended to every web API query
        /// string in this class.
        /// </summary>
        string UniqueID = "";
        /// <summary>
        /// The typed number is copied here when Send is pressed, so the async request and its
        /// dialogs all use the value from that moment.
        /// </summary>
        string MobileNumberForSendRequest = "";
        /// <summary>
        /// The user's own number, passed on to the My Location, Contact Us and Terms screens.
        /// </summary>
        string UMobileNumber = "";
        /// <summary>
        /// The timer fires every 50,000 ms (50 s) on a thread-pool thread. Its handler posts the
        /// work back to the UI thread.
        /// </summary>
        System.Timers.Timer WeAreTrackingTimer;
        /// <summary>
        /// This collapsed heading is shown first. Tapping it swaps in the number-entry layout, and
        /// nothing in this class swaps back.
        /// </summary>
        private LinearLayout layoutShowOnly;
        private LinearLayout layoutAddNumberLayoutOnly;
        private TextView txtShowOnlyHeading;
        private Button btnShowOnlyHeading;
        /// <summary>
        /// Views must be found before handlers are attached. The timer starts just before the first
        /// fetch, so the first tick comes about 50 s after that fetch.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewWeAreTrackingLayout);
            //Toolbar will now take on default actionbar characteristics
            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            // The up button shows the livetracking drawable. Through OnOptionsItemSelected it
            // opens the drawer instead of navigating up.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.livetracking);
            SupportActionBar.Title = "Location Tracking";

            //Navigation SideBar
            navigationView = FindViewById<NavigationView>(Resource.Id.navigation_view);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            refreshbtn = FindViewById<FloatingActionButton>(Resource.Id.btnrefersh);
            // The drawer handler is attached only when the layout has a navigation view.
            if (navigationView != null)
            {
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }
            btnSendRequest = FindViewById<Button>(Resource.Id.btnOTPSend);

            txtTrackAddMobileNumber = FindViewById<EditText>(Resource.Id.txtWhomAddMobileNumber);
            WeAreTrackingMobileList = FindViewById<ListView>(Resource.Id.WeAreTrackingMobileList);
            //Get Value from Request Activity
            UniqueID = Intent.GetStringExtra("UniqueID") ?? "0";
            // As with UniqueID, a missing extra becomes "0", which later goes to the server as-is.
            UMobileNumber = Intent.GetStringExtra("MobileNumber") ?? "0";
            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);
            loading = FindViewById<ProgressBar>(Resource.Id.Trackingloading);
            layoutAddNumberLayoutOnly = FindViewById<LinearLayout>(Resource.Id.layoutAddNumberLayout);
            layoutShowOnly = FindViewById<LinearLayout>(Resource.Id.layoutShowOnly);
            txtShowOnlyHeading = FindViewById<TextView>(Resource.Id.txtShowOnlyHeading);
            btnShowOnlyHeading = FindViewById<Button>(Resource.Id.btnAddNumberHeading);
            btnNotification.Click += BtnNotification_Click;
            btnNotification.Enabled = true;
            btnSendRequest.Click += BtnTrackSendOTP_Click;
            WeAreTrackingTimer = new System.Timers.Timer();
            WeAreTrackingTimer.Interval = 50000;
            WeAreTrackingTimer.Elapsed += WeAreTrackingTimer_Elapsed;
            refreshbtn.Click += Refreshbtn_Click;
            // The screen starts with the collapsed heading visible and the entry form hidden.
            layoutShowOnly.Visibility = ViewStates.Visible;
            layoutAddNumberLayoutOnly.Visibility = ViewStates.Gone;
            layoutShowOnly.Click += LayoutShowOnly_Click;
            btnShowOnlyHeading.Click += LayoutShowOnly_Click;
            txtShowOnlyHeading.Click += LayoutShowOnly_Click;
            WeAreTrackingTimer.Start();
            GetWeAreTrackingMobileList();
        }

        /// <summary>
        /// The layout, its heading text and its heading button all share this handler, so a tap on
        /// any of them reveals the entry form.
        /// </summary>
        private void LayoutShowOnly_Click(object sender, EventArgs e)
        {
            layoutShowOnly.Visibility = ViewStates.Gone;
            layoutAddNumberLayoutOnly.Visibility = ViewStates.Visible;
        }

        private void TxtTrackAddMobileNumber_Click(object sender, EventArgs e)
        {
            txtTrackAddMobileNumber.Focusable = true;
        }

        private void Refreshbtn_Click(object sender, EventArgs e)
        {
            GetWeAreTrackingMobileList();
        }
        /// <summary>
        /// The timer runs on a worker thread, so both calls, which touch views, are posted to the
        /// UI thread. Each call is async void and runs on its own.
        /// </summary>
        private void WeAreTrackingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                GetWeAreTrackingMobileList();
                RegularCheckNotification();
            });

        }
        /// <summary>
        /// Posts notification id 1 with the default sound, vibration and lights. Because the id
        /// never changes, each call replaces the previous notification instead of adding another.
        /// </summary>
        private void PlayNotificationSound()
        {
            Android.Support.V7.App.NotificationCompat.Builder builder = new Android.Support.V7.App.NotificationCompat.Builder(this);
            builder.SetDefaults((int)NotificationDefaults.All)
           .SetContentTitle("Request")
           .SetContentText("Are You accept Request.")
           .SetContentInfo("Tracking")
           .SetSmallIcon(Resource.Drawable.notificationronav);

            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);

            notificationManager.Notify(1, builder.Build());
        }
        /// <summary>
        /// Polls the server for a notification count. Any reply other than "0" is written onto the
        /// notification button and also posts a notification, so every tick with a non-zero count
        /// notifies again. A non-success status and any exception are both ignored.
        /// </summary>
        private async void RegularCheckNotification()
        {
            try
            {
                string sUrl = "http://www.mireto.example/webapi.aspx?NotificationCnt=1&UserID=" + UniqueID;

                var http = new HttpClient();
                var response = await http.GetAsync(sUrl);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    if (result != "0")
                    {
                        // For example, a reply of "3" sets the button text to 3, in red, over the
                        // notification drawable.
                        btnNotification.Text = result + "";
                        btnNotification.SetBackgroundResource(Resource.Drawable.notificationronav);
                        btnNotification.SetTextColor(Color.Red);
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
        /// The timer is stopped and disposed before leaving, so no tick lands on a finished
        /// activity. FinishAffinity closes the activities of this task, and the home page is then
        /// started fresh rather than returned to.
        /// </summary>
        public override void OnBackPressed()
        {
            WeAreTrackingTimer.Stop();
            WeAreTrackingTimer.Dispose();
            this.FinishAffinity();

            var HomeIntent = new Intent(this, typeof(HomePageActivity));
            StartActivity(HomeIntent);
        }
        /// <summary>
        /// Stops and disposes the timer, shows the spinner, and opens NewHomeActivity with the user
        /// id.
        /// </summary>
        private void BtnNotification_Click(object sender, EventArgs e)
        {
            WeAreTrackingTimer.Stop();
            WeAreTrackingTimer.Dispose();
            loading.Visibility = ViewStates.Visible;
            var NotificationActivityIntent = new Intent(this, typeof(NewHomeActivity));
            NotificationActivityIntent.PutExtra("UniqueID", UniqueID);
            StartActivity(NotificationActivityIntent);
        }
        /// <summary>
        /// Public so list rows can call it. It opens the SMS app addressed to the number with a
        /// preset body; nothing is sent until the user sends it.
        /// </summary>
        public void UserMessageMethod(string SenderMobile)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("smsto:" + SenderMobile);
            Intent sendIntent = new Intent(Intent.ActionSendto, uri);
            sendIntent.PutExtra("sms_body", "Hello, What are you doing.");
            StartActivity(sendIntent);
        }
        /// <summary>
        /// Opens the dialer with the number filled in. ACTION_DIAL needs no call permission because
        /// the user still has to press call.
        /// </summary>
        public void UserCallingMethod(string SenderMobile)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + SenderMobile);
            Intent CallIntent = new Intent(Intent.ActionDial, uri);
            StartActivity(CallIntent);
        }
        /// <summary>
        /// Called from list rows. After stopping the timer, it opens WeAreTrackingActivity for the
        /// chosen person, passing SenderID under the MobileNumber key along with the display name.
        /// </summary>
        public void WeAreTrackingUser(string SenderID, string TrackerName)
        {
            WeAreTrackingTimer.Stop();
            WeAreTrackingTimer.Dispose();
            var DetailsActiivity = new Intent(this, typeof(WeAreTrackingActivity));
            DetailsActiivity.PutExtra("UniqueID", UniqueID);
            DetailsActiivity.PutExtra("MobileNumber", SenderID);
            DetailsActiivity.PutExtra("TrackerName", TrackerName);
            StartActivity(DetailsActiivity);
        }
        /// <summary>
        /// Asks the server to delete the tracked number (mode D, user type tr), passing SenderID as
        /// Mobile, and refetches the list on success. A non-success status changes nothing on
        /// screen. An exception only hides the spinner.
        /// </summary>
        public async void WeAreTrackingUserDelete(string SenderID)
        {
            try
            {
                string surl = "http://mireto.example/webapi.aspx?mode=D&UserType=tr&UserID=" + UniqueID + "&Mobile=" + SenderID;
                var http = new HttpClient();
                var response = await http.GetAsync(surl);

                if (response.IsSuccessStatusCode)
                {
                    GetWeAreTrackingMobileList();
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Fetches the tracked people as a JSON array, rebuilds WeAreTrackingMobileListItem and
        /// rebinds the list. A reply of exactly "[]" skips parsing but still clears and redisplays,
        /// which leaves the list empty. A non-success status hides the list view, and an exception
        /// hides only the spinner.
        /// </summary>
        private async void GetWeAreTrackingMobileList()
        {
            try
            {
                string sUrl = "http://www.mireto.example/webapi.aspx?WeAreTracking=1&Userid=" + UniqueID;
                var http = new HttpClient();
                var response = await http.GetAsync(sUrl);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    // The list is cleared before parsing so rows do not pile up across the timer's
                    // repeated fetches.
                    WeAreTrackingMobileListItem.Clear();
                    if (result != "[]")
                    {
                        List<WeAreTrackingViewModel> GetWhomTrackDataResponse = JsonConvert.DeserializeObject<List<WeAreTrackingViewModel>>(result);

                        // For example, a two-element reply gives rows with ID 0 and 1, in server
                        // order.
                        for (int i = 0; i < GetWhomTrackDataResponse.Count; i++)
                        {
                            WeAreTrackingMobileModels WeAreTrackingMobileListModel = new WeAreTrackingMobileModels()
                            {
                                ID = i,
                                UserID = GetWhomTrackDataResponse[i].UserID,
                                FirstName = GetWhomTrackDataResponse[i].FirstName,
                                Mobile = GetWhomTrackDataResponse[i].Mobile,
                                LastName = GetWhomTrackDataResponse[i].LastName,
                                iSAuthorized = GetWhomTrackDataResponse[i].iSAuthorized,
                            };
                            WeAreTrackingMobileListItem.Add(WeAreTrackingMobileListModel);
                        }
                    }
                    DisplayTrackMobileList();
                }
                else
                {
                    WeAreTrackingMobileList.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Builds a new adapter over the shared list on every call instead of updating the old one.
        /// It then hides the spinner, which makes it the place where the spinner ends after a
        /// successful load.
        /// </summary>
        private void DisplayTrackMobileList()
        {
            WeAreTrackingMobileList.Visibility = ViewStates.Visible;
            WeAreTrackingMobileViewAdapter WeAreTrackingMobileListAdapter = new WeAreTrackingMobileViewAdapter(this, WeAreTrackingMobileListItem);
            WeAreTrackingMobileListAdapter.NotifyDataSetChanged();
            WeAreTrackingMobileList.Adapter = WeAreTrackingMobileListAdapter;
            loading.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Sends a track request for the typed number. The server answers "0" when no user has that
        /// number, which opens an invite dialog. Any other reply is read as the updated tracked
        /// list, in the same JSON shape as the list fetch; it replaces the rows and clears the
        /// input box.
        /// </summary>
        private async void SendTrackingRequest()
        {
            try
            {
                // The typed number is escaped because it is free user text going into a query
                // string.
                string sUrl = "http://www.mireto.example/webapi.aspx?Request=1&P_UserID=" + UniqueID + "&Mobile=" + System.Uri.EscapeDataString(MobileNumberForSendRequest);
                var http = new HttpClient();
                var response = await http.GetAsync(sUrl);

                if (response.IsSuccessStatusCode)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    if (result == "0")
                    {
                        Android.App.AlertDialog.Builder Noalert = new Android.App.AlertDialog.Builder(this);
                        Android.App.AlertDialog alert = Noalert.Create();
                        alert.SetTitle("Location Tracking");
                        alert.SetMessage("User Not Registered with " + MobileNumberForSendRequest + " , Please Share App.");
                        // In this older AlertDialog API, SetButton sets the positive button and
                        // SetButton2 the negative one. Both buttons hide the spinner and close the
                        // dialog.
                        alert.SetButton("CANCEL", (c, ev) =>
                        {
                            loading.Visibility = ViewStates.Gone;
                            alert.Hide();
                        });
                        alert.SetButton2("Share App", (c, ev) =>
                        {
                            alert.Hide();
                            loading.Visibility = ViewStates.Gone;
                            Intent sharingIntent = new Intent();
                            sharingIntent.SetAction(Intent.ActionSend);
                            // Sends the store listing as plain text to whichever app handles
                            // ACTION_SEND.
                            sharingIntent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                            sharingIntent.SetType("text/plain");
                            StartActivity(sharingIntent);

                        });
                        alert.Show();
                    }
                    else
                    {
                        WeAreTrackingMobileListItem.Clear();
                        List<WeAreTrackingViewModel> GetWhomTrackDataResponse = JsonConvert.DeserializeObject<List<WeAreTrackingViewModel>>(result);
                        for (int i = 0; i < GetWhomTrackDataResponse.Count; i++)
                        {
                            WeAreTrackingMobileModels WeAreTrackingMobileListModel = new WeAreTrackingMobileModels()
                            {
                                ID = i,
                                UserID = GetWhomTrackDataResponse[i].UserID,
                                FirstName = GetWhomTrackDataResponse[i].FirstName,
                                Mobile = GetWhomTrackDataResponse[i].Mobile,
                                LastName = GetWhomTrackDataResponse[i].LastName,
                                iSAuthorized = GetWhomTrackDataResponse[i].iSAuthorized,
                            };
                            WeAreTrackingMobileListItem.Add(WeAreTrackingMobileListModel);
                        }
                        txtTrackAddMobileNumber.Text = string.Empty;
                        DisplayTrackMobileList();
                    }
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// The only check is that the box is not empty. Any other text, including spaces or
        /// punctuation, is passed on exactly as typed.
        /// </summary>
        private void BtnTrackSendOTP_Click(object sender, EventArgs e)
        {
            loading.Visibility = ViewStates.Visible;
            // The spinner that was just shown is hidden again on this early exit.
            if (txtTrackAddMobileNumber.Text == string.Empty)
            {
                loading.Visibility = ViewStates.Gone;
                txtTrackAddMobileNumber.Error = "Enter Mobile Number.";
                return;
            }
            else
            {
                MobileNumberForSendRequest = txtTrackAddMobileNumber.Text;
                CheckAuthorization();
            }
        }
        /// <summary>
        /// Compares the typed number to each row's Mobile by exact string equality, so the same
        /// digits written with a space count as a different number. A match shows an "Already
        /// Added" dialog whose OK button clears the box and hides the spinner. Otherwise the
        /// request is sent.
        /// </summary>
        private void CheckAuthorization()
        {
            bool MobileNumberStatus = false;
            for (int i = 0; i < WeAreTrackingMobileListItem.Count; i++)
            {
                if (MobileNumberForSendRequest == WeAreTrackingMobileListItem[i].Mobile)
                {
                    MobileNumberStatus = true;
                };
            }
            if (MobileNumberStatus)
            {
                Android.App.AlertDialog.Builder alert1 = new Android.App.AlertDialog.Builder(this);
                Android.App.AlertDialog alert = alert1.Create();
                alert.SetTitle("Location Tracking");
                alert.SetMessage(MobileNumberForSendRequest + "  This Mobile Already Added.");
                alert.SetButton("OK", (c, ev) =>
                {
                    loading.Visibility = ViewStates.Gone;
                    alert.Hide();
                    txtTrackAddMobileNumber.Text = string.Empty;
                });
                alert.Show();
            }
            else
            {
                SendTrackingRequest();
            }
        }
        /// <summary>
        /// Tries the Play Store app through the market: scheme first. If no app can handle it, it
        /// falls back to the web listing. NewTask is required because both intents start from the
        /// application context, not from this activity.
        /// </summary>
        private void RateApp()
        {
            string packageName = Android.App.Application.Context.PackageName;
            try
            {
                var marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                marketIntent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(marketIntent);
            }
            catch (ActivityNotFoundException)
            {
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName);
                var intent = new Intent(Intent.ActionView, uri);
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }
        /// <summary>
        /// Chooses the action by the menu item's string form, which is its title. A menu title that
        /// matches none of these cases falls through to default.
        /// </summary>
        private void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var menuItem = e.MenuItem;
            string menutitle = menuItem + "";
            switch (menutitle)
            {
                // Items that call FinishAffinity close this task's activities before starting the
                // next screen.
                case "Who Tracked Me":
                    WeAreTrackingTimer.Stop();
                    WeAreTrackingTimer.Dispose();
                    this.FinishAffinity();
                    var DetailsActiivity = new Intent(this, typeof(WeTrackedByActivity));
                    DetailsActiivity.PutExtra("UniqueID", UniqueID);
                    StartActivity(DetailsActiivity);
                    break;
                // Stays on this screen and refetches the list.
                case "Whom To Track":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    GetWeAreTrackingMobileList();
                    break;
                // Reopens WeAreTrackingActivity with the user's own number and a "Self" extra.
                case "My Location":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    this.FinishAffinity();
                    var MyLocationActivity = new Intent(this, typeof(WeAreTrackingActivity));
                    MyLocationActivity.PutExtra("UniqueID", UniqueID);
                    MyLocationActivity.PutExtra("MobileNumber", UMobileNumber);
                    MyLocationActivity.PutExtra("Self", "Self");
                    StartActivity(MyLocationActivity);
                    break;
                case "Buy Package":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    break;
                case "Home":
                    WeAreTrackingTimer.Stop();
                    WeAreTrackingTimer.Dispose();
                    this.FinishAffinity();
                    var HomeActivity = new Intent(this, typeof(HomePageActivity));
                    StartActivity(HomeActivity);
                    break;
                case "Share App":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    Intent sharingIntent = new Intent();
                    sharingIntent.SetAction(Intent.ActionSend);
                    sharingIntent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                    sharingIntent.SetType("text/plain");
                    StartActivity(sharingIntent);
                    break;
                case "Contact Us":
                    this.FinishAffinity();
                    var ContactActivity = new Intent(this, typeof(ContactUsActivity));
                    ContactActivity.PutExtra("UniqueID", UniqueID);
                    ContactActivity.PutExtra("MobileNumber", UMobileNumber);
                    StartActivity(ContactActivity);
                    break;
                case "Rate App":
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    RateApp();
                    break;
                case "Terms-Conditions":
                    this.FinishAffinity();
                    var TermsActivity = new Intent(this, typeof(TermsConditionActivity));
                    TermsActivity.PutExtra("UniqueID", UniqueID);
                    TermsActivity.PutExtra("MobileNumber", UMobileNumber);
                    StartActivity(TermsActivity);
                    break;
                case "About Us":
                    break;
                // Stops the timer, drops the locally stored login and tracking tables from
                // cart1.db3 in the app data folder, closes the connection, then opens
                // MainActivity.
                case "Logout":
                    WeAreTrackingTimer.Stop();
                    WeAreTrackingTimer.Dispose();
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    string dp_path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cart1.db3");
                    var db1 = new SQLiteConnection(dp_path, true);
                    db1.DropTable<LoginModels>();
                    db1.DropTable<LoginModels>();
                    db1.DropTable<MobileTrackingModels>();
                    db1.Dispose();
                    Intent LogoutActivity = new Intent(this, typeof(MainActivity));
                    StartActivity(LogoutActivity);
                    break;
                default:
                    menuItem.SetChecked(!menuItem.IsChecked);
                    drawerLayout.CloseDrawers();
                    break;
            }
        }
        /// <summary>
        /// This is the shape of each JSON element returned by the list and request calls. Json.NET
        /// maps the properties by name, and iSAuthorized arrives as a string.
        /// </summary>
        public class WeAreTrackingViewModel
        {
            public string UserID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Mobile { get; set; }
            public string iSAuthorized { get; set; }

        }

        /// <summary>
        /// The toolbar's home button (Android.Resource.Id.Home) opens the drawer from the start
        /// edge. Other items go to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer((int)GravityFlags.Start);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Inflates misc_menu into the navigation drawer rather than into the toolbar menu passed
        /// in.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            navigationView.InflateMenu(Resource.Menu.misc_menu);
            return true;
        }

        protected override void OnRestart()
        {
            base.OnRestart();

        }
        protected override void OnStart()
        {
            base.OnStart();

        }

        protected override void OnResume()
        {
            base.OnResume();

        }

        protected override void OnPause()
        {
            base.OnPause();

        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// Stops the timer as the activity is torn down so that ticks stop arriving.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            WeAreTrackingTimer.Stop();
        }
    }
}
