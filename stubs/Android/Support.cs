// Stand-in for Xamarin.Android.Support (v4, v7 AppCompat, Design): AppCompatActivity and its action bar,
// Toolbar, DrawerLayout, NavigationView and its menu, FloatingActionButton, Snackbar, the v7 AlertDialog and NotificationCompat.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Activity { }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public bool IsOpen { get; private set; }
        /// <summary>
        /// The gravity is ignored and only a flag is set, while Android slides out the drawer at
        /// that edge.
        /// </summary>
        public void OpenDrawer(int gravity) => IsOpen = true;
        public void CloseDrawers() => IsOpen = false;
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup { }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        internal ActionBar(Activity activity) { this.activity = activity; }
        public string Title { get => activity.Title; set => activity.Title = value; }
        /// <summary>
        /// These four setters ignore their argument here, while the support library's action bar
        /// changes its home button and title display.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) { }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        public Android.Support.V7.Widget.Toolbar Toolbar { get; private set; }
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            Toolbar = toolbar;
            SupportActionBar = new ActionBar(this);
        }
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            public Builder(Context context) { this.context = context; }
            public AlertDialog Create() => new AlertDialog(context);
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();
            public Builder(Context context) { }
            /// <summary>
            /// SetDefaults and SetContentInfo drop their value here, while the support library
            /// stores it in the notification.
            /// </summary>
            public Builder SetDefaults(int defaults) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentInfo(string info) => this;
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Notification Build() => notification;
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class FloatingActionButton : ImageButton { }

    public class NavigationView : FrameLayout
    {
        public Menu Menu { get; } = new Menu();
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public void InflateMenu(int resId) => Menu.Inflate(resId);

        /// <summary>A person chooses an item.</summary>
        public void Select(MenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }

    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        readonly string text;
        Snackbar(string text) { this.text = text; }
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);
        /// <summary>
        /// The action is dropped, so no button appears, unlike the support library's snackbar.
        /// </summary>
        public Snackbar SetAction(string text, Action<View> clickHandler) => this;
        public void Show() => AndroidHost.Device.Toasts.Add(text);
    }
}
