/*
 * A latitude and longitude pair, both kept as text.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class GPSModels
    {
        public string Lat { get; set; }
        public string Lng { get; set; }      
    }
}
