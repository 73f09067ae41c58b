/*
 * Builds notification rows for NewHomeActivity, each showing the sender's name and number. For
 * read items, the row also gets status buttons chosen by MessageMode. The accept and reject
 * buttons call back into the activity with the row's SenderID. Items with a mode other than "1" or
 * "2" are checked against the tracked-by list, and a row is marked accepted when its SenderID
 * matches a UserID in that list.
 */
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;
using Tracking.Resources.Models;
using Android.Graphics;
using Tracking.Resources.ViewHolders;

namespace Tracking
{
    /// <summary>
    /// The adapter keeps references to the caller's lists, so Count follows whatever the activity
    /// later does to notificationList.
    /// </summary>
    public class NotificationViewAdapter : BaseAdapter
    {
        NewHomeActivity newHomeActivity;
        List<ReceiveNotificationModels> notificationList;
        List<WeTrackedByModels> WeTrackedByListItems;
        public NotificationViewAdapter(NewHomeActivity newHomeActivity, List<ReceiveNotificationModels> notificationList, List<WeTrackedByModels> wetracked)
        {
            this.newHomeActivity = newHomeActivity;
            this.notificationList = notificationList;
            this.WeTrackedByListItems = wetracked;
        }
        public override int Count
        {
            get { return notificationList.Count; }

        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// The model's ID serves as the row id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return notificationList[position].ID;
        }

        /// <summary>
        /// Mode "1" shows a single Request Accepted button, and mode "2" shows Request Rejected
        /// with a Re-Send button. Any other mode shows accepted only when the sender is in the
        /// tracked-by list. Unread items keep the layout's default buttons and texts.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            string Name = "";
            // A row is made for each item, not re-used, as its name, buttons and their handlers are set for that item when it is made.
            View view = null;
            string sidd = notificationList[position].SenderID;
            string MessageMode = notificationList[position].MessageMode;
            string sMobile = notificationList[position].Mobile;
            string sIsRead = notificationList[position].IsRead;
            if (view == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.NotificationCustomizeCardLayout, parent, false);
                TextView SenderName = view.FindViewById<TextView>(Resource.Id.txtSenderName);
                TextView SenderMobile = view.FindViewById<TextView>(Resource.Id.txtSenderMobile);
                TextView SenderIDD = view.FindViewById<TextView>(Resource.Id.txtSenderID);
                Button btnSendAccept = view.FindViewById<Button>(Resource.Id.btnSendInviteRequest);
                Button btnSendReject = view.FindViewById<Button>(Resource.Id.btnSendRejectRequest);
                TextView txthide = view.FindViewById<TextView>(Resource.Id.txthide);
                NotificationViewHolder NotificationViewHolder = new NotificationViewHolder() { SenderName = SenderName, SenderMobile = SenderMobile, SenderID = SenderIDD };
                view.Tag = NotificationViewHolder;
                txthide.Visibility = ViewStates.Gone;
                SenderIDD.Visibility = ViewStates.Gone;

                // IsRead must equal exactly "true"; "True" or any other value is treated as
                // unread.
                if (sIsRead == "true")
                {
                    if (MessageMode == "1")
                    {
                        btnSendReject.Visibility = ViewStates.Gone;
                        btnSendAccept.Visibility = ViewStates.Visible;
                        btnSendAccept.Text = "Request Accepted.";
                        Name = notificationList[position].Name;
                        sMobile = notificationList[position].Mobile;
                    }
                    else if (MessageMode == "2")
                    {
                        btnSendAccept.Visibility = ViewStates.Visible;
                        btnSendReject.Visibility = ViewStates.Visible;
                        btnSendReject.Text = "Re-Send Request";
                        btnSendAccept.Text = "Request Rejected.";
                        Name = notificationList[position].Name;
                        sMobile = notificationList[position].Mobile;
                    }
                    else
                    {
                        // Name and number are set the same way on every pass, and only the buttons
                        // change on a match. A later non-matching item never undoes an earlier
                        // match.
                        for (int i = 0; i < WeTrackedByListItems.Count; i++)
                        {
                            if (notificationList[position].SenderID == WeTrackedByListItems[i].UserID)
                            {
                                btnSendReject.Visibility = ViewStates.Gone;
                                btnSendAccept.Visibility = ViewStates.Visible;
                                btnSendAccept.Text = "Request Accepted.";
                                Name = notificationList[position].Name;
                                sMobile = notificationList[position].Mobile;
                            }
                            else
                            {
                                Name = notificationList[position].Name;
                                sMobile = notificationList[position].Mobile;
                            }
                        }
                    }
                }
                else
                {
                    Name = notificationList[position].Name;
                    sMobile = notificationList[position].Mobile;
                }
                // Each handler captures this row's sidd, so each button reports its own sender.
                // The handlers are attached only once because each view is new.
                btnSendAccept.Click += (sender, es) =>
                {
                    newHomeActivity.SendAcceptRequest(sidd);
                };
                btnSendReject.Click += (sender, es) =>
                {
                    newHomeActivity.SendRejectedRequest(sidd);
                };
            }

            NotificationViewHolder holder = (NotificationViewHolder)view.Tag;
            // The hidden id view receives the model's ID, not SenderID.
            holder.SenderID.Text = notificationList[position].ID + "";
            holder.SenderName.Text = Name;
            holder.SenderMobile.Text = sMobile;
            return view;
        }
    }
}
