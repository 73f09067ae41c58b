/*
 * Drives the app's login screen, sign-up, log-in and Home through a Phone, and checks what the
 * screen shows against what the server and the app's database hold. Each test makes a fresh Phone
 * under using, so its process, server and data folder end with the test. Registered puts users
 * straight into the server's store under its lock. StoredLogins reads the app's own SQLite file,
 * and HomePageTexts queries the server directly. Device switches such as NetworkOn are set between
 * actions, and the app sees them at its next Start or action.
 */
using System.Text.Json;
using AndroidHost;
using WebApi;
using Xunit;

namespace Tracking.Tests
{
    /// <summary>The login screen's links, sign up, log in, and Home's texts and warnings.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Both failure cases in the log-in test compare against this one text, so a wrong password
        /// and an unknown mobile must produce the very same dialog.
        /// </summary>
        const string NotRegistered = "This Number is not reistered, Please Sign Up.";

        /// <summary>
        /// Returns the validation error set on a TextView. The null-conditional yields null when no
        /// view has that id, so a missing field fails the Assert.Equal instead of throwing.
        /// </summary>
        static string Error(string id) => Screen.Find<Android.Widget.TextView>(id)?.Error;

        /// <summary>
        /// Both forms live in MainActivity and are told apart by which submit button is visible.
        /// Requiring the other form's button to be hidden shows the forms were swapped, not both
        /// left visible.
        /// </summary>
        static bool LoginFormShown(Phone phone) => phone.Shown("LoginBtnSubmit") && !phone.Shown("hojblbtnSignUp");
        static bool SignUpFormShown(Phone phone) => phone.Shown("hojblbtnSignUp") && !phone.Shown("LoginBtnSubmit");

        /// <summary>A user the server already holds, as if registered earlier.</summary>
        static void Registered(Phone phone, string mobile, string password)
        {
            // The lock is needed because the server works on the store from its own threads.
            // UserID is Count + 1, so seeded users get 1, 2, … in the order they are added.
            lock (phone.Store)
                phone.Store.Users.Add(new User { UserID = phone.Store.Users.Count + 1, FirstName = "Ann", LastName = "Lee", Mobile = mobile, Password = password, AddedDate = DateTime.Now });
        }

        [Fact]
        public void LoginScreenLinksSwitchFormsAndForgotPasswordShowsOneTimePassword()
        {
            using var phone = new Phone().Start();
            phone.Tap("LoginTxtViewLinkSignUp");
            Assert.True(SignUpFormShown(phone));
            phone.Tap("SignUptxtTVLinkLogin");
            Assert.True(LoginFormShown(phone));

            // Before the tap the one-time password field is hidden. After it, that field replaces
            // the password field rather than sitting beside it.
            Assert.False(phone.Shown("LoginTxtOneTimePassword"));
            phone.Tap("txtForgetPassword");
            Assert.True(phone.Shown("LoginTxtOneTimePassword"));
            Assert.False(phone.Shown("LoginTxtPassword"));
        }

        [Fact]
        public void BackAsksBeforeClosingAndOnlyYesEndsTheApp()
        {
            using var phone = new Phone().Start();
            // On the login screen Back does not finish the activity. It raises a confirmation
            // dialog first.
            phone.Back();
            Assert.Equal("Are You Sure to Close App.", phone.Dialog);
            // "No" closes the dialog and leaves both the process and MainActivity in place.
            phone.Button("No");
            Assert.Null(phone.Dialog);
            Assert.False(Device.ProcessEnded);
            Assert.Equal("MainActivity", phone.Top);

            // Back returns the Phone, so Button answers the new dialog that Back raised.
            phone.Back().Button("Yes");
            Assert.True(Device.ProcessEnded);
        }

        [Fact]
        public void SignUpOpensHomeAndTheServerHoldsTheUser()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "secret");
            Assert.Equal("HomePageActivity", phone.Top);
            var user = Assert.Single(phone.Store.Users);
            Assert.Equal(("Ann", "Lee", "9000000001", "secret"), (user.FirstName, user.LastName, user.Mobile, user.Password));
            // Sign-up saves exactly one login row, and its Password column is left null.
            Assert.Null(Assert.Single(StoredLogins(phone)).Password);
        }

        [Fact]
        public void SignUpShowsTheErrorOfEachEmptyField()
        {
            using var phone = new Phone().Start().Tap("LoginTxtViewLinkSignUp");
            var fields = new[]
            {
                ("SignUpTxtFirstName", "Ann", "Enter First Name."),
                ("SignUpTxtLastName", "Lee", "Enter Last Name."),
                ("SignUpTxtMobileNumber", "9000000001", "Enter Mobile Number."),
                ("SignUpTxtPassword", "secret", "Enter Password."),
            };
            // Each pass leaves a different field empty and fills the other three, so each error
            // message is triggered on its own. For example, the second pass types "" into
            // SignUpTxtLastName and expects "Enter Last Name.".
            foreach (var (empty, _, message) in fields)
            {
                foreach (var (id, text, _) in fields) phone.Type(id, id == empty ? "" : text);
                phone.Tap("hojblbtnSignUp");
                Assert.Equal(message, Error(empty));
                Assert.Equal("MainActivity", phone.Top);
                Assert.True(SignUpFormShown(phone));
            }
            // None of the four attempts reached the server.
            Assert.Empty(phone.Store.Users);
        }

        [Fact]
        public void SignUpWithARegisteredMobileSaysSoAndLoginShowsTheLoginForm()
        {
            using var phone = new Phone().Start();
            Registered(phone, "9000000001", "secret");
            phone.SignUp("Bob", "Roe", "9000000001", "other");
            Assert.Equal("You Are Already Registered.", phone.Dialog);
            // The dialog's Login button brings back the login form on the same MainActivity.
            phone.Button("Login");
            Assert.Equal("MainActivity", phone.Top);
            Assert.True(LoginFormShown(phone));
            // The store still holds only the first user, with its first name unchanged, so a
            // duplicate mobile adds no one.
            Assert.Equal("Ann", Assert.Single(phone.Store.Users).FirstName);
        }

        [Fact]
        public void LogInOpensHomeAndKeepsTheLogin()
        {
            using var phone = new Phone().Start();
            Registered(phone, "9000000001", "secret");
            phone.LogIn("9000000001", "secret");
            Assert.Equal("HomePageActivity", phone.Top);
            var login = Assert.Single(StoredLogins(phone));
            Assert.Equal(("9000000001", null), (login.Mobile, login.Password));
            // Starting again on the same data folder goes straight to Home, because the kept login
            // row stands in for the login screen.
            phone.Start();
            Assert.Equal("HomePageActivity", phone.Top);
        }

        [Fact]
        public void LogInWithAWrongPasswordOrUnknownMobileSaysNotRegisteredAndSignUpShowsTheForm()
        {
            using var phone = new Phone().Start();
            Registered(phone, "9000000001", "secret");

            phone.LogIn("9000000001", "wrong");
            Assert.Equal(NotRegistered, phone.Dialog);
            // The dialog's Sign Up button switches the form in place.
            phone.Button("Sign Up");
            Assert.True(SignUpFormShown(phone));

            // The link brings the login form back before the second attempt, which uses a mobile
            // the store does not hold.
            phone.Tap("SignUptxtTVLinkLogin").LogIn("9000000002", "secret");
            Assert.Equal(NotRegistered, phone.Dialog);
            Assert.Equal("MainActivity", phone.Top);
        }

        [Fact]
        public void LogInRefusesEmptyFieldsAndNoNetwork()
        {
            using var phone = new Phone().Start();
            Registered(phone, "9000000001", "secret");

            // An empty mobile, and then an empty password, each set an error on their field and
            // open no dialog.
            phone.LogIn("", "secret");
            Assert.Equal("Enter Registered Mobile Number", Error("LoginTxtMobileNumber"));
            phone.LogIn("9000000001", "");
            Assert.Equal("Enter Password", Error("LoginTxtPassword"));
            Assert.Null(phone.Dialog);

            // The network check runs only once both fields are filled; OK returns to the login
            // form.
            Device.NetworkOn = false;
            phone.LogIn("9000000001", "secret");
            Assert.Equal("Turn On Your Internet Connection.", phone.Dialog);
            phone.Button("OK");
            Assert.Equal("MainActivity", phone.Top);
            Assert.True(phone.Shown("LoginBtnSubmit"));
        }

        [Fact]
        public void HomeShowsTheServersTileTexts()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "secret");
            var rows = HomePageTexts(phone);
            // The tiles take rows 0, 1, 2 and 4 of the server's answer, and no tile here uses row
            // 3. The tile name forms the view id, so "Fist" reads HomeTxtFistTitle and
            // HomeTxtFistDesc.
            var tiles = new[] { ("Fist", rows[0]), ("Second", rows[1]), ("Third", rows[2]), ("Fourth", rows[4]) };
            foreach (var (tile, row) in tiles)
            {
                Assert.Equal(row.GetProperty("Title").GetString(), phone.Text("HomeTxt" + tile + "Title"));
                Assert.Equal(row.GetProperty("desc").GetString(), phone.Text("HomeTxt" + tile + "Desc"));
            }
        }

        [Fact]
        public void HomeWarnsWhenStartedWithoutNetworkOrLocation()
        {
            using var phone = new Phone().Start().SignUp("Ann", "Lee", "9000000001", "secret");
            // With the network and location both on, neither warning shows.
            Assert.False(phone.Shown("HometxtInternetError"));
            Assert.False(phone.Shown("HomeLocationError"));

            // The stored login still leads to Home with the network off, and Home shows only the
            // internet warning.
            Device.NetworkOn = false;
            phone.Start();
            Assert.Equal("HomePageActivity", phone.Top);
            Assert.True(phone.Shown("HometxtInternetError"));
            Assert.False(phone.Shown("HomeLocationError"));
            // A 25-second upload period passes while offline, and Home stays in front.
            phone.Wait(25);
            Assert.Equal("HomePageActivity", phone.Top);

            Device.NetworkOn = true;
            // Network back on and location off: the warnings swap.
            Device.LocationOn = false;
            phone.Start();
            Assert.False(phone.Shown("HometxtInternetError"));
            Assert.True(phone.Shown("HomeLocationError"));
        }

        /// <summary>The login rows the app keeps in its database file.</summary>
        static List<Tracking.Resources.Models.LoginModels> StoredLogins(Phone phone)
        {
            // The database file sits in the phone's data folder under .config. The second argument
            // is sqlite-net's storeDateTimeAsTicks. The connection is disposed, so the file is
            // released before Dispose deletes the folder.
            using var db = new SQLite.SQLiteConnection(Path.Combine(phone.Data, ".config", "cart1.db3"), true);
            return db.Table<Tracking.Resources.Models.LoginModels>().ToList();
        }

        /// <summary>The rows the server answers for the home page texts.</summary>
        static JsonElement[] HomePageTexts(Phone phone)
        {
            // UseProxy is false so this client skips the process-wide proxy that the Phone
            // constructor sets, and calls the server's own address.
            using var client = new HttpClient(new HttpClientHandler { UseProxy = false });
            var json = client.GetStringAsync(new Uri(phone.Server.BaseAddress, "webapi.aspx?HomePageText=1&Userid=1")).Result;
            // The answer must be a top-level JSON array; the tests index its rows by position.
            return JsonDocument.Parse(json).RootElement.EnumerateArray().ToArray();
        }
    }
}
