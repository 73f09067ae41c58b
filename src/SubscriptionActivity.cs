/*
 * Shows the subscription screen as a plain portrait-locked Activity that only inflates
 * SubscriptionLayout on creation and wires up no views or handlers.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;

namespace Tracking
{
    [Activity(Label = "SubscriptionActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SubscriptionActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SubscriptionLayout);
        }
    }
}
