/*
 * Drives the tracking screens of the app through an AndroidHost Phone and checks both the screen
 * and phone.Store after each step. Users and TrackedBy build the starting state through the app
 * itself: they sign people up, log them in and out on one phone, and have requests accepted in
 * Notifications. Ask sends raw queries straight to phone.Server and plays the part of another
 * user's phone acting while a screen stays open. Id looks a user's ID up in the Store, so it only
 * works after that user has signed up. Cell and Column read ListView rows on Device.Ui, so tests
 * can compare what is shown with what is stored.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidHost;
using WebApi;
using Xunit;

namespace Tracking.Tests
{
    /// <summary>
    /// Tracking between users: Whom To Track, Notifications, Who Tracked Me. The users share one
    /// phone by logging out and in; what another user does while a screen is open comes from that user's own phone,
    /// i.e. the request that user's app sends to the same web API.
    /// </summary>
    public class TrackingTests
    {
        /// <summary>
        /// Mobiles of the four users. Names gives each a first and last name, which the setup
        /// helpers split on the space for sign-up.
        /// </summary>
        const string Ann = "9000000001", Bob = "9000000002", Cat = "9000000003", Dan = "9000000004";
        static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            [Ann] = "Ann Lee", [Bob] = "Bob Ray", [Cat] = "Cat Fox", [Dan] = "Dan Roe",
        };
        const string Password = "pw";
        /// <summary>
        /// Ids of the ListViews on Whom To Track, Notifications and Who Tracked Me, as passed to
        /// Column, Cell and Row.
        /// </summary>
        const string Requests = "WeAreTrackingMobileList", Notices = "NotificationListItems", Trackers = "weTrackingRequestlist";

        [Fact]
        public void WhomToTrackAddWalksEmptyUnregisteredRequestedAndAlreadyAdded()
        {
            // Bob signs up first so that Ann, signed up last, is left on Home and has a registered
            // user to ask for.
            using var phone = Users(Bob, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Assert.Equal("NewWeAreTrackingActivity", phone.Top);

            phone.Tap("layoutShowOnly").Tap("btnOTPSend");
            Assert.Equal("Enter Mobile Number.", Screen.Find<TextView>("txtWhomAddMobileNumber").Error);

            // No user has signed up with 9000000009, so the app offers to share itself instead of
            // storing a request.
            phone.Type("txtWhomAddMobileNumber", "9000000009").Tap("btnOTPSend");
            Assert.Equal("User Not Registered with 9000000009 , Please Share App.", phone.Dialog);
            phone.Button("Share App");
            var shared = Assert.Single(Device.HandedOn);
            Assert.Equal((Intent.ActionSend, "text/plain"), (shared.Action, shared.Type));
            Assert.Empty(phone.Store.TrackingRequests);

            // A new request has Ann as P_UserID, Bob as C_UserID and IsAuthorized null. Until it
            // is authorized the row reads Waiting Approval and its LINCALL view is disabled.
            phone.Type("txtWhomAddMobileNumber", Bob).Tap("btnOTPSend");
            Assert.Equal(new[] { "Bob Ray" }, Column(Requests, "txtName"));
            Assert.Equal(new[] { Bob }, Column(Requests, "txtMobile"));
            Assert.Equal(new[] { "Waiting Approval" }, Column(Requests, "txtbutton"));
            Assert.False(Cell(Requests, 0, "LINCALL").Enabled);
            var request = Assert.Single(phone.Store.TrackingRequests);
            Assert.Equal((Id(phone, Ann), Id(phone, Bob), (bool?)null), (request.P_UserID, request.C_UserID, request.IsAuthorized));
            // The same request also leaves one unread notification for Bob on the web API.
            Assert.Equal("1", Ask(phone, "NotificationCnt=1&UserID=" + Id(phone, Bob)));

            // A repeated number is refused with a dialog before anything is stored, so there is
            // still one request and one message.
            phone.Type("txtWhomAddMobileNumber", Bob).Tap("btnOTPSend");
            Assert.Equal(Bob + "  This Mobile Already Added.", phone.Dialog);
            phone.Button("OK");
            Assert.Single(phone.Store.TrackingRequests);
            Assert.Single(phone.Store.Messages);
        }

        [Fact]
        public void WhomToTrackDeleteAsksThenEndsOnlyThatRequest()
        {
            using var phone = Users(Bob, Cat, Ann);
            phone.Menu("Whom To Track");
            Assert.Equal("NewWeAreTrackingActivity", phone.Top);
            Add(phone, Bob, Cat);
            Assert.Equal(new[] { "Bob Ray", "Cat Fox" }, Column(Requests, "txtName"));

            // Delete asks first; answering No must leave both stored requests untouched.
            phone.Row(Requests, 0, "buttondelete");
            Assert.Equal("Are You sure want to delete ?", phone.Dialog);
            phone.Button("No");
            Assert.Equal(2, phone.Store.TrackingRequests.Count);

            // Yes removes only row 0, Bob's request. Cat's request stays and the list reloads to
            // one row.
            phone.Row(Requests, 0, "buttondelete").Button("Yes");
            var left = Assert.Single(phone.Store.TrackingRequests);
            Assert.Equal((Id(phone, Ann), Id(phone, Cat)), (left.P_UserID, left.C_UserID));
            Assert.Equal(new[] { "Cat Fox" }, Column(Requests, "txtName"));

            phone.Row(Requests, 0, "buttondelete").Button("Yes");
            Assert.Empty(phone.Store.TrackingRequests);
            Assert.Empty(Column(Requests, "txtName"));
        }

        [Fact]
        public void WhomToTrackRefreshAndFiftySecondTimerReloadTheList()
        {
            using var phone = Users(Bob, Cat, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Add(phone, Bob, Cat);
            Assert.Equal(new[] { "Waiting Approval", "Waiting Approval" }, Column(Requests, "txtbutton"));

            // Accepts acts as Bob's phone authorizing Ann. Only a refresh shows it: row 0 then
            // reads View Location with LINCALL enabled.
            Accepts(phone, Bob, Ann);
            phone.Tap("btnrefersh");
            Assert.Equal(new[] { "View Location", "Waiting Approval" }, Column(Requests, "txtbutton"));
            Assert.True(Cell(Requests, 0, "LINCALL").Enabled);

            Accepts(phone, Cat, Ann);
            // Clearing first means the notification checked below must come from the 50-second
            // tick. That tick reloads both rows and also updates the notification count.
            Device.Notifications.Clear();
            phone.Wait(50);
            Assert.Equal(new[] { "View Location", "View Location" }, Column(Requests, "txtbutton"));
            Assert.Equal("2", phone.Text("btnNotification"));
            Assert.Contains("Request / Are You accept Request.", Device.Notifications);
        }

        [Fact]
        public void RequestIsNotifiedReadAndAcceptedThenRequesterViewsLocation()
        {
            using var phone = Users(Bob, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Add(phone, Bob);
            SwitchTo(phone, Bob);

            // Twenty-five seconds on Home is enough for Bob's notification count and a device
            // notification to show the request.
            phone.Wait(25);
            Assert.Equal("1", phone.Text("btnNotification"));
            Assert.Contains("Request / Are You accept Request.", Device.Notifications);

            // Opening Notifications marks every stored message read, so the server's unread count
            // drops to 0.
            phone.Tap("btnNotification");
            Assert.Equal("NewHomeActivity", phone.Top);
            Assert.All(phone.Store.Messages, m => Assert.True(m.IsRead));
            Assert.Equal("0", Ask(phone, "NotificationCnt=1&UserID=" + Id(phone, Bob)));
            Assert.Equal(new[] { "Ann Lee" }, Column(Notices, "SenderName"));
            Assert.Equal(new[] { Ann }, Column(Notices, "SenderMobile"));
            Assert.True(Cell(Notices, 0, "cancel").IsShown);

            // Accepting sets IsAuthorized to true. Bob's Who Tracked Me then lists Ann, and Ann's
            // View Location opens her tracking screen titled with Bob's name.
            phone.Row(Notices, 0, "AcceptBtn");
            Assert.True(Assert.Single(phone.Store.TrackingRequests).IsAuthorized);
            phone.Menu("Who Tracked Me");
            Assert.Equal("WeTrackedByActivity", phone.Top);
            Assert.Equal(new[] { "Ann Lee" }, Column(Trackers, "txtName"));
            Assert.Equal(new[] { Ann }, Column(Trackers, "txtMobile"));

            SwitchTo(phone, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Assert.Equal(new[] { "View Location" }, Column(Requests, "txtbutton"));
            phone.Row(Requests, 0, "LINCALL");
            Assert.Equal("WeAreTrackingActivity", phone.Top);
            Assert.Equal("Bob Ray", phone.Text("myEditText"));
        }

        [Fact]
        public void RejectKeepsRequesterWaiting()
        {
            using var phone = Users(Bob, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Add(phone, Bob);
            SwitchTo(phone, Bob);

            // Rejecting stores false rather than null. To Ann the row still looks like an
            // unanswered request: Waiting Approval, with LINCALL disabled.
            phone.Tap("btnNotification").Row(Notices, 0, "cancel");
            Assert.False(Assert.Single(phone.Store.TrackingRequests).IsAuthorized);

            SwitchTo(phone, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Assert.Equal(new[] { "Waiting Approval" }, Column(Requests, "txtbutton"));
            Assert.False(Cell(Requests, 0, "LINCALL").Enabled);
        }

        [Fact]
        public void WhoTrackedMeDeleteAsksThenRemovesOnlyThatTracker()
        {
            // Bob starts on Home, tracked by Ann and Cat, and both requests are already accepted.
            using var phone = TrackedBy(Bob, Ann, Cat);
            phone.Tap("HomeWeAreTrackingLayout");
            Assert.Equal("WeTrackedByActivity", phone.Top);
            Assert.Equal(new[] { "Ann Lee", "Cat Fox" }, Column(Trackers, "txtName"));

            phone.Row(Trackers, 0, "menuDelete");
            Assert.Equal("Are You sure want to delete ?", phone.Dialog);
            phone.Button("No");
            Assert.Equal(2, phone.Store.TrackingRequests.Count);

            phone.Row(Trackers, 0, "menuDelete").Button("Yes");
            // After the delete, the API lists nothing that Ann tracks, so the link is ended on the
            // server and not only on the screen.
            Assert.Equal("[]", Ask(phone, "WeAreTracking=1&Userid=" + Id(phone, Ann)));
            Assert.Equal(Id(phone, Cat), Assert.Single(phone.Store.TrackingRequests).P_UserID);
            Assert.Equal(new[] { "Cat Fox" }, Column(Trackers, "txtName"));

            phone.Row(Trackers, 0, "menuDelete").Button("Yes");
            Assert.Empty(phone.Store.TrackingRequests);
            Assert.Empty(Column(Trackers, "txtName"));
            // The loader is hidden once the last delete leaves the list empty.
            Assert.False(phone.Shown("loading"));
        }

        [Fact]
        public void WhoTrackedMeRefreshAndSixtySecondTimerReloadTheList()
        {
            using var phone = TrackedBy(Bob, Ann, Cat, Dan);
            phone.Menu("Who Tracked Me");
            Assert.Equal(new[] { "Ann Lee", "Cat Fox", "Dan Roe" }, Column(Trackers, "txtName"));

            // StopsTracking acts as Ann's phone dropping Bob. The fab reloads the list without
            // her.
            StopsTracking(phone, Ann, Bob);
            phone.Tap("fab");
            Assert.Equal(new[] { "Cat Fox", "Dan Roe" }, Column(Trackers, "txtName"));

            StopsTracking(phone, Dan, Bob);
            // After Dan stops and Ann asks again, the 60-second tick leaves only Cat. Ann's new
            // request is unauthorized, so it appears as a notification rather than in the list.
            AsksToTrack(phone, Ann, Bob);
            Device.Notifications.Clear();
            phone.Wait(60);
            Assert.Equal(new[] { "Cat Fox" }, Column(Trackers, "txtName"));
            Assert.Equal("1", phone.Text("btnNotification"));
            Assert.Contains("Request / Are You accept Request.", Device.Notifications);
        }

        [Fact]
        public void TrackingScreensStayOpenWithoutNetworkAndKeepWhatTheyShow()
        {
            using var phone = Users(Bob, Ann);
            phone.Tap("HomeWeAreTrackedByLayout");
            Add(phone, Bob);

            // With the network off, refresh, the timer, delete and add all leave the screen open.
            // The list still shows Bob and no loader is left showing.
            Device.NetworkOn = false;
            phone.Tap("btnrefersh").Wait(50);
            phone.Row(Requests, 0, "buttondelete").Button("Yes");
            phone.Type("txtWhomAddMobileNumber", Cat).Tap("btnOTPSend");
            Assert.Equal("NewWeAreTrackingActivity", phone.Top);
            Assert.Equal(new[] { "Bob Ray" }, Column(Requests, "txtName"));
            Assert.False(phone.Shown("Trackingloading"));
            Device.NetworkOn = true;

            SwitchTo(phone, Bob);
            phone.Tap("btnNotification");
            // The network is cut only after Notifications has loaded, so only the accept fails and
            // the request stays unanswered.
            Device.NetworkOn = false;
            phone.Row(Notices, 0, "AcceptBtn");
            Assert.Equal("NewHomeActivity", phone.Top);
            Assert.False(phone.Shown("loading"));
            Assert.Null(Assert.Single(phone.Store.TrackingRequests).IsAuthorized);

            phone.Tap("btnNotification").Menu("Who Tracked Me");
            phone.Tap("fab").Wait(60);
            Assert.Equal("WeTrackedByActivity", phone.Top);
        }

        [Fact]
        public void WhomToTrackAndWhoTrackedMeStopTheirTimersWhenLeft()
        {
            using var phone = Users(Bob, Ann);
            // Bob's pending request for Ann means any timer still running after its screen is left
            // would raise a notification. Each wait below must therefore raise none.
            AsksToTrack(phone, Bob, Ann);

            phone.Tap("HomeWeAreTrackedByLayout").Menu("Contact Us");
            Assert.Equal("ContactUsActivity", phone.Top);
            Device.Notifications.Clear();
            phone.Wait(50);
            Assert.Empty(Device.Notifications);

            phone.Menu("Home").Tap("HomeWeAreTrackingLayout").Menu("Terms-Conditions");
            Assert.Equal("TermsConditionActivity", phone.Top);
            Device.Notifications.Clear();
            phone.Wait(60);
            Assert.Empty(Device.Notifications);
        }

        // ---- setup through the app

        /// <summary>Signs each user up in turn on one phone, logging out all but the last, who is left on Home.</summary>
        static Phone Users(params string[] mobiles)
        {
            var phone = new Phone().Start();
            foreach (var mobile in mobiles)
            {
                // After Start the top screen is MainActivity, so the first user signs up directly.
                // Every later user needs the previous one logged out first.
                if (phone.Top != "MainActivity") LogOut(phone);
                var name = Names[mobile].Split(' ');
                phone.SignUp(name[0], name[1], mobile, Password);
                Assert.Equal("HomePageActivity", phone.Top);
            }
            return phone;
        }

        /// <summary>Each tracker asks to track the tracked user, who then accepts them all in Notifications and goes Home.</summary>
        static Phone TrackedBy(string tracked, params string[] trackers)
        {
            // Signs up the tracked user, then each tracker in turn, each sending a request from
            // Whom To Track.
            var phone = Users(tracked);
            foreach (var tracker in trackers)
            {
                LogOut(phone);
                var name = Names[tracker].Split(' ');
                phone.SignUp(name[0], name[1], tracker, Password).Tap("HomeWeAreTrackedByLayout");
                Add(phone, tracked);
            }
            SwitchTo(phone, tracked);
            phone.Tap("btnNotification");
            foreach (var tracker in trackers)
            {
                // Notifications shows NewAdapterView rows while the user has no tracker, then NotificationCustomizeCardLayout rows.
                var names = Column(Notices, "SenderName").Concat(Column(Notices, "txtSenderName")).ToList();
                int row = names.IndexOf(Names[tracker]);
                // Cell returns null when the row lacks the id, which tells which layout's accept
                // button to tap.
                phone.Row(Notices, row, Cell(Notices, row, "AcceptBtn") != null ? "AcceptBtn" : "btnSendInviteRequest");
            }
            Assert.All(phone.Store.TrackingRequests, r => Assert.True(r.IsAuthorized));
            // Leaves the tracked user on Home, which the tests below start from.
            return phone.Menu("Home");
        }

        /// <summary>On Whom To Track: opens the add-number form and sends a request to each mobile.</summary>
        static void Add(Phone phone, params string[] mobiles)
        {
            // The form is opened only when its number field isn't shown, so Add can run again on a
            // screen where it is already open.
            if (!phone.Shown("txtWhomAddMobileNumber")) phone.Tap("layoutShowOnly");
            foreach (var mobile in mobiles)
                phone.Type("txtWhomAddMobileNumber", mobile).Tap("btnOTPSend");
        }

        /// <summary>Goes Home from the drawer, logs out and logs in as that user.</summary>
        static void SwitchTo(Phone phone, string mobile)
        {
            LogOut(phone).LogIn(mobile, Password);
            Assert.Equal("HomePageActivity", phone.Top);
        }

        /// <summary>
        /// Home is opened first because Logout is picked from the drawer there. The phone is
        /// returned so a login can be chained.
        /// </summary>
        static Phone LogOut(Phone phone) => phone.Menu("Home").Menu("Logout");

        // ---- what other users' phones send to the same web API meanwhile

        static void Accepts(Phone phone, string tracked, string tracker) =>
            Assert.Equal("1", Ask(phone, "Authorization=1&P_UserID=" + Id(phone, tracker) + "&C_UserID=" + Id(phone, tracked) + "&IsAuthorized=1"));

        /// <summary>
        /// Sends the same kind of request the add form would, from the tracker's ID to the tracked
        /// user's mobile. The answer is ignored.
        /// </summary>
        static void AsksToTrack(Phone phone, string tracker, string tracked) =>
            Ask(phone, "Request=1&P_UserID=" + Id(phone, tracker) + "&Mobile=" + tracked);

        /// <summary>
        /// mode=D with UserType=tr drops the tracker's link to that mobile, which later list
        /// reloads reflect.
        /// </summary>
        static void StopsTracking(Phone phone, string tracker, string tracked) =>
            Ask(phone, "mode=D&UserType=tr&UserID=" + Id(phone, tracker) + "&Mobile=" + tracked);

        /// <summary>
        /// Query wraps the raw query string, and the server's answer comes back as text.
        /// </summary>
        static string Ask(Phone phone, string query) => phone.Server.Answer(new Query(query));

        static int Id(Phone phone, string mobile)
        {
            // Reads under a lock on phone.Store. The user must already have signed up, because the
            // ID is taken from the Store.
            lock (phone.Store) return phone.Store.UserByMobile(mobile).UserID;
        }

        // ---- reading list rows

        static View Cell(string list, int row, string id)
        {
            View found = null;
            // Runs on the UI thread. A missing row or view gives null rather than throwing, and
            // TrackedBy relies on that.
            Device.Ui.Invoke(() => found = Screen.Find<ListView>(list).Children.ElementAtOrDefault(row)?.FindViewById<View>(AndroidHost.Resources.IdOf(id)));
            return found;
        }

        /// <summary>The text of view id in each row of the list (rows without it are left out).</summary>
        static List<string> Column(string list, string id)
        {
            // Filled on the UI thread before returning, so an empty list means no row carried that
            // id.
            var texts = new List<string>();
            Device.Ui.Invoke(() =>
            {
                foreach (var row in Screen.Find<ListView>(list).Children)
                    if (row.FindViewById<TextView>(AndroidHost.Resources.IdOf(id)) is TextView text) texts.Add(text.Text);
            });
            return texts;
        }
    }
}
