/*
 * A user's account data: ID, names, password, mobile number, OTP, added and confirm dates and an
 * address, all carried as strings.
 */
namespace Tracking.Resources.Models
{
    public class UserDetailsData
    {
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string Mobile { get; set; }
        public string OTP { get; set; }
        public string AddedDate { get; set; }
        public string ConfirmDate { get; set; }
        public string Address { get; set; }

    }
}
