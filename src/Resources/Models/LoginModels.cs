/*
 * A SQLite table row for a user's login details, keyed by an auto-incremented ID;
 * WeTrackedByActivity drops this table on logout.
 */
using SQLite;

namespace Tracking.Resources.Models
{
    public class LoginModels
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string Mobile { get; set; }
        public string AddedDate { get; set; }

    }
}
