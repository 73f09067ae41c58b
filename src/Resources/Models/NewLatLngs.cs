/*
 * A SQLite row for one recorded point: latitude, longitude, time and address as text, keyed by an
 * auto-incremented ID.
 */
using SQLite;
using System;

namespace Tracking.Resources.Models
{
    public class NewLatLngs
    {
        [PrimaryKey, AutoIncrement]
        public int ID{ get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string DateTime { get; set; }
        public string Address { get; set; }

    }
}
