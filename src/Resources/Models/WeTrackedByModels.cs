/*
 * A tracked-by list entry; WeTrackedByList sets ID to the entry's index in the server reply.
 */
namespace Tracking.Resources.Models
{
    public class WeTrackedByModels
    {
        public int ID { get; set; }
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Mobile { get; set; }
    }
}
