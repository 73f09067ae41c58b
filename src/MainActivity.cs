/*
 * Runs the app's entry screen, which holds a login panel and a sign-up panel in one layout and
 * toggles between them by visibility. On start it makes sure a local SQLite table of LoginModels
 * exists in cart1.db3 and, if any row is already stored, opens HomePageActivity at once; an "Exit"
 * extra of "App" ends the process instead. Login and registration first check that the fields are
 * filled in. They then send the fields as query parameters to a web endpoint, and on a JSON array
 * reply store each returned user as a LoginModels row before opening the home page. Each request
 * flow disables its button and shows the progress bar first, and every exit path is expected to
 * restore both. The stored rows are what the next launch treats as an existing sign-in.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using SQLite;
using System.IO;
using Android.Views;
using Android.Provider;
using Android.Database;
using Android.Net;

using Android.Support.V7.App;
using AlertDialog = Android.App.AlertDialog;
using Android.Support.V4.Content;
using Android.Content;

using Android.Telephony;
using Android.Content.Res;
using Android.Content.PM;
using System.Collections.Generic;
using Android.Drm;

using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Connectivity;
using Android.Runtime;
using Android.Support.V4.App;

using System.Net.Http;
using Java.Net;
using Tracking.Resources.Models;
using Newtonsoft.Json;
using Android.Telephony.Gsm;




namespace Tracking
{
    /// <summary>
    /// As the launcher activity it is also what an Intent with the Exit extra reaches, and OnCreate
    /// reads that extra before doing anything else with the screen.
    /// </summary>
    [Activity(Label = "Location Tracking", MainLauncher = true, Theme = "@style/MyTheme",
             ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// IMEINumber and AndroidID start empty and are only read by DisplayChangeNumber, which
        /// shows them as text in the dialog.
        /// </summary>
        string myNumber = "";
        string IMEINumber = "";
        string AndroidID = "";

        Button btnRegister;
        EditText txtFirstName;
        EditText txtLastName;
        EditText txtMobileNumber;
        EditText txtEmail;
        EditText txtPassword;
        TextView SignUptxtTVLinkLogin;
        LinearLayout LoginLayout;
        LinearLayout SignUpLayout;
        EditText LoginTxtMobileNumber;
        EditText LoginTxtPassword;
        Button LoginBtnSubmit;
        LinearLayout LoginTxtViewLinkSignUp;
        TextView txtForgetPassword;
        TextView forgetHeading;
        EditText txtOneTimePassword;
        List<LoginDetailsChecker> loginCheckerList;
        /// <summary>
        /// Progress indicator shown while a login or registration request is running; every failure
        /// or validation path sets it back to Gone.
        /// </summary>
        ProgressBar loading;

        TextView LoginChangeNumber;
        TextView SignUpChangeNumber;




        /// <summary>
        /// Shape of each element in the JSON array the web endpoint returns for login and
        /// registration; Newtonsoft maps properties by name. Only UserID, FirstName, LastName,
        /// Mobile and AddedDate are ever copied into LoginModels rows.
        /// </summary>
        public class RegisterationDetails
        {
            public string UserID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Password { get; set; }
            public string Mobile { get; set; }
            public string OTP { get; set; }
            public string AddedDate { get; set; }
            public string ConfirmDate { get; set; }
            public string Address { get; set; }

        }

        /// <summary>
        /// Order matters here: the table is created before CheckAuthentication reads it, and every
        /// view is bound and wired before that check can navigate away.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var dpPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var db = Path.Combine(dpPath, "cart1.db3");
            // The using declaration disposes this connection when OnCreate returns. sqlite-net's
            // CreateTable creates the table only if it is missing, so running it on every start
            // keeps existing rows.
            using var da = new SQLiteConnection(db, true);
            da.CreateTable<LoginModels>();
            // Set our view from the "Login_Main" layout resource
            SetContentView(Resource.Layout.Login_Main);

            LoginLayout = FindViewById<LinearLayout>(Resource.Id.LoginLayout);
            SignUpLayout = FindViewById<LinearLayout>(Resource.Id.SignUpLayout);
            btnRegister = FindViewById<Button>(Resource.Id.hojblbtnSignUp);


            txtFirstName = FindViewById<EditText>(Resource.Id.SignUpTxtFirstName);
            txtLastName = FindViewById<EditText>(Resource.Id.SignUpTxtLastName);
            txtMobileNumber = FindViewById<EditText>(Resource.Id.SignUpTxtMobileNumber);
            txtEmail = FindViewById<EditText>(Resource.Id.SignUpTxtEmail);
            txtPassword = FindViewById<EditText>(Resource.Id.SignUpTxtPassword);

            SignUptxtTVLinkLogin = FindViewById<TextView>(Resource.Id.SignUptxtTVLinkLogin);
            SignUptxtTVLinkLogin.Click += SignUptxtTVLinkLogin_Click;

            LoginTxtMobileNumber = FindViewById<EditText>(Resource.Id.LoginTxtMobileNumber);
            LoginTxtPassword = FindViewById<EditText>(Resource.Id.LoginTxtPassword);
            LoginBtnSubmit = FindViewById<Button>(Resource.Id.LoginBtnSubmit);
            LoginTxtViewLinkSignUp = FindViewById<LinearLayout>(Resource.Id.LoginTxtViewLinkSignUp);
            txtForgetPassword = FindViewById<TextView>(Resource.Id.txtForgetPassword);
            txtOneTimePassword = FindViewById<EditText>(Resource.Id.LoginTxtOneTimePassword);
            loading = FindViewById<ProgressBar>(Resource.Id.loading);
            forgetHeading = FindViewById<TextView>(Resource.Id.txtForget);

            LoginChangeNumber = FindViewById<TextView>(Resource.Id.LoginChangeNumber);
            SignUpChangeNumber = FindViewById<TextView>(Resource.Id.SignUpChangeNumber);

            LoginChangeNumber.Click += LoginChangeNumber_Click;
            SignUpChangeNumber.Click += SignUpChangeNumber_Click;

            loading.Visibility = ViewStates.Gone;

            LoginBtnSubmit.Click += LoginBtnSubmit_Click;
            LoginTxtViewLinkSignUp.Click += LoginTxtViewLinkSignUp_Click;
            // The email field stays hidden and is never read, so registration sends no email.
            txtEmail.Visibility = ViewStates.Gone;
            LoginLayout.Visibility = ViewStates.Visible;
            SignUpLayout.Visibility = ViewStates.Gone;
            txtOneTimePassword.Visibility = ViewStates.Gone;

            txtForgetPassword.Click += TxtForgetPassword_Click;
            btnRegister.Click += BtnRegister_Click;

            // A missing extra becomes "Open", so the comparison below never sees null.
            string exitApp = Intent.GetStringExtra("Exit") ?? "Open";

            // Exit=App ends the process instead of showing the screen; any other value, or no
            // extra, goes on to the stored-login check.
            if (exitApp == "App")
            {
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                Finish();
            }
            else
            {
                // May start HomePageActivity straight away; this activity is not finished, so it
                // stays underneath.
                CheckAuthentication();

            }

            // These links are hidden after the other setup and nothing shown here makes them
            // visible again, so the change-number dialog is reachable only if something else shows
            // them.
            LoginChangeNumber.Visibility = ViewStates.Gone;
            SignUpChangeNumber.Visibility = ViewStates.Gone;

        }

        private void SignUpChangeNumber_Click(object sender, EventArgs e)
        {
            DisplayChangeNumber();
        }
        /// <summary>
        /// Builds a two-step dialog: enter a number, tap send to reveal the one-time-password area,
        /// then submit. A fresh view is inflated on every call, so locked fields from an earlier
        /// opening never carry over.
        /// </summary>
        private void DisplayChangeNumber()
        {
            var view = LayoutInflater.Inflate(Resource.Layout.ChangeNumber, null);
            // Create() is called at once, so builder is actually the AlertDialog, and SetView and
            // Show act on that dialog.
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this).Create();


            builder.SetView(view);
            // With outside touches ignored, the dialog closes only through the close button or
            // Submit.
            builder.SetCanceledOnTouchOutside(false);

            LinearLayout OTPLayout = view.FindViewById<LinearLayout>(Resource.Id.CHNOTPLayout);
            TextView CHNIMEI = view.FindViewById<TextView>(Resource.Id.CHNIMEINumber);
            TextView CHNAndroidID = view.FindViewById<TextView>(Resource.Id.CHNAndroidID);
            EditText CHNtxtMobileNumber = view.FindViewById<EditText>(Resource.Id.CHNLoginTxtMobileNumber);
            EditText CHNtxtOTP = view.FindViewById<EditText>(Resource.Id.CHNLoginTxtOneTimePassword);
            Button CHNbtnSendOTP = view.FindViewById<Button>(Resource.Id.CHNbtnSendOTP);
            Button CHNbtnSubmit = view.FindViewById<Button>(Resource.Id.CHNLoginBtnSubmit);
            ImageButton CHNclosedialog = view.FindViewById<ImageButton>(Resource.Id.LoginBtnclose);

            OTPLayout.Visibility = ViewStates.Gone;
            CHNIMEI.Text = IMEINumber;
            CHNAndroidID.Text = AndroidID;

            CHNclosedialog.Click += (s, ev) =>
            {
                builder.Dismiss();
            };

            CHNbtnSendOTP.Click += (s, ev) =>
            {

                // Only a completely empty field is rejected; spaces or a partial number pass.
                if (CHNtxtMobileNumber.Text == string.Empty)
                {
                    CHNtxtMobileNumber.Error = "Enter Mobile Number";
                    return;
                }

                // Locks the number and the send button once the OTP area is revealed, so the
                // number cannot change after that step for the rest of this dialog.
                CHNtxtMobileNumber.Enabled = false;
                CHNbtnSendOTP.Enabled = false;

                OTPLayout.Visibility = ViewStates.Visible;


            };

            // Copies the number into both the login and sign-up fields, so whichever panel is used
            // next has it; the OTP field's text is not read.
            CHNbtnSubmit.Click += (s, ev) =>
            {
                LoginTxtMobileNumber.Text = CHNtxtMobileNumber.Text;
                txtMobileNumber.Text = CHNtxtMobileNumber.Text;
                builder.Dismiss();
            };


            builder.Show();
        }

        private void LoginChangeNumber_Click(object sender, EventArgs e)
        {
            DisplayChangeNumber();
        }

        /// <summary>
        /// Switches the login panel into one-time-password mode by swapping the password field for
        /// the OTP field and hiding the forget-password link and its heading.
        /// SignUptxtTVLinkLogin_Click is what switches the panel back.
        /// </summary>
        private void TxtForgetPassword_Click(object sender, EventArgs e)
        {
            txtOneTimePassword.Visibility = ViewStates.Visible;
            LoginTxtPassword.Visibility = ViewStates.Gone;
            txtForgetPassword.Visibility = ViewStates.Gone;
            forgetHeading.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Replaces the default back behaviour with a confirmation. "Yes" finishes and kills the
        /// process, so back never returns to whatever was below. "No" only hides the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
            AlertDialog alert = alertbox.Create();
            alert.SetTitle("MireTo");
            alert.SetMessage("Are You Sure to Close App.");
            alert.SetButton("Yes", (c, ev) =>
            {
                alert.Hide();
                Finish();
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            });
            alert.SetButton2("No", (c, ev) => { alert.Hide(); });
            alert.Show();
        }

        /// <summary>
        /// Shows the login panel and also resets it to password mode, undoing any change
        /// TxtForgetPassword_Click made.
        /// </summary>
        private void SignUptxtTVLinkLogin_Click(object sender, EventArgs e)
        {
            LoginLayout.Visibility = ViewStates.Visible;
            SignUpLayout.Visibility = ViewStates.Gone;
            LoginTxtPassword.Visibility = ViewStates.Visible;
            txtOneTimePassword.Visibility = ViewStates.Gone;
            txtForgetPassword.Visibility = ViewStates.Visible;

        }

        private void LoginTxtViewLinkSignUp_Click(object sender, EventArgs e)
        {
            LoginLayout.Visibility = ViewStates.Gone;
            SignUpLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The button is disabled and relabelled before any check, so repeated taps cannot start a
        /// second request. Each early return must re-enable it and hide the progress bar.
        /// </summary>
        private void LoginBtnSubmit_Click(object sender, EventArgs e)
        {

            loading.Visibility = ViewStates.Visible;
            LoginBtnSubmit.Enabled = false;
            LoginBtnSubmit.Text = "Please Wait...";

            // An empty EditText reports string.Empty, so this catches a blank field but not one
            // holding only spaces.
            if (LoginTxtMobileNumber.Text == string.Empty)
            {
                LoginTxtMobileNumber.Error = "Enter Registered Mobile Number";
                loading.Visibility = ViewStates.Gone;
                LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUBMIT";
                return;
            }
            if (LoginTxtPassword.Text == string.Empty)
            {
                LoginTxtPassword.Error = "Enter Password";
                loading.Visibility = ViewStates.Gone;
                LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
                return;
            }


            // Both fields were non-empty, so control passes to the connectivity check; the button
            // stays disabled until a later path restores it.
            CheckInterNetConnectionForLogin();
        }

        /// <summary>
        /// Uses the connectivity plugin's current state. When offline, the button is restored only
        /// when the user taps OK, so until then it stays disabled behind the dialog.
        /// </summary>
        private void CheckInterNetConnectionForLogin()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                CheckLoginDetailsAuthentication();
            }
            else
            {

                AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                AlertDialog alert = alertbox.Create();
                alert.SetTitle("Location Tracking");
                alert.SetMessage("Turn On Your Internet Connection.");
                alert.SetButton("OK", (c, ev) =>
                {
                    loading.Visibility = ViewStates.Gone;
                    LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
                    alert.Hide();
                });
                alert.Show();


            }

        }

        /// <summary>
        /// async void, so nothing awaits it; the outer try/catch is the only place its exceptions
        /// surface. The reply decides the path: exactly "[]" means no account, "E" triggers the
        /// already-registered alert, a JSON array is stored and opens the home page, and anything
        /// unparsable is treated as not registered. Example:
        /// [{"UserID":"7","FirstName":"A","LastName":"B"}] inserts one row with UserID "7" and
        /// Mobile from the login field.
        /// </summary>
        private async void CheckLoginDetailsAuthentication()
        {

            try
            {
                var dpPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var db = Path.Combine(dpPath, "cart1.db3");

                // The connection is opened before the request and stays open across the await
                // until the method ends.
                using var da = new SQLiteConnection(db, true);

                // Both values are percent-escaped so characters such as & or + cannot split the
                // query string; a null Text becomes an empty value.
                string Url = "http://mireto.example/webapi.aspx?login=login&Password=" + System.Uri.EscapeDataString(LoginTxtPassword.Text ?? "") + "&Mobile=" + System.Uri.EscapeDataString(LoginTxtMobileNumber.Text ?? "");
                HttpClient client = new HttpClient();
                // Started from a UI click, the continuation after await resumes on the UI thread,
                // which is why the code below can touch views directly.
                var result = await client.GetAsync(Url);
                if (result.IsSuccessStatusCode)
                {
                    // GetAsync by default completes only after the body is buffered, so reading it
                    // here does not wait on the network again.
                    var response = result.Content.ReadAsStringAsync().Result;


                    // Only the exact two-character reply counts as an empty result. An empty array
                    // written any other way reaches the parser and yields zero rows.
                    if (response != "[]")
                    {
                        // "E" is the same marker the registration request uses for an existing
                        // account. Its Login button only re-shows the login panel.
                        if (response == "E")
                        {
                            AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                            AlertDialog alert = alertbox.Create();
                            alert.SetTitle("Location Tracking");
                            alert.SetMessage("You Are Already Registered.");
                            alert.SetButton("Cancel", (c, ev) =>
                           {

                               loading.Visibility = ViewStates.Gone;
                               LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
                               alert.Hide();
                           });

                            alert.SetButton2("Login", (c, ev) =>
                           {

                               LoginLayout.Visibility = ViewStates.Visible;
                               SignUpLayout.Visibility = ViewStates.Gone;
                               alert.Hide();
                           });
                            alert.Show();


                            // The fields are cleared and the button restored immediately, without
                            // waiting for the user to answer the dialog.
                            LoginTxtMobileNumber.Text = string.Empty;
                            LoginTxtPassword.Text = string.Empty;

                            loading.Visibility = ViewStates.Gone;
                            LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
                            return;
                        }
                        try
                        {
                            // A reply that is not a JSON array throws here and lands in the catch
                            // below, which shows the not-registered message. A literal null reply
                            // gives a null list, and details.Count then throws into the same
                            // catch.
                            List<RegisterationDetails> details = JsonConvert.DeserializeObject<List<RegisterationDetails>>(response);

                            loginCheckerList = new List<LoginDetailsChecker>();
                            for (int id = 0; id < details.Count; id++)
                            {
                                // Mobile comes from the login field rather than the reply, and no
                                // password is stored. AddedDate is a fixed string, not the
                                // server's value.
                                LoginModels lm = new LoginModels
                                {
                                    UserID = details[id].UserID,
                                    FirstName = details[id].FirstName,
                                    LastName = details[id].LastName,
                                    Mobile = LoginTxtMobileNumber.Text,
                                    AddedDate = "123"
                                };
                                // One row is inserted per element with no duplicate check, so each
                                // successful login adds rows again; CheckAuthentication only needs
                                // the count to be above zero.
                                da.Insert(lm);

                            }
                            // The return skips the button reset further down, so the button stays
                            // disabled while the home page opens.
                            GoToNextPage();
                            return;
                        }
                        catch (Exception ev)
                        {
                            // A parse failure is reported to the user exactly like an unknown
                            // number.
                            LoginTxtMobileNumber.Text = string.Empty;
                            LoginTxtPassword.Text = string.Empty;

                            AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                            AlertDialog alert = alertbox.Create();
                            alert.SetTitle("Location Tracking");
                            alert.SetMessage("This Number is not reistered, Please Sign Up.");
                            alert.SetButton("Cancel", (c, ev2) =>
                            {
                                alert.Hide();
                            });

                            alert.SetButton2("Sign Up", (c, ev2) =>
                            {
                                LoginLayout.Visibility = ViewStates.Gone;
                                SignUpLayout.Visibility = ViewStates.Visible;

                                alert.Hide();
                            });
                            alert.Show();


                            loading.Visibility = ViewStates.Gone;
                            LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
                        }
                    }
                    else
                    {

                        // The "[]" reply clears both fields and offers to switch to the sign-up
                        // panel.
                        LoginTxtMobileNumber.Text = string.Empty;
                        LoginTxtPassword.Text = string.Empty;

                        AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                        AlertDialog alert = alertbox.Create();
                        alert.SetTitle("Location Tracking");
                        alert.SetMessage("This Number is not reistered, Please Sign Up.");
                        alert.SetButton("Cancel", (c, ev) =>
                       {
                           alert.Hide();
                       });

                        alert.SetButton2("Sign Up", (c, ev) =>
                        {
                            LoginLayout.Visibility = ViewStates.Gone;
                            SignUpLayout.Visibility = ViewStates.Visible;

                            alert.Hide();
                        });
                        alert.Show();
                    }



                    // Reached after the "[]" branch and after the inner catch; it restores the
                    // button and hides the progress bar in both cases.
                    loading.Visibility = ViewStates.Gone;
                    LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";

                }
                else
                {
                    // A non-success HTTP status is reported with the same not-registered message
                    // as an unknown number.
                    LoginTxtMobileNumber.Text = string.Empty;
                    LoginTxtPassword.Text = string.Empty;

                    AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                    AlertDialog alert = alertbox.Create();
                    alert.SetTitle("Location Tracking");
                    alert.SetMessage("This Number is not reistered, Please Sign Up.");
                    alert.SetButton("Cancel", (c, ev) =>
                   {
                       alert.Hide();
                   });

                    alert.SetButton2("Sign Up", (c, ev) =>
                    {
                        LoginLayout.Visibility = ViewStates.Gone;
                        SignUpLayout.Visibility = ViewStates.Visible;

                        alert.Hide();
                    });
                    alert.Show();

                    loading.Visibility = ViewStates.Gone;
                    LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
                }

            }
            catch (Exception e)
            {
                // Network errors and any other exception also end here, shown as the
                // not-registered message, with the fields cleared and the button restored.
                LoginTxtMobileNumber.Text = string.Empty;
                LoginTxtPassword.Text = string.Empty;

                AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                AlertDialog alert = alertbox.Create();
                alert.SetTitle("Location Tracking");
                alert.SetMessage("This Number is not reistered, Please Sign Up.");
                alert.SetButton("Cancel", (c, ev) =>
                {
                    alert.Hide();
                });

                alert.SetButton2("Sign Up", (c, ev) =>
                {
                    LoginLayout.Visibility = ViewStates.Gone;
                    SignUpLayout.Visibility = ViewStates.Visible;

                    alert.Hide();
                });
                alert.Show();


                loading.Visibility = ViewStates.Gone;
                LoginBtnSubmit.Enabled = true; LoginBtnSubmit.Text = "SUMBIT";
            }


        }

        /// <summary>
        /// Treats any stored LoginModels row as a signed-in user: with 0 rows the login screen
        /// stays, with 1 or more HomePageActivity starts. Only the count of the projected list is
        /// used.
        /// </summary>
        private void CheckAuthentication()
        {
            var dpPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var db = Path.Combine(dpPath, "cart1.db3");

            // Opens its own connection, disposed when the method returns; it reads the same
            // cart1.db3 file OnCreate prepared.
            using var da = new SQLiteConnection(db, true);


            var table = da.Table<LoginModels>();
            var logins = table.Select(values => new LoginModels
            {
                ID = values.ID,
                UserID = values.UserID,
                FirstName = values.FirstName,
                LastName = values.LastName,
                Mobile = values.Mobile,
                Password = values.Password
            }).ToList();


            if (logins.Count > 0)
            {
                GoToNextPage();
            }

        }

        /// <summary>
        /// Same pattern as login: the button is disabled and relabelled before validation, and
        /// CheckDetails restores it on any failure.
        /// </summary>
        private void BtnRegister_Click(object sender, EventArgs e)
        {
            loading.Visibility = ViewStates.Visible;
            btnRegister.Enabled = false;
            btnRegister.Text = "Please Wait...";
            CheckDetails();
        }

        /// <summary>
        /// Checks fields in order (first name, last name, mobile, password) and stops at the first
        /// empty one, so only one error marker appears per tap.
        /// </summary>
        private void CheckDetails()
        {
            if (txtFirstName.Text == string.Empty)
            {
                txtFirstName.Error = "Enter First Name.";
                loading.Visibility = ViewStates.Gone;
                btnRegister.Enabled = true;
                btnRegister.Text = "REGISTER";
                return;
            }

            if (txtLastName.Text == string.Empty)
            {
                txtLastName.Error = "Enter Last Name.";
                loading.Visibility = ViewStates.Gone;
                btnRegister.Enabled = true;
                btnRegister.Text = "REGISTER";
                return;
            }

            if (txtMobileNumber.Text == string.Empty)
            {
                txtMobileNumber.Error = "Enter Mobile Number.";
                loading.Visibility = ViewStates.Gone;
                btnRegister.Enabled = true;
                btnRegister.Text = "REGISTER";
                return;
            }

            if (txtPassword.Text == string.Empty)
            {
                txtPassword.Error = "Enter Password.";
                loading.Visibility = ViewStates.Gone;
                btnRegister.Enabled = true;
                btnRegister.Text = "REGISTER";
                return;
            }

            // All four fields are non-empty here; the button stays disabled until the request
            // finishes or fails.
            SendInformationForRegister();
        }



        /// <summary>
        /// Registration request. The reply decides the path: an empty body restores the button, "E"
        /// shows the already-registered alert, and a JSON array is stored and opens the home page.
        /// A reply that fails to parse, a bad status or an exception only restores the button, with
        /// no message.
        /// </summary>
        private async void SendInformationForRegister()
        {
            try
            {
                var dpPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                var db = Path.Combine(dpPath, "cart1.db3");

                using var da = new SQLiteConnection(db, true);


                // mode=A plus the four escaped fields form the query; the email field is not
                // included.
                string Url = "http://mireto.example/webapi.aspx?mode=A" +
                    "&FirstName=" + System.Uri.EscapeDataString(txtFirstName.Text ?? "") +
                    "&LastName=" + System.Uri.EscapeDataString(txtLastName.Text ?? "") +
                    "&PWD=" + System.Uri.EscapeDataString(txtPassword.Text ?? "") +
                    "&Mobile=" + System.Uri.EscapeDataString(txtMobileNumber.Text ?? "");
                HttpClient client = new HttpClient();
                var result = await client.GetAsync(Url);
                if (result.IsSuccessStatusCode)
                {
                    var response = result.Content.ReadAsStringAsync().Result;


                    // Registration treats an empty body as no result, unlike login, which checks
                    // for "[]".
                    if (response != "")
                    {
                        if (response == "E")
                        {
                            AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                            AlertDialog alert = alertbox.Create();
                            alert.SetTitle("MireTo");
                            alert.SetMessage("You Are Already Registered.");
                            alert.SetButton("Cancel", (c, ev) =>
                            {
                                alert.Hide();
                            });

                            alert.SetButton2("Login", (c, ev) =>
                            {
                                LoginLayout.Visibility = ViewStates.Visible;
                                SignUpLayout.Visibility = ViewStates.Gone;

                                alert.Hide();
                            });
                            alert.Show();

                            loading.Visibility = ViewStates.Gone;
                            btnRegister.Enabled = true;
                            btnRegister.Text = "REGISTER";
                            return;
                        }
                        try
                        {
                            
                            // Non-JSON text throws and falls to the silent reset in the catch
                            // below; a null list throws at details.Count and lands there too.
                            List<RegisterationDetails> details = JsonConvert.DeserializeObject<List<RegisterationDetails>>(response);

                            for (int id = 0; id < details.Count; id++)
                            {
                                // Unlike login, Mobile and AddedDate are taken from the server's
                                // reply rather than from the form.
                                LoginModels lm = new LoginModels
                                {
                                    UserID = details[id].UserID,
                                    FirstName = details[id].FirstName,
                                    LastName = details[id].LastName,
                                    Mobile = details[id].Mobile,
                                    AddedDate = details[id].AddedDate
                                };
                                da.Insert(lm);

                            }
                           
                            // Nothing follows in this branch, so no return is needed; the button
                            // remains disabled while the home page opens.
                            GoToNextPage();
                        }
                        catch (Exception ev)
                        {
                            // A reply that is neither "E" nor valid JSON only re-enables the
                            // button; the user sees no message.
                            loading.Visibility = ViewStates.Gone;
                            btnRegister.Enabled = true;
                            btnRegister.Text = "REGISTER";
                        }
                    }
                    else
                    {
                        loading.Visibility = ViewStates.Gone;
                        btnRegister.Enabled = true;
                        btnRegister.Text = "REGISTER";
                    }

                }
                else
                {
                    // A non-success status is handled the same silent way.
                    loading.Visibility = ViewStates.Gone;
                    btnRegister.Enabled = true;
                    btnRegister.Text = "REGISTER";
                }
            }
            catch (Exception e)
            {
                // Network failures and other exceptions likewise only reset the button state.
                loading.Visibility = ViewStates.Gone;
                btnRegister.Enabled = true;
                btnRegister.Text = "REGISTER";

            }
        }



        /// <summary>
        /// Only forwards to the connectivity check; it stores nothing itself.
        /// </summary>
        private void SaveAuthentication()
        {
            CheckInterNetConnection();

        }

        /// <summary>
        /// When online, opens the home page directly without any request. When offline, it shows an
        /// alert whose OK button only hides it.
        /// </summary>
        private void CheckInterNetConnection()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                GoToNextPage();
            }
            else
            {
                AlertDialog.Builder alertbox = new AlertDialog.Builder(this);
                AlertDialog alert = alertbox.Create();
                alert.SetTitle("Location Tracking");
                alert.SetMessage("Turn On Your Internet Connection.");
                alert.SetButton("OK", (c, ev) =>
                {
                    alert.Hide();
                });
                alert.Show();

            }
        }


        /// <summary>
        /// Starts HomePageActivity without calling Finish, so this activity stays in the back stack
        /// beneath it. Every successful login, registration or stored-login path ends here.
        /// </summary>
        private void GoToNextPage()
        {
            Intent intent = new Intent(this, typeof(HomePageActivity));
            StartActivity(intent);
        }
    }
}
