/*
 * Home screen that lists incoming tracking notifications, lets the user accept or reject them, and
 * gives a side drawer for moving to the app's other screens. OnCreate starts two request chains.
 * WeTrackedByList loads who tracks this user and then always calls RegularCheckNotification, which
 * rebuilds NotificationList and shows it through DisplayNotification. ReadNotification checks the
 * unread count and, when it is nonzero, marks messages read and reruns the first chain. Accepting,
 * rejecting and the notification button all end by rerunning WeTrackedByList, so the list always
 * comes back from the server. Both lists are fields that the adapters read by reference.
 */
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Content.PM;
using Android.Content;
using System;
using Android.Support.V7.Widget;
using Android.Views.InputMethods;
using Android.Graphics;
using Tracking.Resources.Models;
using System.Collections.Generic;
using Android.Widget;
using Tracking.Resources.ViewHolders;

using System.Net.Http;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Java.Lang;
using Android.Net;

namespace Tracking
{
    /// <summary>
    /// Not the launcher screen; callers open it with UniqueID and MobileNumber extras, and it is
    /// locked to portrait.
    /// </summary>
    [Activity(Label = "Location Tracking", MainLauncher = false, Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewHomeActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        ListView NotificationListItems;
        /// <summary>
        /// Set once in OnCreate, to "0" when the extra is absent, and sent as the user id in every
        /// request this activity makes.
        /// </summary>
        string UniqueID = "";
        string UMobileNumber = "";
        /// <summary>
        /// Written by WeTrackedByList before it calls RegularCheckNotification; DisplayNotification
        /// reads it to choose between the two adapters.
        /// </summary>
        bool WeTrackedByListItemsAvailable;
        /// <summary>
        /// Handed by reference to whichever adapter is built, and cleared and refilled in place on
        /// each refresh, so an adapter always counts the current contents.
        /// </summary>
        List<ReceiveNotificationModels> NotificationList = new List<ReceiveNotificationModels>();
        /// <summary>
        /// Filled from the WeTrackedBy response with ID set to the row index; only
        /// NotificationViewAdapter receives it.
        /// </summary>
        List<WeTrackedByModels> WeTrackedByListItems = new List<WeTrackedByModels>();
        Button btnNotification;
        ProgressBar loading;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewHomeActivity);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            // The home button shows this icon; a tap arrives in OnOptionsItemSelected as
            // Android.Resource.Id.Home and opens the drawer.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.hamburgerico);
            SupportActionBar.Title = "Location Tracking";

            
            // Init Navigation
            navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            // The ?? fallback stops a missing extra from putting null into the request URLs and
            // the extras passed on to other screens.
            UniqueID = Intent.GetStringExtra("UniqueID") ?? "0";
            UMobileNumber = Intent.GetStringExtra("MobileNumber") ?? "0";

            if (navigationView != null)
            {
                // Every drawer tap is routed by title in OnNavigationItemSelected.
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }
            
            NotificationListItems = FindViewById<ListView>(Resource.Id.NotificationListItems);
            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);
            loading = FindViewById<ProgressBar>(Resource.Id.loading);


            // Both calls are async void and return at their first await, so the two requests run
            // side by side and either may finish first. DisplayNotification is reached only
            // through WeTrackedByList, so the adapter choice always uses a freshly set
            // availability flag.
            WeTrackedByList();
            btnNotification.Enabled = true;
            ReadNotification(); 

            // A tap on the button only reloads the lists; it never changes the read state.
            btnNotification.Click += BtnNotification_Click;
            btnNotification.Text = "";
        }

        public override void OnBackPressed()
        {
            // Closes this activity together with those below it in the task, so Back always lands
            // on a fresh HomePageActivity and never on an earlier screen.
            FinishAffinity();

            var GoToMain = new Intent(this, typeof(HomePageActivity));
            StartActivity(GoToMain);
        }



        private void BtnNotification_Click(object sender, EventArgs e)
        {
            WeTrackedByList();
        }

        #region Send Tracking Request
        /// <summary>
        /// Asks the server to send a tracking request from this user to MNumber. The reply body
        /// must be an integer: 1 shows a success dialog, and any other number shows a failure
        /// dialog that offers sharing the app. Text that is not a number makes Convert.ToInt32
        /// throw, and the catch hides the spinner.
        /// </summary>
        public async void SendTrackingRequest(string MNumber)
        {
            loading.Visibility = ViewStates.Visible;
            
            try
            {
                var uria = "http://www.locationservice.example/webapi.aspx?Request=1&P_UserID=" + UniqueID + "&Mobile=" + MNumber;
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;

                    var ActionPerform = Convert.ToInt32(contenta);
                    if (ActionPerform == 1)
                    {
                        Android.App.AlertDialog.Builder dialog1 = new Android.App.AlertDialog.Builder(this);
                        Android.App.AlertDialog alert = dialog1.Create();
                        alert.SetTitle("Location Tracking");
                        alert.SetMessage("Tracking Request Send Success.");
                        // On success the spinner stays visible until the user taps OK.
                        alert.SetButton("OK", (c, ev) =>
                        {
                            loading.Visibility = ViewStates.Gone;
                            alert.Hide();
                        });
                        alert.Show();
                    }
                    else
                    {
                        Android.App.AlertDialog.Builder dialog1 = new Android.App.AlertDialog.Builder(this);
                        Android.App.AlertDialog alert = dialog1.Create();
                        alert.SetTitle("Location Tracking");
                        alert.SetMessage("Tracking Request Send Faild. Please Share App");
                        alert.SetButton("Cancel", (c, ev) =>
                        {
                            loading.Visibility = ViewStates.Gone;
                            alert.Hide();
                        });

                        // The share action sends plain text through the system chooser, so the
                        // user can pass the app on to the number that could not be reached.
                        alert.SetButton2("Share App", (c, ev) =>
                        {
                            loading.Visibility = ViewStates.Gone;
                            alert.Hide();

                            var intent = new Intent();
                            intent.SetAction(Intent.ActionSend);
                            intent.PutExtra(Intent.ExtraText, "Share Location Tracking App");
                            intent.SetType("text/plain");
                            StartActivity(intent);
                        });
                        alert.Show();
                    }
                }
                else
                {
                    // A non-success HTTP status ends the request quietly; only the spinner is
                    // hidden.
                    loading.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region Accept Send Notification
        public void AcceptedRequestNotification(string SenderID)
        {

        }

        /// <summary>
        /// Tells the server that this user (C_UserID) authorizes SenderID (P_UserID), then reloads
        /// everything through WeTrackedByList. The response body is read but not used.
        /// </summary>
        public async void SendAcceptRequest(string SenderID)
        {
            loading.Visibility = ViewStates.Visible;

            try
            {
                // IsAuthorized=1 marks acceptance; SendRejectedRequest sends the same query with
                // 0.
                var uria = "http://www.locationservice.example/webapi.aspx?Authorization=1&P_UserID=" + SenderID + "&C_UserID=" + UniqueID + "&IsAuthorized=" +1;
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                // The spinner is hidden as soon as a response arrives, before its status is
                // checked, so a failed status still clears it.
                loading.Visibility = ViewStates.Gone;
                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;

                    WeTrackedByList();
                }
            }
            catch (System.Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region Regular Notification Check
        /// <summary>
        /// Asks the server for the unread notification count. Any body other than exactly "0"
        /// counts as unread and triggers ChangeMsgStatus. Errors are ignored, and because this
        /// method never shows the spinner it never has to hide it.
        /// </summary>
        async void ReadNotification()
        {
            try
            {
                var uria = "http://www.locationservice.example/webapi.aspx?NotificationCnt=1&UserID=" + UniqueID;
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;
                    if (contenta != "0")
                    {
                        ChangeMsgStatus();
                    
                        btnNotification.Text = "";
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Marks this user's notifications as read on the server and then reloads the lists.
        /// WeTrackedByList runs whatever the HTTP status is; only a thrown exception skips it.
        /// </summary>
        async void ChangeMsgStatus()
        {
            loading.Visibility = ViewStates.Visible;

            try
            {
                var uria = "http://www.locationservice.example/webapi.aspx?NotiRead=1&UserID=" + UniqueID;
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                loading.Visibility = ViewStates.Gone;
                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;
                }

                WeTrackedByList();
            }
            catch (System.Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region Reject Send Notification
        /// <summary>
        /// Same request as SendAcceptRequest with IsAuthorized=0, so the server records a refusal
        /// from this user for SenderID; the list is reloaded afterwards.
        /// </summary>
        public async void SendRejectedRequest(string SenderID)
        {
            loading.Visibility = ViewStates.Visible;

            try
            {
                var uria = "http://www.locationservice.example/webapi.aspx?Authorization=1&P_UserID=" + SenderID + "&C_UserID=" + UniqueID + "&IsAuthorized=" + 0; 
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                loading.Visibility = ViewStates.Gone;
                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;

                    WeTrackedByList();
                }
            }
            catch (System.Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }
    #endregion

        #region Regular Check Notification
        /// <summary>
        /// Loads the notification messages, rebuilds NotificationList from the JSON array and
        /// passes the result to DisplayNotification. An empty array "[]" leaves the list empty, and
        /// DisplayNotification then removes the adapter.
        /// </summary>
        private async void RegularCheckNotification()
        {
            try
            {
                var uria = "http://www.locationservice.example/webapi.aspx?NotoficationMsg=1&UserID=" + UniqueID;
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;
                    // The list is cleared before parsing, so if parsing throws, the old adapter is
                    // left showing an empty list.
                    NotificationList.Clear();
                    if (contenta != null)
                    {
                        var NList = JsonConvert.DeserializeObject<List<ReceiveNotification>>(contenta);

                        // ID is the position in this response, not a server id; a reply of three
                        // messages gives IDs 0, 1 and 2, and the adapter's GetItemId returns those
                        // same numbers.
                        for (int i = 0; i < NList.Count; i++)
                        {
                            var RNLItems = new ReceiveNotificationModels
                            {
                                ID = i,
                                MessageID = NList[i].MessageID,
                                SenderID = NList[i].SenderID,
                                Mobile = NList[i].Mobile,
                                AddedDate = NList[i].AddedDate,
                                ReceiverID = NList[i].ReceiverID,
                                Name = NList[i].Name,
                                MessageMode = NList[i].MessageMode,
                                ReadDate = NList[i].ReadDate,
                                IsRead = NList[i].IsRead
                            };
                            NotificationList.Add(RNLItems);
                        }

                        DisplayNotification();
                    }
                }
            }
            catch (System.Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }


        /// <summary>
        /// Shape of one element in the notification JSON; Json.NET fills the properties by name,
        /// and every field stays a string, including IsRead and both dates.
        /// </summary>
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
    #endregion

        #region WeTrackedBy List
        /// <summary>
        /// Loads the users who track this user and then always goes on to RegularCheckNotification,
        /// so this method is the entry point for every list refresh. A non-success status stops the
        /// chain with nothing displayed changed.
        /// </summary>
        private async void WeTrackedByList()
        {
            try
            {
                var uria = "http://www.locationservice.example/webapi.aspx?WeTrackedBy=1&Userid=" + UniqueID;
                HttpClient clienta = new HttpClient();
                var responsea = await clienta.GetAsync(uria);

                if (responsea.IsSuccessStatusCode)
                {
                    var contenta = responsea.Content.ReadAsStringAsync().Result;
                    WeTrackedByListItems.Clear();
                    // Only the exact text "[]" counts as empty; any other body is parsed as a JSON
                    // array of WeTrackedByViewModels.
                    if (contenta != "[]")
                    {
                        var WTBItems = JsonConvert.DeserializeObject<List<WeTrackedByViewModels>>(contenta);

                        for (int i = 0; i < WTBItems.Count; i++)
                        {
                            var WTBItem = new WeTrackedByModels
                            {
                                ID = i,
                                UserID = WTBItems[i].UserID,
                                FirstName = WTBItems[i].FirstName,
                                Mobile = WTBItems[i].Mobile,
                                LastName = WTBItems[i].LastName
                            };
                            WeTrackedByListItems.Add(WTBItem);
                        }

                        // The flag is set before RegularCheckNotification starts, so
                        // DisplayNotification sees the value for this response.
                        WeTrackedByListItemsAvailable = true;

                        RegularCheckNotification();
                    }
                    else
                    {
                        WeTrackedByListItemsAvailable = false;
                        RegularCheckNotification();
                    }
                }
            }
            catch (System.Exception)
            {
                loading.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shape of one element in the WeTrackedBy JSON, copied field by field into
        /// WeTrackedByModels with the row index as ID.
        /// </summary>
        public class WeTrackedByViewModels
        {
            public string UserID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Mobile { get; set; }
        }
        #endregion

        #region Rate App
        /// <summary>
        /// Opens this app's store listing through the market scheme and falls back to the store web
        /// page when no activity handles it. NewTask is required because both intents start from
        /// the application context, not from this activity.
        /// </summary>
        private void RateApp()
        {
            string app_packageName = Application.Context.PackageName;
            try
            {
                Intent appStoreIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + app_packageName));
                appStoreIntent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(appStoreIntent);
            }
            catch (ActivityNotFoundException)
            {
                Intent webIntent = new Intent(Intent.ActionView,
                    Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + app_packageName));
                webIntent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(webIntent);
            }
        }

        #endregion

        // New Adapter View
        private void DisplayNotification()
        {
            // An empty list sets the adapter to null so no stale rows remain. Otherwise the list
            // is shown with NotificationViewAdapter when trackers exist and with
            // NewNotificationViewAdapter when none do, and the spinner is hidden on every path.
            if (NotificationList.Count != 0)
            {
                if (WeTrackedByListItemsAvailable)
                {
                    NotificationViewAdapter wttAdapter = new NotificationViewAdapter(this, NotificationList, WeTrackedByListItems);
                    wttAdapter.NotifyDataSetChanged();
                    NotificationListItems.Adapter = wttAdapter;
                    loading.Visibility = ViewStates.Gone;
                }
                else
                {
                    NewNotificationViewAdapter NNwttAdapter = new NewNotificationViewAdapter(this, NotificationList);
                    NNwttAdapter.NotifyDataSetChanged();
                    NotificationListItems.Adapter = NNwttAdapter;
                    loading.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                NotificationListItems.Adapter = null;
                loading.Visibility = ViewStates.Gone;
            }
        }

        #region Side Menu Option

        /// <summary>
        /// Routes each drawer item by comparing its string form with fixed titles, so renaming a
        /// title in the menu resource makes that item fall through to the final else, which only
        /// toggles the check and closes the drawer.
        /// </summary>
        private void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var MenuItem = e.MenuItem;
            string MenuItemTitle = MenuItem.ToString();

            if (MenuItemTitle == "Who Tracked Me")
            {
                // Each screen change closes this task's activities with FinishAffinity first, so
                // Back on the new screen does not return here.
                FinishAffinity();

                var GoToMain = new Intent(this, typeof(WeTrackedByActivity));
                GoToMain.PutExtra("UniqueID", UniqueID);
                StartActivity(GoToMain);
            }
            else if (MenuItemTitle == "Whom To Track")
            {
                FinishAffinity();

                var GoToMain = new Intent(this, typeof(NewWeAreTrackingActivity));
                GoToMain.PutExtra("UniqueID", UniqueID);
                StartActivity(GoToMain);
            }
            else if (MenuItemTitle == "My Location")
            {
                // My Location reuses WeAreTrackingActivity with the extra Self set, passing both
                // the user's id and mobile number.
                MenuItem.SetChecked(!MenuItem.IsChecked);
                drawerLayout.CloseDrawers();

                FinishAffinity();

                var GoToMain = new Intent(this, typeof(WeAreTrackingActivity));
                GoToMain.PutExtra("UniqueID", UniqueID);
                GoToMain.PutExtra("MobileNumber", UMobileNumber);
                GoToMain.PutExtra("Self", "Self");
                StartActivity(GoToMain);

            }         
            else if (MenuItemTitle == "Buy Package")
            {
                // Buy Package and About Us only update the drawer and start nothing.
                MenuItem.SetChecked(!MenuItem.IsChecked);
                drawerLayout.CloseDrawers();
               
            }
            else if (MenuItemTitle == "Home")
            {
                FinishAffinity();
                var GoToMain = new Intent(this, typeof(HomePageActivity));
                StartActivity(GoToMain);
            }
            else if (MenuItemTitle == "Share App")
            {
                MenuItem.SetChecked(!MenuItem.IsChecked);
                drawerLayout.CloseDrawers();

                // Shares the app's store link as plain text through the system share chooser.
                var intent = new Intent();
                intent.SetAction(Intent.ActionSend);
                intent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                intent.SetType("text/plain");
                StartActivity(intent);
            }
            else if (MenuItemTitle == "Contact Us")
            {
                FinishAffinity();
                var GoToMain = new Intent(this, typeof(ContactUsActivity));
                GoToMain.PutExtra("UniqueID", UniqueID);
                GoToMain.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(GoToMain);
            }
            else if (MenuItemTitle == "Rate App")
            {
                MenuItem.SetChecked(!MenuItem.IsChecked);
                drawerLayout.CloseDrawers();

                RateApp();
            }
            else if (MenuItemTitle == "Terms-Conditions")
            {
                FinishAffinity();

                var GoToMain = new Intent(this, typeof(TermsConditionActivity));
                GoToMain.PutExtra("UniqueID", UniqueID);
                GoToMain.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(GoToMain);
            }
            else if (MenuItemTitle == "About Us")
            {

            }
            else if (MenuItemTitle == "Logout")
            {
                MenuItem.SetChecked(!MenuItem.IsChecked);
                drawerLayout.CloseDrawers();

                // Delete Login Credential
                FinishAffinity();
                // Logout removes the stored login and tracking tables from the local SQLite file
                // in the application data folder, then returns to MainActivity. The tables are
                // dropped, not emptied, so code that later reads them must recreate them.
                string DBPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
                var db = new SQLite.SQLiteConnection(DBPath, true);
                db.DropTable<LoginModels>();
                db.DropTable<LoginModels>();
                db.DropTable<MobileTrackingModels>();
                db.Dispose();

                var GoToMain = new Intent(this, typeof(MainActivity));
                StartActivity(GoToMain);
            }
            else
            {
                MenuItem.SetChecked(!MenuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar's home button carries this platform id, and the hamburger icon opens
                // the drawer from the start side.
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    return true;

            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The navigation menu is inflated into the drawer's NavigationView rather than the
            // toolbar. Returning true lets the options menu display.
            navigationView.InflateMenu(Resource.Menu.navigation_menu);

            return true;
        }
        #endregion

        /// <summary>
        /// The lifecycle overrides only call the base class; lists load in OnCreate and refresh on
        /// user actions and server replies, never on resume.
        /// </summary>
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
        }
    }

    /// <summary>
    /// Adapter used when nobody tracks this user: one row per notification, with accept and reject
    /// buttons that call back into the owning activity.
    /// </summary>
    public class NewNotificationViewAdapter : BaseAdapter
    {
        /// <summary>
        /// Kept so the row buttons can start SendAcceptRequest and SendRejectedRequest on the
        /// activity that built this adapter.
        /// </summary>
        NewHomeActivity newHomeActivity;
        List<ReceiveNotificationModels> notificationList;

        public NewNotificationViewAdapter(NewHomeActivity newHomeActivity, List<ReceiveNotificationModels> notificationList)
        {
            this.newHomeActivity = newHomeActivity;
            this.notificationList = notificationList;
        }

        public override int Count
        {
            get { return notificationList.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Rows are built straight from notificationList inside GetView, so no Java object is
            // returned per position.
            return null;
        }

        public override long GetItemId(int position)
        {
            // Returns the row index that RegularCheckNotification stored as ID, which for a
            // freshly built list equals position.
            return notificationList[position].ID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // These values are read before the row is built so that each button handler captures
            // the SenderID of its own row.
            string NotificationUserID = notificationList[position].SenderID;
            var SenderMobile = notificationList[position].Mobile;

            string SenderName1 = notificationList[position].Name;

            View view = null; // a row is made for each item, not re-used, as its buttons are bound to that item when it is made
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.NewAdapterView, parent, false);
                var SenderID = view.FindViewById<TextView>(Resource.Id.SenderID);
                var SenderName = view.FindViewById<TextView>(Resource.Id.SenderName);
                var SenderMobile1 = view.FindViewById<TextView>(Resource.Id.SenderMobile);
                var Accept = view.FindViewById<Button>(Resource.Id.AcceptBtn);
                var cancel = view.FindViewById<Button>(Resource.Id.cancel);
                var YesNo = view.FindViewById<TextView>(Resource.Id.YesNo);

                view.Tag = new NotificationViewHolder() { SenderID = SenderID, SenderName = SenderName, SenderMobile = SenderMobile1 };
                // The YesNo label and the raw sender id are hidden in this layout, leaving name
                // and mobile visible.
                YesNo.Visibility = ViewStates.Gone;
                SenderID.Visibility = ViewStates.Gone;

                // Configure Click Event
                Accept.Click += delegate
                {
                    // Accepting starts a server request that ends by reloading the lists, which
                    // then replaces this adapter with a new one.
                    newHomeActivity.SendAcceptRequest(NotificationUserID);
                };

                cancel.Click += delegate
                {
                    newHomeActivity.SendRejectedRequest(NotificationUserID);
                };
            }

            var holder = (NotificationViewHolder)view.Tag;
            // The hidden SenderID view is given the row index, not the sender's id; the third row
            // gets the text 2.
            holder.SenderID.Text = notificationList[position].ID.ToString();
            holder.SenderName.Text = SenderName1;
            holder.SenderMobile.Text = SenderMobile;

            return view;
        }
    }
}
