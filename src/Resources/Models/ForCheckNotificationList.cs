/*
 * Holds one notification record: message, sender and receiver IDs, mode, read flag and dates, plus
 * a mobile number and name, all as strings except ID.
 */
namespace Tracking.Resources.Models
{
    public class ForCheckNotificationList
    {
        public int ID { get; set; }
        public string MessageID { get; set; }
        public string SenderID { get; set; }
        public string ReceiverID { get; set; }
        public string MessageMode { get; set; }
        public string IsRead { get; set; }
        public string ReadDate { get; set; }
        public string AddedDate { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
    }
}
