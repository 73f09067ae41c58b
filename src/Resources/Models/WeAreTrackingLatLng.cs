/*
 * A numbered latitude/longitude pair, with both coordinates kept as strings.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class WeAreTrackingLatLng
    {
        public int ID { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
