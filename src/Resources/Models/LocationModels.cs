/*
 * A SQLite table row holding one latitude/longitude pair as text, keyed by an auto-incremented ID.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class LocationModels
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }        
    }
}
