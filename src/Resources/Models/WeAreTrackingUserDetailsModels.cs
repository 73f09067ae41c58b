/*
 * A numbered coordinate pair, longitude and latitude, both kept as strings.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class WeAreTrackingUserDetailsModels
    {
        public int ID { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
    }
}
