/*
 * A numbered point holding latitude, longitude and address text, all as strings.
 */
namespace Tracking.Resources.Models
{
    public class GPSModelsForTrackingMobile
    {
        public int ID { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }
        public string Address { get; set; }
    }
}
