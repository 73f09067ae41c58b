/*
 * Checks how locations flow: Home's timed uploads, the My Location map, a tracked user's map with
 * its route modes and auto refresh, the date range picker, and the path taken at SDK 22. Positions
 * go in through Phone.Gps and time moves through Phone.Wait. Results are read from the server
 * store's Locations under its lock, and from the GoogleMap inside the "map" fragment. Points are
 * compared as invariant-culture "lat, lng" strings from At, and a route is every polyline point
 * joined by " -> ". ViewTrackedUser builds the shared two-user scenario that several tests start
 * from.
 */
using System.Globalization;
using Android.Gms.Maps;
using AndroidHost;
using Xunit;

namespace Tracking.Tests
{
    /// <summary>Locations: Home's upload, My Location, a tracked user's map and route, the Android 5 GPS services.</summary>
    public class LocationTests
    {
        // Home clears the temp folder after its third upload, so each Home here uploads at most twice.
        const double Lat1 = 30.1290, Lng1 = 77.2674; // Yamunanagar
        /// <summary>
        /// Further distinct points, so each assertion can tell which upload or point it sees.
        /// </summary>
        const double Lat2 = 30.2000, Lng2 = 77.3000;
        const double Lat3 = 30.3000, Lng3 = 77.4000;

        [Fact]
        public void HomeUploadsTheFixEvery25Seconds()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "pw");
            // No position has been given yet, so a full 25-second period uploads nothing.
            phone.Wait(25);
            Assert.Empty(Locations(phone));

            // One position followed by one period gives exactly one stored row.
            phone.Gps(Lat1, Lng1).Wait(25);

            var stored = Assert.Single(Locations(phone));
            // The row carries the id the server gave the signed-up mobile.
            Assert.Equal(UserId(phone, "9000000001"), stored.UserID);
            Assert.Equal((Lat1, Lng1), (stored.Latitude, stored.Longitude));

            // Whom To Track's Back starts a new Home, which listens to the geolocator already started.
            phone.Tap("HomeWeAreTrackedByLayout").Back().Gps(Lat2, Lng2).Wait(25);
            Assert.Equal("HomePageActivity", phone.Top);
            // Last is used because the first upload is still in the store.
            stored = Locations(phone).Last();
            Assert.Equal((Lat2, Lng2), (stored.Latitude, stored.Longitude));
        }

        [Fact]
        public void MyLocationShowsMarkerAtOwnFixAndBellOpensNotifications()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "pw").Gps(Lat1, Lng1);

            phone.Tap("HomeCurrentLocationLayout");

            Assert.Equal("WeAreTrackingActivity", phone.Top);
            // There is exactly one marker, and both it and the camera target sit at the phone's
            // own position.
            var marker = Assert.Single(Map().Markers);
            Assert.Equal(At(Lat1, Lng1), At(marker.Position));
            Assert.Equal(At(Lat1, Lng1), At(Map().CameraPosition.Target));

            phone.Tap("btnNotification");
            Assert.Equal("NewHomeActivity", phone.Top);
        }

        [Fact]
        public void ViewLocationShowsTrackedUsersLatestUploadWithTheirName()
        {
            using var phone = ViewTrackedUser();

            Assert.Equal("WeAreTrackingActivity", phone.Top);
            // myEditText shows the tracked user's first and last names joined by a space.
            Assert.Equal("Bob Ray", phone.Text("myEditText"));
            // The marker and the one-point route use the later of the two uploads.
            Assert.Equal(At(Lat2, Lng2), At(Assert.Single(Map().Markers).Position));
            Assert.Equal(At(Lat2, Lng2), Route());
        }

        [Fact]
        public void LocationWithRouteThenCurrentLocationLeavesTheMarkerAlone()
        {
            using var phone = ViewTrackedUser();

            // The route mode draws every upload of that user in upload order.
            phone.Check("radioLocationPath");
            Assert.Equal(At(Lat1, Lng1) + " -> " + At(Lat2, Lng2), Route());

            // Going back to the current mode cuts the route to one point and leaves a single
            // marker, not a second one.
            phone.Check("radioCurrent");
            Assert.Equal(At(Lat2, Lng2), Route());
            Assert.Equal(At(Lat2, Lng2), At(Assert.Single(Map().Markers).Position));
        }

        [Fact]
        public void AutoRefreshRedrawsTheRouteOnceAndStopsWhenUnchecked()
        {
            using var phone = ViewTrackedUser().Check("radioLocationPath").Check("chkRefresh");
            // This point is added on the server only, so it can appear on the map only through a
            // refresh.
            Uploaded(phone, "9000000002", Lat3, Lng3, DateTime.Now);

            // Thirty seconds cover one refresh, after which the route shows all three points in
            // order.
            phone.Wait(30);
            string route = At(Lat1, Lng1) + " -> " + At(Lat2, Lng2) + " -> " + At(Lat3, Lng3);
            Assert.Equal(route, Route());

            // Check toggles the box, so a second Check clears it. A point added afterwards stays
            // off the map after another 30 seconds.
            phone.Check("chkRefresh");
            Uploaded(phone, "9000000002", 30.4, 77.5, DateTime.Now);
            phone.Wait(30);
            Assert.Equal(route, Route());
        }

        [Fact]
        public void TrackedUsersMapNotifiesStaysOpenWithoutNetworkAndItsTimerStopsOnBack()
        {
            using var phone = ViewTrackedUser().Check("chkRefresh");
            // Sends the server a Request query that names the tracked user's id and the viewer's
            // mobile, as another phone would. The refreshing map then raises a notification within
            // 60 seconds.
            phone.Server.Answer(new WebApi.Query("Request=1&P_UserID=" + UserId(phone, "9000000002") + "&Mobile=9000000001"));
            phone.Wait(60);
            Assert.Contains("Request / Are You accept Request.", Device.Notifications);

            // Ticks that run while offline keep the map open. Switching mode at that point still
            // works.
            Device.NetworkOn = false;
            phone.Wait(60).Check("radioLocationPath");
            Assert.Equal("WeAreTrackingActivity", phone.Top);
            Device.NetworkOn = true;

            phone.Back();
            Assert.Equal("WeTrackedByActivity", phone.Top);
            // After Back, the upload count stays the same over 60 seconds, so nothing left running
            // keeps adding rows.
            int uploaded = Locations(phone).Count;
            phone.Wait(60);
            Assert.Equal(uploaded, Locations(phone).Count);
        }

        [Fact]
        public void DatePickerSetsFromAndToAndViewShowsTheRouteBetweenThem()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "pw");
            DateTime today = DateTime.Today;
            // One row falls outside the range picked below, and two fall on the same day inside
            // it. The GPS position is never uploaded because no time passes.
            Uploaded(phone, "9000000001", 30.0, 77.0, today.AddDays(-5).AddHours(9));
            Uploaded(phone, "9000000001", Lat1, Lng1, today.AddDays(-2).AddHours(9));
            Uploaded(phone, "9000000001", Lat2, Lng2, today.AddDays(-2).AddHours(18));
            phone.Gps(Lat3, Lng3).Tap("HomeCurrentLocationLayout");

            // Each date button opens a calendar dialog. Pick sets the day, and btnToday confirms
            // it.
            phone.Tap("btn_from_date");
            Pick(phone, today.AddDays(-3)).Tap("btnToday");
            phone.Tap("btn_to_date");
            Pick(phone, today.AddDays(-1)).Tap("btnToday");
            // Day writes month, day and year without padding, joined by hyphens, which is how the
            // buttons show the picked days.
            Assert.Equal(Day(today.AddDays(-3)), phone.Text("btn_from_date"));
            Assert.Equal(Day(today.AddDays(-1)), phone.Text("btn_to_date"));

            phone.Tap("btnCurrentLocation");
            // From three days back to one day back, only the two rows from two days back qualify,
            // drawn in time order.
            Assert.Equal(At(Lat1, Lng1) + " -> " + At(Lat2, Lng2), Route());

            phone.Tap("btn_to_date");
            // Cancel closes the dialog and keeps the earlier to date.
            Pick(phone, today.AddDays(-9)).Tap("btnCancel");
            Assert.Null(Screen.OpenDialog);
            Assert.Equal(Day(today.AddDays(-1)), phone.Text("btn_to_date"));
        }

        [Fact]
        public void Android5HomeUploadsEachFixWithItsAddress()
        {
            // SDK 22 takes the path where each position is uploaded as it comes, with no wait.
            using var phone = new Phone(22).Start().SignUp("Ann", "Lee", "9000000001", "pw");

            phone.Gps(Lat1 + 0.001, Lng1 + 0.001);

            var stored = Assert.Single(Locations(phone));
            Assert.Equal((Lat1 + 0.001, Lng1 + 0.001), (stored.Latitude, stored.Longitude));
            // The stored Address holds the place name for the point, so the position went through
            // an address lookup before upload.
            Assert.Contains("Yamunanagar, Haryana", stored.Address);

            // Back from Whom To Track makes a new Home; the earlier one's GPS service stops with it.
            phone.Tap("HomeWeAreTrackedByLayout").Back().Gps(Lat2, Lng2);
            // Exactly two rows means the earlier Home's service stopped and sent no copy of the
            // second position.
            Assert.Equal(new[] { (Lat1 + 0.001, Lng1 + 0.001), (Lat2, Lng2) }, Locations(phone).Select(l => (l.Latitude, l.Longitude)).ToArray());
        }

        [Fact]
        public void Android5HomeAndMyLocationOpenWithLocationOff()
        {
            using var phone = new Phone(22).Start();
            // Location is switched off before Home first opens; Home still opens and shows its
            // warning.
            Device.LocationOn = false;
            phone.SignUp("Ann", "Lee", "9000000001", "pw");
            Assert.True(phone.Shown("HomeLocationError"));

            phone.Tap("HomeCurrentLocationLayout");
            Assert.Equal("WeAreTrackingActivity", phone.Top);
        }

        [Fact]
        public void Android5HomeKeepsFixesWithoutNetworkAndSendsThemWhenBack()
        {
            using var phone = new Phone(22).Start().SignUp("Ann", "Lee", "9000000001", "pw");
            // While offline, each position is kept on the phone, confirmed by a toast, and nothing
            // reaches the server.
            Device.NetworkOn = false;

            phone.Gps(Lat1, Lng1).Gps(Lat2, Lng2);
            Assert.Equal(2, Device.Toasts.Count(t => t == "Location Saved in Memory"));
            Assert.Empty(Locations(phone));

            Device.NetworkOn = true;
            // The next position that arrives online sends the two kept ones. The expected array
            // holds exactly those two, in order.
            phone.Gps(Lat3, Lng3);
            Assert.Equal(new[] { (Lat1, Lng1), (Lat2, Lng2) }, Locations(phone).Select(l => (l.Latitude, l.Longitude)).ToArray());
        }

        [Fact]
        public void Android5MyLocationMovesTheMarkerWithEachFix()
        {
            using var phone = new Phone(22).Start().SignUp("Ann", "Lee", "9000000001", "pw").Tap("HomeCurrentLocationLayout");

            phone.Gps(Lat1, Lng1);
            // Each new position moves the single marker, and the camera follows it.
            Assert.Equal(At(Lat1, Lng1), At(Assert.Single(Map().Markers).Position));

            phone.Gps(Lat2, Lng2);
            Assert.Equal(At(Lat2, Lng2), At(Assert.Single(Map().Markers).Position));
            Assert.Equal(At(Lat2, Lng2), At(Map().CameraPosition.Target));
        }

        /// <summary>
        /// Bob uploads two fixes from Home; Ann asks to track him and he accepts; Ann opens his View Location
        /// from Whom To Track.
        /// </summary>
        static Phone ViewTrackedUser()
        {
            // Bob's Home uploads twice through two 25-second waits, staying under Home's
            // third-upload limit. Ann sends a tracking request, Bob accepts it from his
            // notifications, and Ann opens Bob's row. Logout through the drawer separates the
            // users.
            var phone = new Phone().Start().SignUp("Bob", "Ray", "9000000002", "pb")
                .Gps(Lat1, Lng1).Wait(25).Gps(Lat2, Lng2).Wait(25)
                .Menu("Logout")
                .SignUp("Ann", "Lee", "9000000001", "pa")
                .Tap("HomeWeAreTrackedByLayout").Tap("btnAddNumberHeading").Type("txtWhomAddMobileNumber", "9000000002").Tap("btnOTPSend")
                .Menu("Logout")
                .LogIn("9000000002", "pb").Tap("btnNotification").Row("NotificationListItems", 0, "AcceptBtn")
                .Menu("Logout")
                .LogIn("9000000001", "pa").Tap("HomeWeAreTrackedByLayout").Row("WeAreTrackingMobileList", 0, "LINCALL");
            // Confirms that both of Bob's uploads reached the server before any test acts on them.
            Assert.Equal(2, Locations(phone).Count);
            return phone;
        }

        static Phone Pick(Phone phone, DateTime day)
        {
            // Sets the calendar's day and waits for idle; the caller decides whether to confirm or
            // cancel.
            Screen.Date("calendarViewPicker", day);
            return phone.Idle();
        }

        /// <summary>Arrangement: the server holds a location that user's phone uploaded at that time.</summary>
        static void Uploaded(Phone phone, string mobile, double latitude, double longitude, DateTime time)
        {
            // UserId takes the same lock again inside this one. Monitor locks are re-entrant, so
            // this does not deadlock.
            lock (phone.Store)
                phone.Store.Locations.Add(new WebApi.Location { UserID = UserId(phone, mobile), Latitude = latitude, Longitude = longitude, DateTime = time, Address = "" });
        }

        static List<WebApi.Location> Locations(Phone phone)
        {
            // Copies the list under the lock, so the caller can enumerate it while server threads
            // keep adding rows.
            lock (phone.Store) return phone.Store.Locations.ToList();
        }

        static int UserId(Phone phone, string mobile)
        {
            lock (phone.Store) return phone.Store.UserByMobile(mobile).UserID;
        }

        /// <summary>
        /// Reads the GoogleMap from the MapFragment inside the "map" fragment view of the front
        /// screen.
        /// </summary>
        static GoogleMap Map() => ((MapFragment)Screen.Find<Android.Views.FragmentView>("map").Fragment).Map;

        /// <summary>The map's route: the points of its polylines, in order.</summary>
        static string Route() => string.Join(" -> ", Map().Polylines.SelectMany(l => l.Points).Select(At));

        static string At(Android.Gms.Maps.Model.LatLng p) => At(p.Latitude, p.Longitude);

        /// <summary>
        /// The invariant culture always writes '.' as the decimal mark, so At(30.2, 77.3) gives
        /// "30.2, 77.3" on any host.
        /// </summary>
        static string At(double latitude, double longitude) =>
            latitude.ToString(CultureInfo.InvariantCulture) + ", " + longitude.ToString(CultureInfo.InvariantCulture);

        static string Day(DateTime day) => day.Month + "-" + day.Day + "-" + day.Year;
    }
}
