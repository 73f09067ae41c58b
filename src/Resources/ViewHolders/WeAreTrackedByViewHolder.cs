/*
 * Holder objects that keep references to a list row's text views, so an adapter can store one in
 * the row's Tag and set the row's text through it afterwards. Each derives from Java.Lang.Object
 * because that is the type a view's Tag accepts.
 */
using Android.Widget;
using Java.Lang;

namespace Tracking.Resources.ViewHolders
{
    public class NotificationViewHolder : Java.Lang.Object
    {
        public TextView SenderName { get; set; }
        public TextView SenderMobile { get; set; }
        public TextView SenderID { get; set; }
    }

    public class WeAreTrackedByViewHolder : Java.Lang.Object
    {
        public TextView ID { get; set; }
        public TextView UserID { get; set; }
        public TextView Name { get; set; }
        public TextView Mobile { get; set; }
    }
    public class WeAreTrackingMobileViewHolder : Java.Lang.Object
    {
        public TextView ID { get; set; }
        public TextView UserID { get; set; }
        public TextView Name { get; set; }
        public TextView Mobile { get; set; }
    }
}
