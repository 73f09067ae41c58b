/*
 * Checks the navigation drawer on every screen, the bell, Back, Logout, the share and rate
 * intents, the Subscription tile, the Map screen, and that CrossCurrentActivity always follows the
 * front activity. Open starts the app again on a signed-up Phone, relies on the stored login to
 * reach Home, and then runs that screen's path from FromHome. phone.Top compares activity class
 * names, while Device.Top compares instances, to tell whether a new activity was created.
 * DrawerMenu and MapMenu are the expected drawer items in order.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using AndroidHost;
using Plugin.CurrentActivity;
using Tracking.Resources.Models;
using Xunit;

namespace Tracking.Tests
{
    /// <summary>Drawer menus, the bell, Back, Logout, Contact Us, Terms-Conditions, Subscription, the Map screen and the current activity.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Share must send this link as its text, and Rate must open it as its data.
        /// </summary>
        const string StoreLink = "https://play.google.com/store/apps/details?id=com.Trackings.Tracking";

        /// <summary>
        /// Every screen except MapActivity shows this same item list.
        /// </summary>
        static readonly string[] DrawerMenu =
            { "Home", "Who Tracked Me", "Whom To Track", "My Location", "Buy Package", "Share App", "Contact Us", "Rate App", "Terms-Conditions", "About Us", "Logout" };
        /// <summary>
        /// MapActivity has its own menu with different items.
        /// </summary>
        static readonly string[] MapMenu =
            { "Home", "Who Tracked Me", "My Tracking Mobile", "Subscription", "Share App", "Contact Us", "Rate App", "Terms-Conditions", "About Us", "Logout" };

        /// <summary>How a person gets from Home to each screen.</summary>
        static readonly Dictionary<string, Action<Phone>> FromHome = new Dictionary<string, Action<Phone>>
        {
            ["HomePageActivity"] = p => { },
            ["NewHomeActivity"] = p => p.Tap("btnNotification"),
            ["NewWeAreTrackingActivity"] = p => p.Menu("Whom To Track"),
            ["WeTrackedByActivity"] = p => p.Menu("Who Tracked Me"),
            ["WeAreTrackingActivity"] = p => p.Menu("My Location"),
            ["ContactUsActivity"] = p => p.Menu("Contact Us"),
            ["TermsConditionActivity"] = p => p.Menu("Terms-Conditions"),
            ["MapActivity"] = p => { Screen.Start("MapActivity"); p.Idle(); },
        };

        /// <summary>
        /// Creates a started phone with a signed-up user, so the stored login leads Home on every
        /// later Start.
        /// </summary>
        static Phone SignedUp() => new Phone().Start().SignUp("Ann", "Lee", "9000000001", "pw");

        /// <summary>Starts the app again (the stored login leads Home) and goes to the screen.</summary>
        static Phone Open(Phone phone, string screen)
        {
            // Start runs on a phone that is already running. The Home check shows the stored login
            // took effect before the path is followed.
            phone.Start();
            Assert.Equal("HomePageActivity", phone.Top);
            FromHome[screen](phone);
            Assert.Equal(screen, phone.Top);
            return phone;
        }

        /// <summary>
        /// Single fails the test when the front screen holds no DrawerLayout or more than one.
        /// </summary>
        static DrawerLayout Drawer => Device.Top.ContentView.Descendants().OfType<DrawerLayout>().Single();

        /// <summary>Opens the drawer with the toolbar's home button and reads its items.</summary>
        static string[] DrawerItems(Phone phone)
        {
            // The toolbar's Up button opens the drawer, and Idle waits until it has opened before
            // the items are read.
            Screen.Up();
            phone.Idle();
            Assert.True(Drawer.IsOpen);
            return Drawer.Descendants().OfType<NavigationView>().Single().Menu.Items.Select(i => i.Title).ToArray();
        }

        // Each move is "item>Screen" (a new activity of that class comes to the front) or "item>=" (the screen stays, its drawer closed).
        [Theory]
        [InlineData("HomePageActivity", "Home>=|Who Tracked Me>WeTrackedByActivity|Whom To Track>NewWeAreTrackingActivity|My Location>WeAreTrackingActivity|Contact Us>ContactUsActivity|Terms-Conditions>TermsConditionActivity")]
        [InlineData("NewWeAreTrackingActivity", "Whom To Track>=|Who Tracked Me>WeTrackedByActivity|My Location>WeAreTrackingActivity|Home>HomePageActivity|Contact Us>ContactUsActivity|Terms-Conditions>TermsConditionActivity")]
        [InlineData("WeTrackedByActivity", "Who Tracked Me>=|Whom To Track>NewWeAreTrackingActivity|My Location>WeAreTrackingActivity|Home>HomePageActivity|Contact Us>ContactUsActivity|Terms-Conditions>TermsConditionActivity")]
        [InlineData("NewHomeActivity", "Who Tracked Me>WeTrackedByActivity|Whom To Track>NewWeAreTrackingActivity|My Location>WeAreTrackingActivity|Home>HomePageActivity|Contact Us>ContactUsActivity|Terms-Conditions>TermsConditionActivity")]
        [InlineData("WeAreTrackingActivity", "My Location>=|Who Tracked Me>WeTrackedByActivity|Whom To Track>NewWeAreTrackingActivity|Home>HomePageActivity|Contact Us>ContactUsActivity|Terms-Conditions>TermsConditionActivity")]
        [InlineData("ContactUsActivity", "Contact Us>=|Who Tracked Me>WeTrackedByActivity|Whom To Track>NewWeAreTrackingActivity|My Location>WeAreTrackingActivity|Home>HomePageActivity|Terms-Conditions>TermsConditionActivity")]
        [InlineData("TermsConditionActivity", "Terms-Conditions>=|Who Tracked Me>WeTrackedByActivity|Whom To Track>NewWeAreTrackingActivity|My Location>WeAreTrackingActivity|Home>HomePageActivity|Contact Us>ContactUsActivity")]
        [InlineData("MapActivity", "Rate App>=|Home>HomePageActivity|Who Tracked Me>HomePageActivity|My Tracking Mobile>HomePageActivity|Subscription>HomePageActivity|About Us>HomePageActivity")]
        public void DrawerHoldsTheScreensMenuAndEachItemGoesWhereItsCodeSays(string screen, string moves)
        {
            using var phone = SignedUp();
            Open(phone, screen);
            // Only MapActivity expects MapMenu.
            Assert.Equal(screen == "MapActivity" ? MapMenu : DrawerMenu, DrawerItems(phone));
            // "Home>=" splits into ["Home", "="], and "Who Tracked Me>WeTrackedByActivity" splits
            // into the item and the class expected in front.
            foreach (var move in moves.Split('|').Select(m => m.Split('>')))
            {
                // A move that leaves the screen means the screen must be opened again before the
                // next move; the first move starts there already.
                if (phone.Top != screen) Open(phone, screen);
                var before = Device.Top;
                phone.Menu(move[0]);
                if (move[1] == "=")
                {
                    // For "=", the same instance stays in front and its drawer must end up closed.
                    Assert.Same(before, Device.Top);
                    Assert.False(Drawer.IsOpen, move[0] + " leaves the drawer open");
                }
                else
                {
                    Assert.Equal(move[1], phone.Top);
                    // Otherwise the class name must match and the instance must be new, even when
                    // it has the same class as before, as with Map's items that go to Home.
                    Assert.NotSame(before, Device.Top);
                }
            }
        }

        [Fact]
        public void ShareAppAndRateAppHandTheStoreLinkToOtherAppsFromEveryScreen()
        {
            using var phone = SignedUp();
            // MapActivity is skipped because its menu has no Share App entry.
            foreach (var screen in FromHome.Keys.Where(s => s != "MapActivity"))
            {
                Open(phone, screen);
                // Clearing first limits the assertions to this screen's two intents.
                Device.HandedOn.Clear();
                phone.Menu("Share App").Menu("Rate App");
                // Both intents go to other apps, so the screen stays in front.
                Assert.Equal(screen, phone.Top);
                // Assert.Collection requires exactly two intents, in this order.
                Assert.Collection(Device.HandedOn,
                    share =>
                    {
                        Assert.Equal(Intent.ActionSend, share.Action);
                        Assert.Equal("text/plain", share.Type);
                        Assert.Equal(StoreLink, share.GetStringExtra(Intent.ExtraText));
                    },
                    rate =>
                    {
                        // no app here opens market: links, so the web store page is opened
                        Assert.Equal(Intent.ActionView, rate.Action);
                        Assert.Equal(StoreLink, rate.Data.ToString());
                    });
            }
        }

        [Theory]
        [InlineData("NewWeAreTrackingActivity")]
        [InlineData("WeTrackedByActivity")]
        [InlineData("NewHomeActivity")]
        [InlineData("WeAreTrackingActivity")]
        [InlineData("ContactUsActivity")]
        [InlineData("TermsConditionActivity")]
        public void BellOpensNotificationsAndBackGoesHome(string screen)
        {
            using var phone = SignedUp();
            Open(phone, screen).Tap("btnNotification");
            Assert.Equal("NewHomeActivity", phone.Top);

            Open(phone, screen).Back();
            // After Back, the whole activity stack is one HomePageActivity, so the screen did not
            // leave a second Home or itself behind.
            Assert.Equal(new[] { "HomePageActivity" }, Device.Activities.Select(a => a.GetType().Name));
        }

        [Fact]
        public void HomeBellOpensNotificationsAndBackAsksBeforeEndingTheApp()
        {
            using var phone = SignedUp().Tap("btnNotification");
            Assert.Equal("NewHomeActivity", phone.Top);
            // Back from notifications returns to the Home below it. Back on Home then raises the
            // same close dialog as the login screen.
            phone.Back();
            Assert.Equal("HomePageActivity", phone.Top);

            phone.Back();
            Assert.Equal("Are You Sure to Close App.", phone.Dialog);
            phone.Button("No");
            Assert.Null(phone.Dialog);
            Assert.Equal("HomePageActivity", phone.Top);

            phone.Back().Button("Yes");
            Assert.True(Device.ProcessEnded);
        }

        [Theory]
        [InlineData("HomePageActivity")]
        [InlineData("NewWeAreTrackingActivity")]
        [InlineData("WeTrackedByActivity")]
        [InlineData("NewHomeActivity")]
        [InlineData("WeAreTrackingActivity")]
        [InlineData("ContactUsActivity")]
        [InlineData("TermsConditionActivity")]
        [InlineData("MapActivity")]
        public void LogoutShowsTheLoginScreenAndARestartStaysThere(string screen)
        {
            using var phone = SignedUp();
            // Logout from any screen, including MapActivity, shows the login form.
            Open(phone, screen).Menu("Logout");
            Assert.Equal("MainActivity", phone.Top);
            Assert.True(phone.Shown("LoginBtnSubmit"));

            // A restart stays on the login screen, so Logout removed the stored login.
            phone.Start();
            Assert.Equal("MainActivity", phone.Top);
            Assert.True(phone.Shown("LoginBtnSubmit"));
        }

        [Fact]
        public void SubscriptionTileOpensTheSubscriptionScreenEachTime()
        {
            using var phone = SignedUp().Tap("HomeSubscriptionLayout");
            Assert.Equal("SubscriptionActivity", phone.Top);
            // After Back, tapping the tile again opens a fresh Subscription screen.
            phone.Back().Tap("HomeSubscriptionLayout");
            Assert.Equal("SubscriptionActivity", phone.Top);
        }

        [Fact]
        public void MapScreenDrawsTheStoredLocationsAsARouteEvery20Seconds()
        {
            // The phone is created but not started, so the database rows exist before the app
            // first runs.
            using var phone = new Phone();
            string db = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "cart1.db3");
            using (var conn = new SQLite.SQLiteConnection(db))
            {
                conn.CreateTable<LocationModels>();
                // The model stores latitude and longitude as strings, which the map reads as the
                // two points.
                conn.Insert(new LocationModels { latitude = "30.1", longitude = "77.2" });
                conn.Insert(new LocationModels { latitude = "30.2", longitude = "77.3" });
            }
            phone.Start();
            Screen.Start("MapActivity");
            phone.Idle();
            Assert.Equal("MapActivity", phone.Top);
            Assert.True(phone.Shown("MYMAP"));
            var map = ((MapFragment)Screen.Find<FragmentView>("MYMAP").Fragment).Map;
            // No route is drawn before the first 20-second tick.
            Assert.Empty(map.Polylines);

            phone.Wait(20);
            // After one tick there is a single polyline through the rows in insertion order, plus
            // one marker titled "You Are Here".
            var route = Assert.Single(map.Polylines);
            Assert.Equal(new[] { (30.1, 77.2), (30.2, 77.3) }, route.Points.Select(p => (p.Latitude, p.Longitude)));
            Assert.Equal("You Are Here", Assert.Single(map.Markers).Title);
        }

        [Fact]
        public void CurrentActivityIsTheOneInFrontAfterEachStartAndResume()
        {
            using var phone = new Phone().Start();
            // After Start, after sign-up, after opening MapActivity and after Back, the plugin's
            // current activity is the same instance as the front one.
            Assert.Same(Device.Top, CrossCurrentActivity.Current.Activity);
            phone.SignUp("Ann", "Lee", "9000000001", "pw");
            var home = Device.Top;
            Assert.Same(home, CrossCurrentActivity.Current.Activity);

            Screen.Start("MapActivity");
            phone.Idle();
            Assert.Equal("MapActivity", phone.Top);
            Assert.Same(Device.Top, CrossCurrentActivity.Current.Activity);

            phone.Back();
            Assert.Same(home, Device.Top);
            Assert.Same(home, CrossCurrentActivity.Current.Activity);
        }
    }
}
