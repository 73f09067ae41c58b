// Stand-in for the app's web API (webapi.aspx) server: answers GET /webapi.aspx?... from an in-memory store.
// It answers whatever the Host, so the app reaches it through an HTTP proxy set to this server.

using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace WebApi
{
    /// <summary>
    /// The web API server. Start it with <see cref="Start"/> (a test can run it in-process), point
    /// HttpClient's proxy at <see cref="BaseAddress"/>, and look at <see cref="Store"/> for what it holds.
    /// </summary>
    public class WebApiServer : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            ReadCommentHandling = JsonCommentHandling.Skip,
        };

        private readonly WebApplication app;

        /// <summary>What the server holds. Lock it while reading it if the app may be sending requests.</summary>
        public WebApiStore Store { get; } = new WebApiStore();

        /// <summary>The address the server listens on, with the real port when port 0 was asked for.</summary>
        public Uri BaseAddress { get; }

        /// <summary>Starts the server on url, e.g. "http://127.0.0.1:0" (a free port) or "http://127.0.0.1:5080".</summary>
        public static WebApiServer Start(string url) => new WebApiServer(url);

        private WebApiServer(string url)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            app = builder.Build();
            app.MapGet("/webapi.aspx", (HttpContext context) =>
            {
                string answer = Answer(new Query(context.Request.QueryString.Value));
                return answer == null
                    ? Results.Text("Unknown query", "text/plain", statusCode: 400)
                    : Results.Text(answer, "text/plain; charset=utf-8");
            });
            app.Start();
            BaseAddress = new Uri(app.Urls.First());
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown() => app.WaitForShutdown();

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>The answer's body for a query, or null when the query is not one the web API knows.</summary>
        public string Answer(Query q)
        {
            lock (Store)
            {
                switch (q.FirstName)
                {
                    case "mode":
                        if (q["mode"] == "A") return Register(q);
                        if (q["mode"] == "D") return Delete(q);
                        return null;
                    case "login": return Login(q);
                    case "HomePageText": return HomePageText();
                    case "AddLocation": return AddLocation(q);
                    case "LocationDenied": return LocationDenied(q);
                    case "Request": return Request(q);
                    case "WeAreTracking": return WeAreTracking(Id(q["Userid"]));
                    case "WeTrackedBy": return WeTrackedBy(Id(q["Userid"]));
                    case "Authorization": return Authorization(q);
                    case "NotificationCnt": return NotificationCount(Id(q["UserID"]));
                    case "NotiRead": return NotificationsRead(Id(q["UserID"]));
                    case "NotoficationMsg": return NotificationMessages(Id(q["UserID"]));
                    case "CurrentLocation": return CurrentLocation(q);
                    case "LocationDetails": return LocationDetails(q);
                    default: return null;
                }
            }
        }

        // mode=A&FirstName&LastName&PWD&Mobile
        private string Register(Query q)
        {
            if (Store.UserByMobile(q["Mobile"]) != null)
                return "E";
            var user = new User
            {
                UserID = Store.Users.Count + 1,
                FirstName = q["FirstName"],
                LastName = q["LastName"],
                Password = q["PWD"],
                Mobile = q["Mobile"],
                AddedDate = DateTime.Now,
            };
            Store.Users.Add(user);
            return Json(new[] { UserRow(user) });
        }

        // login=login&Password&Mobile
        private string Login(Query q)
        {
            var user = Store.Users.FirstOrDefault(u => u.Mobile == q["Mobile"] && u.Password == q["Password"]);
            return user == null ? "[]" : Json(new[] { UserRow(user) });
        }

        // HomePageText=1&Userid: the rows of HomePageText.json, next to this assembly.
        private static string HomePageText()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(WebApiServer).Assembly.Location), "HomePageText.json");
            var rows = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(path), JsonOptions);
            return Json(rows);
        }

        // AddLocation=L&UserID&Lat&Lng&datetime&Address
        private string AddLocation(Query q)
        {
            if (!double.TryParse(q["Lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(q["Lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng)
                || !DateTime.TryParseExact(q["datetime"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                return "0";
            Store.Locations.Add(new Location
            {
                UserID = Id(q["UserID"]),
                Latitude = lat,
                Longitude = lng,
                DateTime = time,
                Address = q["Address"],
            });
            return "1";
        }

        // LocationDenied=1&Userid
        private string LocationDenied(Query q)
        {
            Store.LocationDenials.Add(new LocationDenial { UserID = Id(q["Userid"]), AddedDate = DateTime.Now });
            return "1";
        }

        // Request=1&P_UserID&Mobile: P_UserID asks to track the user with that mobile.
        private string Request(Query q)
        {
            int trackerId = Id(q["P_UserID"]);
            var tracked = Store.UserByMobile(q["Mobile"]);
            if (tracked == null)
                return "0";
            var request = Store.FindRequest(trackerId, tracked.UserID);
            if (request == null)
            {
                Store.TrackingRequests.Add(new TrackingRequest { P_UserID = trackerId, C_UserID = tracked.UserID, AddedDate = DateTime.Now });
                AddMessage(trackerId, tracked.UserID, 0);
            }
            else if (request.IsAuthorized == false)
            {
                // Asked again after a rejection: waiting again.
                request.IsAuthorized = null;
                AddMessage(trackerId, tracked.UserID, 0);
            }
            return WeAreTracking(trackerId);
        }

        // WeAreTracking=1&Userid: the users Userid asked to track.
        private string WeAreTracking(int userId)
        {
            var rows = Store.TrackingRequests
                .Where(r => r.P_UserID == userId)
                .Select(r => (request: r, user: Store.UserById(r.C_UserID)))
                .Where(x => x.user != null)
                .Select(x => new
                {
                    x.user.UserID,
                    x.user.FirstName,
                    x.user.LastName,
                    x.user.Mobile,
                    iSAuthorized = x.request.IsAuthorized == true,
                });
            return Json(rows);
        }

        // WeTrackedBy=1&Userid: the users whose request Userid accepted.
        private string WeTrackedBy(int userId)
        {
            var rows = Store.TrackingRequests
                .Where(r => r.C_UserID == userId && r.IsAuthorized == true)
                .Select(r => Store.UserById(r.P_UserID))
                .Where(u => u != null)
                .Select(u => new { u.UserID, u.FirstName, u.LastName, u.Mobile });
            return Json(rows);
        }

        // Authorization=1&P_UserID&C_UserID&IsAuthorized: C_UserID accepts (1) or rejects (0) P_UserID's request.
        private string Authorization(Query q)
        {
            int trackerId = Id(q["P_UserID"]);
            int trackedId = Id(q["C_UserID"]);
            var request = Store.FindRequest(trackerId, trackedId);
            if (request == null)
                return "0";
            bool accepted = q["IsAuthorized"] == "1";
            request.IsAuthorized = accepted;
            AddMessage(trackedId, trackerId, accepted ? 1 : 2);
            return "1";
        }

        // NotificationCnt=1&UserID
        private string NotificationCount(int userId) =>
            Store.Messages.Count(m => m.ReceiverID == userId && !m.IsRead).ToString(CultureInfo.InvariantCulture);

        // NotiRead=1&UserID
        private string NotificationsRead(int userId)
        {
            foreach (var m in Store.Messages.Where(m => m.ReceiverID == userId && !m.IsRead))
            {
                m.IsRead = true;
                m.ReadDate = DateTime.Now;
            }
            return "1";
        }

        // NotoficationMsg=1&UserID: UserID's messages, newest first, with the sender's mobile and name.
        private string NotificationMessages(int userId)
        {
            var rows = Store.Messages
                .Where(m => m.ReceiverID == userId)
                .OrderByDescending(m => m.AddedDate).ThenByDescending(m => m.MessageID)
                .Select(m =>
                {
                    var sender = Store.UserById(m.SenderID);
                    return new
                    {
                        m.MessageID,
                        m.SenderID,
                        m.ReceiverID,
                        m.MessageMode,
                        m.IsRead,
                        ReadDate = m.ReadDate == null ? null : Date(m.ReadDate.Value),
                        AddedDate = Date(m.AddedDate),
                        Mobile = sender?.Mobile,
                        Name = sender == null ? null : sender.FirstName + " " + sender.LastName,
                    };
                });
            return Json(rows);
        }

        // mode=D&UserType=tr|te&UserID&Mobile
        private string Delete(Query q)
        {
            int userId = Id(q["UserID"]);
            var other = Store.UserByMobile(q["Mobile"]);
            if (other != null)
            {
                if (q["UserType"] == "tr") // UserID no longer tracks the other
                    Store.TrackingRequests.RemoveAll(r => r.P_UserID == userId && r.C_UserID == other.UserID);
                else if (q["UserType"] == "te") // the other no longer tracks UserID
                    Store.TrackingRequests.RemoveAll(r => r.P_UserID == other.UserID && r.C_UserID == userId);
            }
            return "1";
        }

        // CurrentLocation=1&UserID&Mobile&DATE_FROM&DATE_TO&LocalTime: the latest location only.
        private string CurrentLocation(Query q)
        {
            var latest = VisibleLocations(q).LastOrDefault();
            return latest == null ? "[]" : Json(new[] { LocationRow(latest) });
        }

        // LocationDetails=1&UserID&Mobile&DATE_FROM&DATE_TO&LocalTime: the locations of those whole days.
        private string LocationDetails(Query q)
        {
            if (!TryParseDay(q["DATE_FROM"], out DateTime from) || !TryParseDay(q["DATE_TO"], out DateTime to))
                return "[]";
            var rows = VisibleLocations(q)
                .Where(l => l.DateTime >= from && l.DateTime < to.AddDays(1))
                .Select(LocationRow);
            return Json(rows);
        }

        // The locations, in time order, of the user with that Mobile, when UserID may see them:
        // it is UserID, or it accepted UserID's request.
        private List<Location> VisibleLocations(Query q)
        {
            int viewerId = Id(q["UserID"]);
            var target = Store.UserByMobile(q["Mobile"]);
            if (target == null)
                return new List<Location>();
            if (target.UserID != viewerId && Store.FindRequest(viewerId, target.UserID)?.IsAuthorized != true)
                return new List<Location>();
            return Store.Locations.Where(l => l.UserID == target.UserID).OrderBy(l => l.DateTime).ToList();
        }

        private void AddMessage(int senderId, int receiverId, int mode)
        {
            Store.Messages.Add(new Message
            {
                MessageID = Store.Messages.Count == 0 ? 1 : Store.Messages.Max(m => m.MessageID) + 1,
                SenderID = senderId,
                ReceiverID = receiverId,
                MessageMode = mode,
                IsRead = false,
                AddedDate = DateTime.Now,
            });
        }

        private static object UserRow(User u) =>
            new { u.UserID, u.FirstName, u.LastName, u.Password, u.Mobile, AddedDate = Date(u.AddedDate) };

        private static object LocationRow(Location l) => new { l.Latitude, l.Longitude };

        private static string Json(object value) => JsonSerializer.Serialize(value, JsonOptions);

        private static string Date(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        // An id the app sends; 0 (nobody) when it is missing or not a number.
        private static int Id(string s) => int.TryParse(s, out int n) ? n : 0;

        // A whole day as the app sends it: MM-dd-yyyy or M-d-yyyy.
        private static bool TryParseDay(string s, out DateTime day) =>
            DateTime.TryParseExact(s, new[] { "MM-dd-yyyy", "M-d-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
    }

    /// <summary>
    /// A query string as the app sends it: parameters in order, names case-sensitive
    /// (Userid and UserID are different names), values URL-decoded.
    /// </summary>
    public class Query
    {
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public Query(string queryString)
        {
            foreach (string part in (queryString ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string name = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? "" : part.Substring(eq + 1);
                parameters.Add(new KeyValuePair<string, string>(Decode(name), Decode(value)));
            }
        }

        /// <summary>The first parameter's name, which selects what is asked.</summary>
        public string FirstName => parameters.Count == 0 ? null : parameters[0].Key;

        /// <summary>The value of the first parameter of that name, or null when there is none.</summary>
        public string this[string name] => parameters.FirstOrDefault(p => p.Key == name).Value;

        private static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
