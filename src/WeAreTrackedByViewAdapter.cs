/*
 * Binds the list of people who track the user to list rows showing a name and mobile number, with
 * ID and UserID bound but hidden. A row is inflated only when no recycled view is supplied, and
 * its views are then cached in a WeAreTrackedByViewHolder held in the row's Tag. Each row's delete
 * control opens a Yes/No dialog. On Yes, the mobile number the row currently shows is handed to
 * WeTrackedByActivity.WeAreTrackedByUserDelete.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Tracking.Resources.Models;
using Android.App;
using Tracking.Resources;

namespace Tracking
{
    public class WeAreTrackedByViewAdapter : BaseAdapter
    {
        WeTrackedByActivity weTrackedByActivity;
        List<WeTrackedByModels> weTrackedByListItems;
        public WeAreTrackedByViewAdapter(WeTrackedByActivity weTrackedByActivity, List<WeTrackedByModels> weTrackedByListItems)
        {
            this.weTrackedByActivity = weTrackedByActivity;
            this.weTrackedByListItems = weTrackedByListItems;
        }
        public override int Count
        {
            get { return weTrackedByListItems.Count; }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // No item object is exposed; rows are identified only through GetItemId.
            return null;
        }

        public override long GetItemId(int position)
        {
            // The record's ID is the row id; a position outside the list throws from the indexer.
            return weTrackedByListItems[position].ID;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // The view lookups and the delete handler run only for a newly inflated row, so each
            // row view gets exactly one click handler.
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.we_are_tracked_by, parent, false);
                TextView Name = view.FindViewById<TextView>(Resource.Id.txtName);
                TextView Mobile = view.FindViewById<TextView>(Resource.Id.txtMobile);
                TextView ID = view.FindViewById<TextView>(Resource.Id.txtID);
                LinearLayout BtnDelete = view.FindViewById<LinearLayout>(Resource.Id.menuDelete);
                TextView UserID = view.FindViewById<TextView>(Resource.Id.txtUserID);
                view.Tag = new Resources.ViewHolders.WeAreTrackedByViewHolder() { ID = ID, Name = Name, Mobile = Mobile, UserID = UserID };
                // ID and UserID are filled for every row but hidden, so they carry data without
                // being displayed.
                UserID.Visibility = ViewStates.Gone;
                ID.Visibility = ViewStates.Gone;
                // The captured row view rather than the position is used because a recycled row
                // shows other records later; the holder read at click time reflects the record on
                // screen.
                View rowView = view;
                BtnDelete.Click += (sender, es) =>
                {
                    // The dialog is built on the activity because an AlertDialog needs an activity
                    // context.
                    AlertDialog.Builder alertDiag = new AlertDialog.Builder(weTrackedByActivity);
                    Android.App.AlertDialog alert = alertDiag.Create();
                    alert.SetTitle("Location Tracking");
                    alert.SetMessage("Are You sure want to delete ?");
                    // SetButton and SetButton2 set the positive and negative buttons.
                    alert.SetButton("Yes", (c, ev) =>
                    {
                        alert.Hide();
                        var currentHolder = (Resources.ViewHolders.WeAreTrackedByViewHolder)rowView.Tag;
                        // The delete is keyed by the displayed mobile number, not by ID or UserID.
                        weTrackedByActivity.WeAreTrackedByUserDelete(currentHolder.Mobile.Text);
                    });
                    alert.SetButton2("No", (c, ev) =>
                    {
                        alert.Hide();
                    });
                    alert.Show();
                };
            }
            var holder = (Resources.ViewHolders.WeAreTrackedByViewHolder)view.Tag;
            holder.ID.Text = weTrackedByListItems[position].ID.ToString();
            // First and last name are joined by a single space, so an empty LastName leaves a
            // trailing space.
            holder.Name.Text = weTrackedByListItems[position].FirstName + " " + weTrackedByListItems[position].LastName;
            holder.Mobile.Text = weTrackedByListItems[position].Mobile;
            holder.UserID.Text = weTrackedByListItems[position].UserID;
            return view;
        }
    }
}
