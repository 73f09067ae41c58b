/*
 * SQLite row pairing a mobile number with an OTP; its auto-incremented key maps to column _Id.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class MobileTrackingModels
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        public string MobileNumber { get; set; }
        public string OTP { get; set; }
    }
}
