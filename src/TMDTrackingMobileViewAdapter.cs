/*
 * Binds a list of GPS tracking records to list rows, one row per record, each showing latitude,
 * longitude, address and ID. A row is inflated only when the list supplies no view to reuse, and
 * its TextViews are then cached in a TMDMobileViewHolder stored in the row's Tag. Recycled rows
 * only have their text refilled from the record at the new position.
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
    public class TMDTrackingMobileViewAdapter : BaseAdapter
    {
        HomePageActivity homePageActivity;
        List<GPSModelsForTrackingMobile> gPSForTrackingMobileList;
        public TMDTrackingMobileViewAdapter(HomePageActivity homePageActivity, List<GPSModelsForTrackingMobile> gPSForTrackingMobileList)
        {
            this.homePageActivity = homePageActivity;
            this.gPSForTrackingMobileList = gPSForTrackingMobileList;
        }
        public override int Count
        {
            get { return gPSForTrackingMobileList.Count; }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // No item object is exposed; rows are identified only through GetItemId.
            return null;
        }

        public override long GetItemId(int position)
        {
            // The record's own ID serves as the row id, so ids follow the data rather than the
            // index; a position outside the list throws from the indexer.
            return gPSForTrackingMobileList[position].ID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Only a fresh row is inflated and searched for views; a recycled convertView already
            // carries its holder in Tag.
            if (view == null)
            {
                // Passing false leaves attaching the row to the list itself, while the parent
                // still supplies the layout parameters.
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.tmd_service_tracking_mobile_sample, parent, false);
                TextView Longitude = view.FindViewById<TextView>(Resource.Id.tmd_Longitude);
                TextView Latitude = view.FindViewById<TextView>(Resource.Id.tmd_Latitude);
                TextView Address = view.FindViewById<TextView>(Resource.Id.tmd_Address);
                TextView ID = view.FindViewById<TextView>(Resource.Id.tmd_ID);
                view.Tag = new TMDMobileViewHolder() { ID = ID, Latitude = Latitude, Longitude = Longitude, Address = Address };
            }
            // This cast holds for new and recycled rows alike, because every row created above
            // gets its holder before this point.
            var holder = (TMDMobileViewHolder)view.Tag;
            holder.Latitude.Text = gPSForTrackingMobileList[position].Lat;
            holder.Longitude.Text = gPSForTrackingMobileList[position].Lng;
            holder.Address.Text = gPSForTrackingMobileList[position].Address;
            holder.ID.Text = gPSForTrackingMobileList[position].ID.ToString();
            return view;
        }
    }
    /// <summary>
    /// Derives from Java.Lang.Object because View.Tag accepts only Java objects.
    /// </summary>
    public class TMDMobileViewHolder : Java.Lang.Object
    {
        public TextView ID { get; set; }
        public TextView Latitude { get; set; }
        public TextView Longitude { get; set; }
        public TextView Address { get; set; }
    }
}
