/*
 * A SQLite row keyed by an auto-incremented ID, recording a sender's ID, name and mobile number
 * with a true/false status flag.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class NotificationPageStatusModels
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string SenderID { get; set; }
        public string SenderName { get; set; }
        public string SenderMobile { get; set; }
        public bool Status { get; set; }
    }
}
