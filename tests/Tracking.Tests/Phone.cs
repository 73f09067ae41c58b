/*
 * Gives each test its own app process, web API server and data folder, and turns a person's
 * actions into chained calls. The constructor starts a WebApiServer on a free loopback port,
 * routes the process's default HttpClient proxy to it, and sets the device's data folder, SDK
 * level and switches. Every action calls Screen, Device or Gps and then Idle, which waits for the
 * app to settle and fails on a crash, so a chain such as Tap().Type() runs strictly in order.
 * Device and Screen are static, so parallel test runs are turned off for the assembly. Dispose
 * ends the process, stops the server and removes the folder.
 */
using AndroidHost;
using WebApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tracking.Tests
{
    /// <summary>A phone with the app, a fresh data folder and its own web API stand-in; a person's actions wait until the app is idle.</summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; BaseAddress carries the port actually bound.
        /// </summary>
        public readonly WebApiServer Server = WebApiServer.Start("http://127.0.0.1:0");
        static readonly string HostTemp = Path.GetTempPath();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each phone gets a new folder
        /// under the host's temp path.
        /// </summary>
        public readonly string Data = Path.Combine(HostTemp, "tracking-test-" + Guid.NewGuid().ToString("N"));

        public Phone(int sdk = 28)
        {
            // DefaultProxy is process-wide, so the latest Phone's server receives the app's
            // traffic. That holds only because one test runs at a time.
            HttpClient.DefaultProxy = new Network(Server.BaseAddress);
            Device.UseDataFolder(Data);
            // Defaults to 28; the Android 5 tests pass 22.
            Device.SdkInt = sdk;
            // Device is static, so both switches are reset here in case an earlier test turned
            // them off.
            Device.LocationOn = true;
            Device.NetworkOn = true;
        }

        public WebApiStore Store => Server.Store;

        /// <summary>Starts the app's process as the device does.</summary>
        public Phone Start()
        {
            Device.StartApp(typeof(MainActivity).Assembly);
            return Idle();
        }

        public Phone Idle()
        {
            // Allows 10 seconds to settle, then fails with the message.
            Assert.True(Device.WaitIdle(TimeSpan.FromSeconds(10)), "the app is still busy");
            // A crash inside the app becomes a test failure at the action that caused it.
            Assert.Null(Device.Crash);
            return this;
        }

        public Phone Tap(string id) { Screen.Tap(id); return Idle(); }
        public Phone Type(string id, string text) { Screen.Type(id, text); return Idle(); }
        public Phone Check(string id) { Screen.Check(id); return Idle(); }
        public Phone Button(string text) { Screen.Button(text); return Idle(); }
        /// <summary>
        /// Up opens the drawer before the item is picked.
        /// </summary>
        public Phone Menu(string title) { Screen.Up(); Screen.Menu(title); return Idle(); }
        public Phone Row(string list, int row, string id) { Screen.Row(list, row, id); return Idle(); }
        public Phone Back() { Screen.Back(); return Idle(); }
        public Phone Gps(double latitude, double longitude) { AndroidHost.Gps.Give(latitude, longitude); return Idle(); }
        /// <summary>
        /// Moves the device's clock forward by this many seconds, so timers fire without a real
        /// wait.
        /// </summary>
        public Phone Wait(int seconds) { Device.PassTime(TimeSpan.FromSeconds(seconds)); return Idle(); }

        public string Top => Device.Top?.GetType().Name;
        public string Text(string id) => Screen.Find<Android.Widget.TextView>(id)?.Text;
        /// <summary>
        /// Counts as shown only when the view exists and IsShown is true; a missing view reads
        /// false.
        /// </summary>
        public bool Shown(string id) => Screen.Find<Android.Views.View>(id)?.IsShown == true;
        public string Dialog => Screen.OpenDialog?.MessageText;

        /// <summary>Signs up from the login screen.</summary>
        public Phone SignUp(string first, string last, string mobile, string password)
            => Tap("LoginTxtViewLinkSignUp").Type("SignUpTxtFirstName", first).Type("SignUpTxtLastName", last)
                .Type("SignUpTxtMobileNumber", mobile).Type("SignUpTxtPassword", password).Tap("hojblbtnSignUp");

        /// <summary>
        /// Fills both login fields and submits, starting from the login form.
        /// </summary>
        public Phone LogIn(string mobile, string password)
            => Type("LoginTxtMobileNumber", mobile).Type("LoginTxtPassword", password).Tap("LoginBtnSubmit");

        public void Dispose()
        {
            Device.EndProcess();
            Server.Dispose();
            // An IOException, such as a file still open, leaves the folder in temp rather than
            // failing the test.
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
