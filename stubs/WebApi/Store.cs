// Stand-in for the app's web API (webapi.aspx) server: the data it keeps, in memory.

namespace WebApi
{
    /// <summary>
    /// Everything the server holds. The server changes it only while holding a lock on this object;
    /// lock it too when reading it while the app may be sending requests.
    /// </summary>
    public class WebApiStore
    {
        public List<User> Users { get; } = new List<User>();
        public List<TrackingRequest> TrackingRequests { get; } = new List<TrackingRequest>();
        public List<Message> Messages { get; } = new List<Message>();
        public List<Location> Locations { get; } = new List<Location>();
        public List<LocationDenial> LocationDenials { get; } = new List<LocationDenial>();

        public User UserById(int userId) => Users.FirstOrDefault(u => u.UserID == userId);
        public User UserByMobile(string mobile) => Users.FirstOrDefault(u => u.Mobile == mobile);
        public TrackingRequest FindRequest(int trackerId, int trackedId) =>
            TrackingRequests.FirstOrDefault(r => r.P_UserID == trackerId && r.C_UserID == trackedId);
    }

    /// <summary>A registered user. UserIDs are given out 1, 2, 3, ...</summary>
    public class User
    {
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string Mobile { get; set; }
        public DateTime AddedDate { get; set; }
    }

    /// <summary>
    /// P_UserID asked to track C_UserID. IsAuthorized: null while waiting, true once C_UserID accepted,
    /// false when C_UserID rejected.
    /// </summary>
    public class TrackingRequest
    {
        public int P_UserID { get; set; }
        public int C_UserID { get; set; }
        public bool? IsAuthorized { get; set; }
        public DateTime AddedDate { get; set; }
    }

    /// <summary>
    /// A notification. MessageMode 0: SenderID asks to track ReceiverID; 1: SenderID accepted
    /// ReceiverID's request; 2: SenderID rejected it.
    /// </summary>
    public class Message
    {
        public int MessageID { get; set; }
        public int SenderID { get; set; }
        public int ReceiverID { get; set; }
        public int MessageMode { get; set; }
        public bool IsRead { get; set; }
        public DateTime? ReadDate { get; set; }
        public DateTime AddedDate { get; set; }
    }

    /// <summary>A location a user's phone uploaded (AddLocation). DateTime is the phone's time.</summary>
    public class Location
    {
        public int UserID { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime DateTime { get; set; }
        public string Address { get; set; }
    }

    /// <summary>A user's phone reported that location access was denied (LocationDenied).</summary>
    public class LocationDenial
    {
        public int UserID { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
