/*
 * Shows the terms-and-conditions screen inside a navigation drawer, with a toolbar whose home
 * button opens the drawer. It reads UniqueID and MobileNumber from the launching intent and
 * forwards them to the screens reached from the drawer or the notification button. Drawer entries
 * are matched by their title text. Logout drops the stored login and tracking tables from the
 * local SQLite database before opening MainActivity. Back press clears the task and starts a fresh
 * HomePageActivity.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using SQLite;
using static Android.Support.Design.Widget.NavigationView;

namespace Tracking
{
    [Activity(Label = "Location Tracking", MainLauncher = false, Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TermsConditionActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        NavigationView navigationView;
        Button btnNotification;
        /// <summary>
        /// Set in OnCreate from the launching intent, becoming "0" when an extra is missing, and
        /// passed on as extras to later screens.
        /// </summary>
        string UniqueID = "";
        string MobileNumberForSendRequest = "";
        string UMobileNumber = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.terms_condition);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarterms);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            // The up arrow is replaced by a hamburger icon because the home button opens the
            // drawer (see OnOptionsItemSelected) instead of navigating up.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.hamburger_lines);
            SupportActionBar.Title = "Location Tracking";
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout1);
            btnNotification = FindViewById<Button>(Resource.Id.btnNotification);
            // GetStringExtra returns null for an absent extra, so ?? turns that into "0".
            UniqueID = Intent.GetStringExtra("UniqueID") ?? "0";
            UMobileNumber = Intent.GetStringExtra("MobileNumber") ?? "0";
            if (navigationView != null)
            {
                navigationView.NavigationItemSelected += OnNavigationItemSelected;
            }
            // btnNotification is used without a null check, so the layout must contain that id.
            btnNotification.Click += BtnNotification_Click;
            btnNotification.Enabled = true;
        }

        public override void OnBackPressed()
        {
            // FinishAffinity closes this activity and those below it in the task, so back leads to
            // a new HomePageActivity rather than the previous screen.
            FinishAffinity();
            Intent intent = new Intent(this, typeof(HomePageActivity));
            StartActivity(intent);
        }
        private void BtnNotification_Click(object sender, EventArgs e)
        {
            // Only UniqueID is forwarded here, not the mobile number.
            Intent intent = new Intent(this, typeof(NewHomeActivity));
            intent.PutExtra("UniqueID", UniqueID);
            StartActivity(intent);
        }
        void RateApp()
        {
            // The market: link opens the Play Store app; if no app handles it,
            // ActivityNotFoundException falls back to the web page for the same package.
            string app_package_name = Application.Context.PackageName;
            try
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + app_package_name));
                // NewTask is required because the intent is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + app_package_name));
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }
        void OnNavigationItemSelected(object sender, NavigationItemSelectedEventArgs e)
        {

            var item = e.MenuItem;

            // Branches are chosen by the item's title text, so a renamed title in nav_menu quietly
            // falls through to the final else.
            string itemText = item.ToString();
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
                // Same extras as "Whom To Track", plus "Self", but sent to a different activity.
                intent.PutExtra("Self", "Self");
                StartActivity(intent);
            }
            else if (itemText == "Buy Package")
            {
                // This entry opens no screen; it only toggles the item's checked state and closes
                // the drawer.
                item.SetChecked(!item.IsChecked);
                drawerLayout.CloseDrawers();
            }
            else if (itemText == "Home")
            {
                Intent intent = new Intent(this, typeof(HomePageActivity));
                StartActivity(intent);
            }
            else if (itemText == "Share App")
            {
                item.SetChecked(!item.IsChecked);
                drawerLayout.CloseDrawers();
                // The link uses a fixed package id, unlike RateApp, which uses the running package
                // name; it is sent as plain text through ACTION_SEND.
                var uri = "https://play.google.com/store/apps/details?id=com.Trackings.Tracking";
                Intent shareIntent = new Intent();
                shareIntent.SetAction(Intent.ActionSend);
                shareIntent.PutExtra(Intent.ExtraText, uri);
                shareIntent.SetType("text/plain");
                StartActivity(shareIntent);
            }
            else if (itemText == "Contact Us")
            {
                Intent intent = new Intent(this, typeof(ContactUsActivity));
                StartActivity(intent);
            }
            else if (itemText == "Rate App")
            {
                item.SetChecked(!item.IsChecked);
                drawerLayout.CloseDrawers();
                RateApp();
            }
            else if (itemText == "Terms-Conditions")
            {
                // The user is already on this screen, so the drawer is only closed.
                item.SetChecked(!item.IsChecked);
                drawerLayout.CloseDrawers();
            }
            else if (itemText == "About Us")
            {
            }
            else if (itemText == "Logout")
            {
                // Opens cart1.db3 in the ApplicationData folder; the second argument makes
                // sqlite-net store DateTime values as ticks.
                var db_File0001 = Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), "cart1.db3");
                SQLiteConnection conn0001 = new SQLiteConnection(db_File0001, true);
                // Dropping the login and tracking tables clears the stored session data before
                // MainActivity is shown.
                conn0001.DropTable<Resources.Models.LoginModels>();
                conn0001.DropTable<Resources.Models.LoginModels>();
                conn0001.DropTable<Resources.Models.MobileTrackingModels>();
                // The connection is disposed before navigating so the database file is released.
                conn0001.Dispose();
                Intent intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
            }
            else
            {
                // Any title not matched above only toggles its checked state and closes the
                // drawer.
                item.SetChecked(!item.IsChecked);
                drawerLayout.CloseDrawers();
            }
        }

        //HandlesMenuClicks
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Android.Resource.Id.Home is the toolbar's home button that OnCreate enabled and
                // gave the hamburger icon.
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The drawer's NavigationView is filled with nav_menu when the framework builds the
            // options menu; nothing is added to the menu argument itself.
            navigationView.InflateMenu(Resource.Menu.nav_menu);
            return true;
        }
        /// <summary>
        /// These lifecycle overrides only call the base implementation.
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
