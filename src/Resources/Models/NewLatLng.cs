/*
 * Holds a coordinate as two doubles, set together by the constructor.
 */
namespace Tracking.Resources.Models
{
    public class NewLatLng
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public NewLatLng(double lat, double lng)
        {
            Latitude = lat;
            Longitude = lng;
        }
    }
}
