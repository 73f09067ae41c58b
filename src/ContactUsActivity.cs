/*
 * Shows a screen with a navigation drawer and one button, and sends the user on to other screens
 * of the app. OnCreate reads the UniqueID and MobileNumber extras from the starting intent, and
 * the activities opened from the drawer or the button receive them again as extras.
 * OnCreateOptionsMenu fills the drawer with its menu, the toolbar's home button opens the drawer
 * through OnOptionsItemSelected, and OnNavigationItemSelected picks an action by the chosen item's
 * text. Back and the "Home" item both close the task's activities with FinishAffinity and then
 * start HomePageActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Net;
using System;
using System.IO;
using SQLite;
using Tracking.Resources.Models;

namespace Tracking
{
    [Activity(Label = "Location Tracking", MainLauncher = false, Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContactUsActivity : AppCompatActivity
    {
        /// <summary>
        /// OnOptionsItemSelected and the drawer handler call drawerLayout with no null check, so
        /// the layout must contain drawer_layout.
        /// </summary>
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        /// <summary>
        /// Read in OnCreate and forwarded as the "UniqueID" extra to NewHomeActivity,
        /// WeTrackedByActivity, NewWeAreTrackingActivity and WeAreTrackingActivity.
        /// </summary>
        private string UniqueID = "";
        private string MobileNumberForSendRequest = "";
        /// <summary>
        /// Forwarded as the "MobileNumber" extra to NewWeAreTrackingActivity and
        /// WeAreTrackingActivity.
        /// </summary>
        private string UMobileNumber = "";
        Button btnNotification;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_contactus);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            // The toolbar becomes the action bar, and the home-as-up button shows the menu icon; a
            // tap on it reaches OnOptionsItemSelected as Android.Resource.Id.Home.
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);
            SupportActionBar.Title = "Location Tracking";
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);

            // GetStringExtra returns null when the extra is absent, so "0" is kept instead, and
            // the later PutExtra calls pass "0" rather than null.
            UniqueID = Intent.GetStringExtra("UniqueID") ?? "0";
            UMobileNumber = Intent.GetStringExtra("MobileNumber") ?? "0";
            // The drawer handler is attached only when the layout has nav_view.
            if (navigationView != null)
            {
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }

            btnNotification.Click += BtnNotification_Click;
            btnNotification.Enabled = true;
        }

        /// <summary>
        /// FinishAffinity closes this activity and those below it in the task that share its
        /// affinity, so Back leads to a new HomePageActivity instead of the previous screen.
        /// </summary>
        public override void OnBackPressed()
        {
            FinishAffinity();
            Intent intent = new Intent(this, typeof(HomePageActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Opens this package's store page through the market: scheme first. If no app handles that
        /// scheme, StartActivity throws ActivityNotFoundException and the same page is opened over
        /// https instead. NewTask is needed because both intents are started from the application
        /// context, not from an activity.
        /// </summary>
        void RateApp()
        {
            string AppPackageName = Android.App.Application.Context.PackageName;
            try
            {
                Intent rateIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + AppPackageName));
                rateIntent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(rateIntent);
            }
            catch (ActivityNotFoundException e)
            {
                Intent rateIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + AppPackageName));
                rateIntent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(rateIntent);
            }
        }

        private void BtnNotification_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(NewHomeActivity));
            intent.PutExtra("UniqueID", UniqueID);
            StartActivity(intent);
        }

        /// <summary>
        /// Compares the item's ToString text with fixed strings, so an item in nav_menu whose text
        /// differs from all of them falls to the final else branch.
        /// </summary>
        private void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var  menuItem = e.MenuItem;
            string itemText=menuItem.ToString();
            if (itemText == "Who Tracked Me")
            {
                Intent intent = new Intent(this, typeof(WeTrackedByActivity));
                intent.PutExtra("UniqueID", UniqueID);
                StartActivity(intent);
            }
            else if (itemText == "Whom To Track")
            {
                Intent intent = new Intent(this, typeof(NewWeAreTrackingActivity));
                intent.PutExtra("UniqueID", UniqueID);
                intent.PutExtra("MobileNumber", UMobileNumber);
                StartActivity(intent);
            }
            else if (itemText == "My Location")
            {
                Intent intent = new Intent(this, typeof(WeAreTrackingActivity));
                intent.PutExtra("UniqueID", UniqueID);
                intent.PutExtra("MobileNumber", UMobileNumber);
                intent.PutExtra("Self", "Self");
                StartActivity(intent);
            }
            else if (itemText == "Buy Package")
            {
                // Only flips the checked state and closes the drawer; no screen is opened.
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }
            else if (itemText == "Home")
            {
                FinishAffinity();
                Intent mainIntent = new Intent(this, typeof(HomePageActivity));
                StartActivity(mainIntent);
            }
            else if (itemText == "Share App")
            {
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                // An implicit ACTION_SEND with type text/plain lets the user choose any app that
                // accepts shared text.
                Intent sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.PutExtra(Intent.ExtraText, "https://play.google.com/store/apps/details?id=com.Trackings.Tracking");
                sendIntent.SetType("text/plain");
                StartActivity(sendIntent);
            }
            else if (itemText == "Contact Us")
            {
                // No activity is started here; the drawer is closed and this screen stays.
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
            }

            else if (itemText == "Rate App")
            {
                // The drawer is closed before RateApp leaves for the store.
                menuItem.SetChecked(!menuItem.IsChecked);
                drawerLayout.CloseDrawers();
                RateApp();
            }
            else if (itemText == "Terms-Conditions")
            {
                Intent intent = new Intent(this, typeof(TermsConditionActivity));
                StartActivity(intent);
            }
            else if (itemText == "About Us")
            {
            }
            else if (itemText == "Logout")
            {
                // The database file lives in the app's ApplicationData folder; its name must match the
                // one used by the code that writes the login data.
                var f = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "cart1.db3");

                // Dropping the LoginModels and MobileTrackingModels tables deletes their stored
                // rows, and the connection is disposed before MainActivity is started.
                SQLiteConnection conn = new SQLiteConnection(f, true);
                conn.DropTable<LoginModels>();
                conn.DropTable<LoginModels>();
                conn.DropTable<MobileTrackingModels>();
                conn.Dispose();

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
        /// Only the toolbar's home button is handled here: it opens the drawer from the start edge,
        /// and true marks the event consumed. Every other item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer((int)GravityFlags.Start);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates nav_menu into the drawer, not into the toolbar menu, so the drawer gets its
            // items when the options menu is created.
            navigationView.InflateMenu(Resource.Menu.nav_menu);
            return true;
        }

        /// <summary>
        /// The lifecycle overrides from here down only call the base implementation.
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
}
