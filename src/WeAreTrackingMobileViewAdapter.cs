/*
 * Supplies rows for the list of mobiles this user tracks: each row shows a name and mobile number,
 * labels its main button by whether that entry is authorized, and sends call, message and delete
 * taps back to the owning NewWeAreTrackingActivity. The adapter keeps the list reference it is
 * given and reads it by position, so Count and every row reflect that same list. Row IDs come from
 * the models' own ID values.
 */
using System.Collections.Generic;
using System;
using Tracking.Resources.Models;
using Android.Content;
using Android.Views;
using Android.Widget;
using Tracking.Resources.ViewHolders;
using Android.App;

namespace Tracking
{
    class WeAreTrackingMobileViewAdapter : BaseAdapter
    {
        readonly NewWeAreTrackingActivity newWeAreTrackingActivity;
        List<WeAreTrackingMobileModels> weAreTrackingMobileListItem;

        public WeAreTrackingMobileViewAdapter(
            NewWeAreTrackingActivity newWeAreTrackingActivity, List<WeAreTrackingMobileModels> weAreTrackingMobileListItem)
        {
            this.newWeAreTrackingActivity = newWeAreTrackingActivity;
            this.weAreTrackingMobileListItem = weAreTrackingMobileListItem;
        }
        public override int Count
        {
            get { return weAreTrackingMobileListItem.Count; }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
        /// <summary>
        /// Returns the entry's ID field rather than its position, so row IDs are only as distinct
        /// as the models' ID values.
        /// </summary>
        public override long GetItemId(int position)
        {
            return weAreTrackingMobileListItem[position].ID;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A row is made for each item, not re-used, as its buttons and their handlers are set for that item when it is made.
            View view = null;
            var SenderID = "";
            var Name = "";
         
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.WeAreTrackingMobileViewLayout, parent, false);

                var name = view.FindViewById<TextView>(Resource.Id.txtName);
                var mobile = view.FindViewById<TextView>(Resource.Id.txtMobile);
                var id = view.FindViewById<TextView>(Resource.Id.txtMobileId);
                var LINACTION = view.FindViewById<LinearLayout>(Resource.Id.LINACTION);
                var LINCALL = view.FindViewById<LinearLayout>(Resource.Id.LINCALL);

                var linearButtonDelete = view.FindViewById<LinearLayout>(Resource.Id.buttondelete);
                var linearButtonSMS = view.FindViewById<LinearLayout>(Resource.Id.linearButtonMessage);
                var userid = view.FindViewById<TextView>(Resource.Id.txtUserID);
                var txtbtn = view.FindViewById<TextView>(Resource.Id.txtbutton);
                

                // The holder is stored before any text is set, so the fill-in steps below the
                // branch can reach the views through Tag.
                view.Tag = new WeAreTrackingMobileViewHolder { ID = id, Name = name, Mobile = mobile, UserID = userid };

                // ID and user ID stay in the row as hidden text, present but not shown.
                userid.Visibility = ViewStates.Gone;
                id.Visibility = ViewStates.Gone;

                // Only the exact lowercase string "true" counts as authorized; null, "True" or any
                // other value shows Waiting Approval and disables the message and call buttons.
                // The delete button stays enabled either way.
                var iSAurh = weAreTrackingMobileListItem[position].iSAuthorized;

                if (iSAurh == "true")
                {
                    txtbtn.Text = "View Location";
                    linearButtonSMS.Enabled = true;
                    LINCALL.Enabled = true;
                }
                else
                {
                    txtbtn.Text = "Waiting Approval";
                    linearButtonSMS.Enabled = false;
                    LINCALL.Enabled = false;
                }

                // These locals are captured by the click handlers below, so each row's buttons act
                // on the mobile number and full name of the entry at this position; the mobile
                // number is what is passed on as SenderID.
                SenderID = weAreTrackingMobileListItem[position].Mobile;
                Name = weAreTrackingMobileListItem[position].FirstName + " " + weAreTrackingMobileListItem[position].LastName;
                // Call and message taps both go to WeAreTrackingUser with the same mobile number
                // and name.
                LINCALL.Click += (sender, e) =>
                {
                    newWeAreTrackingActivity.WeAreTrackingUser(SenderID, Name);
                };

                linearButtonSMS.Click += (sender, e) =>
                {
                    newWeAreTrackingActivity.WeAreTrackingUser(SenderID, Name);
                };

                // Delete asks for confirmation first: only Yes calls WeAreTrackingUserDelete with
                // this row's mobile number, while No just hides the dialog.
                linearButtonDelete.Click += (sender, e) =>
                {

                    AlertDialog.Builder alert = new AlertDialog.Builder(newWeAreTrackingActivity);
                    var builder = alert.Create();
                    builder.SetTitle("Location Tracking");
                    builder.SetMessage("Are You sure want to delete ?");
                    builder.SetButton("Yes", (c, ev) =>
                    {
                        builder.Hide();
                        newWeAreTrackingActivity.WeAreTrackingUserDelete(SenderID);
                    });
                    builder.SetButton2("No", (c, ev) =>
                    {
                        builder.Hide();
                    });
                    builder.Show();
                };
            }

            // Row text is filled through the holder kept in Tag, reading the entry at this
            // position again; for "Ann" and "Lee" the name view shows "Ann Lee".
            var holder = (WeAreTrackingMobileViewHolder)view.Tag;

            holder.ID.Text = weAreTrackingMobileListItem[position].ID.ToString();
            holder.Name.Text = weAreTrackingMobileListItem[position].FirstName + " " + weAreTrackingMobileListItem[position].LastName;
            holder.Mobile.Text = weAreTrackingMobileListItem[position].Mobile;
            holder.UserID.Text = weAreTrackingMobileListItem[position].UserID;       

            return view;
        }
    }
}
