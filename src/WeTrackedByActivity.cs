/*
 * Shows the users who track the signed-in user. On creation, on the refresh button, from the
 * drawer and on every timer tick, it fetches that list from the web API and binds a new adapter to
 * the ListView. Each tick also asks the API for a notification count and, when the reply is not
 * "0", shows it on the notification button and posts a system notification. The UniqueID and
 * MobileNumber extras from the starting Intent identify the user in every request and are handed
 * on to the activities opened from the drawer. Most drawer choices clear the task with
 * FinishAffinity before starting another activity, and Home, Whom To Track, Logout and back also
 * stop the timer.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Net;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Views;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Net.Http;
using System.Timers;
using Tracking.Resources.Models;
using Android.Text;
using SQLite;
using System.IO;

namespace Tracking
{
    [Activity(Label = "Location Tracking", Theme = "@style/MyTheme", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class WeTrackedByActivity : AppCompatActivity
    {
        /// <summary>
        /// Both start empty, but OnCreate replaces them with the Intent extras, or "0" when an
        /// extra is absent.
        /// </summary>
        string UniqueID = "";
        string UMobileNumber = "";

        Android.Support.V4.Widget.DrawerLayout drawerLayout;
        NavigationView navigationView;
        FloatingActionButton refreshbtn;
        ListView WeAreTrackedByList;
        Button btnNotification;
        /// <summary>
        /// The spinner; list loads hide it once they finish or fail.
        /// </summary>
        ProgressBar loading;
        /// <summary>
        /// Shape of one entry in the JSON array that the WeTrackedBy request returns; JsonConvert
        /// maps the reply's keys onto these property names.
        /// </summary>
        public class WeTrackedByViewModel
        {
            public string UserID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Mobile { get; set; }
        }
        /// <summary>
        /// Reused across refreshes: each successful fetch clears it and refills it before a new
        /// adapter is built on it.
        /// </summary>
        List<WeTrackedByModels> WeTrackedByListItems = new List<WeTrackedByModels>();

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which
        /// is why its handler posts back with RunOnUiThread.
        /// </summary>
        System.Timers.Timer WeAreTrackedByTimer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);     

            SetContentView(Resource.Layout.WeAreTrackedBy);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menuhome);
            SupportActionBar.Title = "Location Tracking";

            navigationView = FindViewById<Android.Support.Design.Widget.NavigationView>(Resource.Id.nav_view);

            drawerLayout = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drawer_layout);

            refreshbtn = FindViewById<FloatingActionButton>(Resource.Id.fab);

          

            // A missing extra becomes "0", and that value is then sent as the user ID in every
            // request.
            UniqueID = Intent.GetStringExtra("UniqueID") ?? "0";
            UMobileNumber = Intent.GetStringExtra("MobileNumber") ?? "0";

            if (navigationView != null)
            {
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }           

            WeAreTrackedByList = FindViewById<ListView>(Resource.Id.weTrackingRequestlist);

            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);

            loading = FindViewById<ProgressBar>(Resource.Id.loading);


            btnNotification.Click += BtnNotification_Click;
            btnNotification.Enabled = true;

            // An interval of 60000 ms gives one list refresh and one notification check per
            // minute.
            WeAreTrackedByTimer = new System.Timers.Timer();
            WeAreTrackedByTimer.Interval = 60000;
            WeAreTrackedByTimer.Elapsed += WeAreTrackedByTimer_Elapsed;
            WeAreTrackedByTimer.Start();
            
            refreshbtn.Click += Refreshbtn_Click;
            // Loads the list once straight away instead of waiting a full minute for the first
            // tick.
            WeTrackedByList();
        }

        private void Refreshbtn_Click(object sender, EventArgs e)
        {
            WeTrackedByList();
        }

        /// <summary>
        /// Both calls touch views, so they are posted to the UI thread. Each is async void, so once
        /// the first reaches its await the second starts, and the two requests run side by side;
        /// any exception stays inside each method's own catch.
        /// </summary>
        private void WeAreTrackedByTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunOnUiThread(() =>
            {                
                WeTrackedByList();
                RegularCheckNotification();
            });
        }

        /// <summary>
        /// Stops the timer so no further ticks start, clears the task, then returns to
        /// HomePageActivity.
        /// </summary>
        public override void OnBackPressed()
        {
            WeAreTrackedByTimer.Stop();
            FinishAffinity();
            var HomePageActivity = new Intent(this, typeof(HomePageActivity));
            StartActivity(HomePageActivity);
        }
        /// <summary>
        /// Posts a notification with the default sound, vibration and lights. It always uses the
        /// same notification ID, so a new one replaces the previous one instead of stacking.
        /// </summary>
        private void PlayNotificationSound()
        {
            var builder = new Android.Support.V7.App.NotificationCompat.Builder(this);
            builder.SetDefaults((int)NotificationDefaults.All)
            .SetContentTitle("Request")
            .SetContentText("Are You accept Request.")
            .SetContentInfo("Tracking")
            .SetSmallIcon(Resource.Drawable.message);

            var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
            notificationManager.Notify(1, builder.Build());
        }

        /// <summary>
        /// Asks the API for the notification count of UniqueID. A reply of "0" leaves the button
        /// unchanged; any other text, such as "3", becomes the button's red label and also triggers
        /// the notification sound. A non-success status or any exception changes nothing.
        /// </summary>
        private async void RegularCheckNotification()
        {
            try
            {
                string url = "http://www.tracker-service.example/webapi.aspx?NotificationCnt=1&UserID=" + UniqueID;
                var httpClient = new HttpClient();
                HttpResponseMessage responseGet = await httpClient.GetAsync(url);
                if (responseGet.IsSuccessStatusCode)
                {
                    string Details = responseGet.Content.ReadAsStringAsync().Result;
                    // The check compares the exact body text, so only a bare "0" counts as no
                    // notifications.
                    if (Details != "0")
                    {
                        btnNotification.Text = Details.ToString();
                        btnNotification.SetBackgroundResource(Resource.Drawable.message);
                        btnNotification.SetTextColor(Android.Graphics.Color.Red);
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
        /// Opens an SMS composer addressed to the given number with a fixed greeting filled in; the
        /// user still has to send it.
        /// </summary>
        public void UserMessageMethod(string SenderMobile)
        {
            var uri = Android.Net.Uri.Parse("smsto:" + SenderMobile);
            var intent = new Intent(Intent.ActionSendto, uri);
            intent.PutExtra("sms_body", "Hello, What are you doing.");
            StartActivity(intent);
        }

        /// <summary>
        /// ActionDial only opens the dialer with the number filled in; no call is placed unless the
        /// user places it.
        /// </summary>
        public void UserCallingMethod(string SenderMobile)
        {
            var uri = Android.Net.Uri.Parse("tel:" + SenderMobile);
            var intent = new Intent(Intent.ActionDial, uri);
            StartActivity(intent);
        }

        /// <summary>
        /// Clears the task and opens NewHomeActivity, passing only the user ID.
        /// </summary>
        private void BtnNotification_Click(object sender, EventArgs e)
        {
            FinishAffinity();
            var NotificationActivityIntent = new Intent(this, typeof(NewHomeActivity));
            NotificationActivityIntent.PutExtra("UniqueID", UniqueID);
            StartActivity(NotificationActivityIntent);
        }

        /// <summary>
        /// Shows the spinner and sends a delete request (mode=D, UserType=te) for this user and the
        /// given mobile number. On success it reloads the list, and that reload hides the spinner;
        /// if an exception is thrown, the spinner is hidden here instead.
        /// </summary>
        public async void WeAreTrackedByUserDelete(string SenderID)
        {
            loading.Visibility = ViewStates.Visible;
            try
            {
                string url = "http://tracker-service.example/webapi.aspx?mode=D&UserType=te&UserID=" + UniqueID + "&Mobile=" + SenderID;
                var httpClient = new HttpClient();
                HttpResponseMessage responseGet = await httpClient.GetAsync(url);
                if (responseGet.IsSuccessStatusCode)
                {
                    WeTrackedByList();
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fetches the tracked-by list for UniqueID, rebuilds WeTrackedByListItems from the reply
        /// and binds a fresh adapter. On a non-success status the old list and adapter stay as they
        /// were. A reply of "[]" still clears the list and binds an empty adapter, so entries
        /// removed on the server disappear here too.
        /// </summary>
        private async void WeTrackedByList()
        {
            try
            {
                string url = "http://www.tracker-service.example/webapi.aspx?WeTrackedBy=1&Userid=" + UniqueID;
                var httpClient = new HttpClient();
                HttpResponseMessage responseGet = await httpClient.GetAsync(url);
                if (responseGet.IsSuccessStatusCode)
                {
                    string Details = responseGet.Content.ReadAsStringAsync().Result;

                    WeTrackedByListItems.Clear();
                    if (Details != "[]")
                    {
                        var deserializedWeTracked = JsonConvert.DeserializeObject<List<WeTrackedByViewModel>>(Details);
                        for(int i=0; i < deserializedWeTracked.Count; i++)
                        {
                            var dWeTracked = new WeTrackedByModels();
                            {
                                // ID is the entry's index in the reply, not a value from the
                                // server; the third entry, for example, gets 2.
                                dWeTracked.ID = i;
                                dWeTracked.UserID = deserializedWeTracked[i].UserID;
                                dWeTracked.FirstName = deserializedWeTracked[i].FirstName;
                                dWeTracked.Mobile = deserializedWeTracked[i].Mobile;
                                dWeTracked.LastName = deserializedWeTracked[i].LastName;
                            }
                            WeTrackedByListItems.Add(dWeTracked);
                        }
                    }
                    // A new adapter is built on every load, so the ListView redraws from the
                    // refilled list.
                    var adapterForWeTrackedBy = new WeAreTrackedByViewAdapter(this, WeTrackedByListItems);
                    adapterForWeTrackedBy.NotifyDataSetChanged();
                    WeAreTrackedByList.Adapter = adapterForWeTrackedBy;
                    loading.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Opens this app's store page through the market: scheme and falls back to the web address
        /// when no app handles that scheme. NewTask is required because the activity is started
        /// from the application context rather than from this activity.
        /// </summary>
        void RateApp()
        {
            string package = Android.App.Application.Context.PackageName;
            try
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + package));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);

            }
            catch (ActivityNotFoundException)
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + package));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }

        /// <summary>
        /// Chooses the action by comparing menuItem.ToString(), the item's title text, with fixed
        /// strings, so a menu title changed in the resource no longer matches and falls through to
        /// the final else.
        /// </summary>
        private void OnNavigationItemSelected(object sender, Android.Support.Design.Widget.NavigationView.NavigationItemSelectedEventArgs e)
        {
            IMenuItem menuItem = e.MenuItem;
            var selectedMenu = menuItem.ToString();
            if (selectedMenu == "Who Tracked Me")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                WeTrackedByList();
                return;
            }

            // Stops the timer and opens NewWeAreTrackingActivity, passing the user ID but not the
            // mobile number.
            if (selectedMenu == "Whom To Track")
            {
                WeAreTrackedByTimer.Stop();
                
                FinishAffinity();
               
                var WeAreTrackingMobileActivity = new Intent(this, typeof(NewWeAreTrackingActivity));
                WeAreTrackingMobileActivity.PutExtra("UniqueID", UniqueID);
                StartActivity(WeAreTrackingMobileActivity);
                return;
            }


            // Only toggles the check mark and closes the drawer.
            if (selectedMenu == "Buy Package")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                return;
            }

            // Opens WeAreTrackingActivity with the user ID, the mobile number and the extra Self.
            if (selectedMenu == "My Location")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                FinishAffinity();
                var WeAreTrackingActivity = new Intent(this, typeof(WeAreTrackingActivity));
                WeAreTrackingActivity.PutExtra("UniqueID", UniqueID);
                WeAreTrackingActivity.PutExtra("MobileNumber", UMobileNumber);
                WeAreTrackingActivity.PutExtra("Self", "Self");
                StartActivity(WeAreTrackingActivity);
                return;
            }

            if (selectedMenu == "Home")
            {
                WeAreTrackedByTimer.Stop();

                FinishAffinity();

                var HomePageActivity = new Intent(this, typeof(HomePageActivity));
                StartActivity(HomePageActivity);
                return;
            }
            // Offers a fixed store link as plain text to whichever app the user picks in the
            // system share chooser.
            if (selectedMenu == "Share App")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                var intent = new Intent();
                intent.SetAction(Intent.ActionSend);
                intent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                intent.SetType("text/plain");
                StartActivity(intent);
                return;
            }

            // Passes both the user ID and the mobile number on to ContactUsActivity.
            if (selectedMenu == "Contact Us")
            {
                FinishAffinity();
                var ContactUsActivity = new Intent(this, typeof(ContactUsActivity));
                ContactUsActivity.PutExtra("UniqueID", UniqueID);
                ContactUsActivity.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(ContactUsActivity);
                return;
            }

            if (selectedMenu == "Rate App")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();

                RateApp();
                return;
            }
            // Passes both the user ID and the mobile number on to TermsConditionActivity.
            if (selectedMenu == "Terms-Conditions")
            {
                FinishAffinity();
                var TermsConditionActivity = new Intent(this, typeof(TermsConditionActivity));
                TermsConditionActivity.PutExtra("UniqueID", UniqueID);
                TermsConditionActivity.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(TermsConditionActivity);
                return;
            }
            if (selectedMenu == "About Us")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                return;
            }

            // Stops and disposes the timer, closes the drawer and clears the task. It then drops
            // the login and mobile/OTP tables from cart1.db3 in the app data folder and opens
            // MainActivity.
            if (selectedMenu == "Logout")
            {
                WeAreTrackedByTimer.Stop();
                WeAreTrackedByTimer.Dispose();

                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                FinishAffinity();
                var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var path = System.IO.Path.Combine(folderPath, "cart1.db3");
                var conn = new SQLiteConnection(path, true);
                conn.DropTable<LoginModels>();
                conn.DropTable<LoginModels>();
                conn.DropTable<MobileTrackingModels>();
                conn.Dispose();
                Intent MainActivity = new Intent(this, typeof(MainActivity));
                StartActivity(MainActivity);
            }
            else
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
        }
     
        /// <summary>
        /// The toolbar's home button, which OnCreate shows with the menuhome icon, opens the drawer
        /// from the start edge instead of navigating up.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {          
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

       

        /// <summary>
        /// Inflates the home menu into the navigation drawer rather than into the options menu it
        /// is given.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            navigationView.InflateMenu(Resource.Menu.home);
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
        protected override void OnDestroy()
        {
            base.OnDestroy();
            WeAreTrackedByTimer.Stop();
        }
    }
}
