/*
 * A tracked mobile entry; the adapter enables its call and message buttons only when iSAuthorized
 * equals "true".
 */
namespace Tracking.Resources.Models
{
    public class WeAreTrackingMobileModels
    {
        public int ID { get; set; }
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Mobile { get; set; }
        public string iSAuthorized { get; set; }
    }
}
