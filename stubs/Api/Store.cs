// Stand-in of the DalneRia app's REST server (stubs/Api): the in-memory tables loaded from
// data.json, the sign-on sessions, and helpers to read, write and format row values.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalneRia.Api
{
    /// <summary>One signed-on session: the token the app sends as {webId}, and who it is.</summary>
    public class Session
    {
        public string Token;
        public JObject User;      // row of the User table
        public JObject Person;    // row of the Pilot table for User.PartyID (every person has one)
        public JObject Company;
        public int CompanyID, PartyID, PartyTypeID, Instructor, AppTypeID;
        /// <summary>Front desk (6), system (4) and manager (11) users act for everybody.</summary>
        public bool IsStaff => PartyTypeID == 4 || PartyTypeID == 6 || PartyTypeID == 11;
    }

    /// <summary>
    /// Tables are lists of JObject rows keyed by table name (data.json's root keys that hold an
    /// array; its "_about" text is no table). Dates are kept as ISO text ("yyyy-MM-ddTHH:mm:ss");
    /// data.json may write "@D+n HH:mm" for "today + n days", resolved at load.
    /// </summary>
    public class Store
    {
        public static readonly CultureInfo US = CultureInfo.GetCultureInfo("en-US");
        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Decimal,
        };

        public readonly Dictionary<string, List<JObject>> Tables = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Session> Sessions = new(StringComparer.OrdinalIgnoreCase);
        public readonly object Lock = new object();

        public Store(string path)
        {
            var root = Parse(File.ReadAllText(path)) as JObject ?? throw new InvalidDataException(path);
            foreach (var p in root.Properties())
                if (p.Value is JArray rows) Tables[p.Name] = rows.Select(r => (JObject)ResolveDates(r)).ToList();
        }

        public static JToken Parse(string text)
        {
            using var reader = new JsonTextReader(new StringReader(text))
            { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };
            return JToken.ReadFrom(reader);
        }

        static readonly Regex DayOffset = new(@"^@D([+-]\d+)(?: (\d{1,2}):(\d{2}))?$");

        static JToken ResolveDates(JToken t)
        {
            if (t is JObject o)
                foreach (var p in o.Properties().ToList()) p.Value = ResolveDates(p.Value);
            else if (t.Type == JTokenType.String)
            {
                var m = DayOffset.Match((string)t);
                if (m.Success)
                {
                    var d = DateTime.Today.AddDays(int.Parse(m.Groups[1].Value));
                    if (m.Groups[2].Success) d = d.AddHours(int.Parse(m.Groups[2].Value)).AddMinutes(int.Parse(m.Groups[3].Value));
                    return Iso(d);
                }
            }
            return t;
        }

        public List<JObject> T(string name)
        {
            if (!Tables.TryGetValue(name, out var list)) Tables[name] = list = new List<JObject>();
            return list;
        }

        readonly Dictionary<string, int> lastIds = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new row ID, never one used before (deleted rows' IDs are not reused).</summary>
        public int NextId(string table)
        {
            lastIds.TryGetValue(table, out var last);
            var id = Math.Max(last, T(table).Select(r => Int(r, "ID") ?? 0).DefaultIfEmpty(0).Max()) + 1;
            return lastIds[table] = id;
        }

        public JObject ById(string table, int? id) => id == null ? null : T(table).FirstOrDefault(r => Int(r, "ID") == id);

        public JObject ByParty(string table, int? partyId) => partyId == null ? null : T(table).FirstOrDefault(r => Int(r, "PartyID") == partyId);

        // ---- value helpers (names are matched without case, like Json.NET does) ----

        public static JToken Get(JObject row, string name) =>
            row == null ? null : row.GetValue(name, StringComparison.OrdinalIgnoreCase) is JToken t && t.Type != JTokenType.Null ? t : null;

        public static string Str(JObject row, string name) => Get(row, name) is JToken t
            ? (t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None)) : null;

        public static int? Int(JObject row, string name)
        {
            var t = Get(row, name);
            if (t == null) return null;
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return (int)(decimal)t;
            if (t.Type == JTokenType.Boolean) return (bool)t ? 1 : 0;
            return decimal.TryParse((string)t, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? (int)d : null;
        }

        public static decimal? Dec(JObject row, string name)
        {
            var t = Get(row, name);
            if (t == null) return null;
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return (decimal)t;
            if (t.Type == JTokenType.Boolean) return (bool)t ? 1 : 0;
            var s = ((string)t).Replace("$", "").Trim();
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
        }

        public static bool Flag(JObject row, string name) => (Int(row, name) ?? 0) != 0;

        /// <summary>Reads a date written by the app (device short date, "3/4/2021 9:30AM", "MM/dd/yy") or ISO text.</summary>
        public static DateTime? Date(JObject row, string name) => ParseDate(Str(row, name));

        static readonly string[] Formats =
        {
            "M/d/yyyy h:mmtt", "M/d/yyyy h:mm tt", "M/d/yyyy hh:mm tt", "M/d/yy h:mm tt", "M/d/yy hh:mm tt", "M/d/yy h:mmtt",
            "M/d/yyyy H:mm", "M/d/yyyy h:mm:ss tt", "M/d/yyyy", "M/d/yy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd",
        };

        public static DateTime? ParseDate(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim();
            if (DateTime.TryParseExact(s, Formats, US, DateTimeStyles.AllowWhiteSpaces, out var d)) return d;
            if (DateTime.TryParse(s, US, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            return null;
        }

        public static string Iso(DateTime? d) => d?.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>"Last, First", the way the app writes a person's name.</summary>
        public static string Name(JObject person) =>
            person == null ? null : (Str(person, "LastName") + ", " + Str(person, "FirstName")).Trim(' ', ',');

        /// <summary>Copies the named columns (those the row has) into a new row.</summary>
        public static JObject Pick(JObject row, params string[] names)
        {
            var o = new JObject();
            if (row != null)
                foreach (var n in names)
                    if (row.GetValue(n, StringComparison.OrdinalIgnoreCase) is JToken t) o[n] = t.DeepClone();
            return o;
        }

        /// <summary>Sets every listed column that is missing or null to its default (the server's COALESCE).</summary>
        public static JObject Coalesce(JObject row, params (string name, object value)[] defaults)
        {
            foreach (var (n, v) in defaults)
                if (Get(row, n) == null) row[n] = JToken.FromObject(v);
            return row;
        }

        /// <summary>
        /// Writes the scalar properties of a posted model into a stored row: "" becomes null,
        /// columns whose name says date are stored as ISO text, nested objects and the skipped
        /// names are left out.
        /// </summary>
        public static void Update(JObject row, JObject body, params string[] skip)
        {
            foreach (var p in body.Properties())
            {
                if (skip.Contains(p.Name, StringComparer.OrdinalIgnoreCase) || p.Value is JContainer) continue;
                if (p.Name.StartsWith("ListIcon", StringComparison.OrdinalIgnoreCase) || p.Name == "IsBusy" || p.Name == "WebUserID") continue;
                var v = p.Value.DeepClone();
                if (v.Type == JTokenType.String)
                {
                    var s = (string)v;
                    if (s == "") v = JValue.CreateNull();
                    else if (IsDateName(p.Name) && ParseDate(s) is DateTime d) v = Iso(d);
                }
                var existing = row.Properties().FirstOrDefault(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                if (existing != null) existing.Value = v; else row[p.Name] = v;
            }
        }

        static bool IsDateName(string n) => n.EndsWith("Date", StringComparison.OrdinalIgnoreCase) || n.EndsWith("DateTime", StringComparison.OrdinalIgnoreCase)
            || n == "DOB" || n.StartsWith("Date", StringComparison.Ordinal) || n.EndsWith("Duty", StringComparison.Ordinal) || n.StartsWith("StartDateTime") || n.StartsWith("EndDateTime");

        public static bool Contains(string value, string search) =>
            value != null && value.Contains(search ?? "", StringComparison.OrdinalIgnoreCase);

        // ---- sign-on ----

        /// <summary>Every numeric field a run reads through the app's WebUser getters; each one must be in the row.</summary>
        static readonly string[] NumericFields = (
            "AppUserID PartyID PilotID PartyTypeID CompanyID Instructor MaxFutureScheduleDays ValidateMedical ValidateBiAnnual ValidateAnnual " +
            "RequireAnnualInsurance MultiLocation Dispatch DefaultCustomViewID MultiUser BeginScheduleType ScheduleOnHalfHour UsersCanDispatch " +
            "UsersCanViewContactInfo AppTypeID ScheduleInterval DefaultScheduleDuration InstructorsCanEditPilots GMTAdjustment RequireCancelReason " +
            "RequireEstHours RequireScheduleFunctionID ValidateSolo BlockOutAdj BlockInAdj").Split(' ');

        /// <summary>Finds the User row for a login and password; null when they do not match.</summary>
        public JObject FindLogin(string login, string password) => T("User").FirstOrDefault(u =>
            string.Equals(Str(u, "Login"), login?.Trim(), StringComparison.OrdinalIgnoreCase) && Str(u, "Password") == password && !Flag(u, "Deleted"));

        /// <summary>Opens a new session for a User row and returns the app's "&lt;z:row .../&gt;" text.</summary>
        public string SignOn(JObject user)
        {
            var company = ById("Company", Int(user, "CompanyID"));
            var person = ByParty("Pilot", Int(user, "PartyID"));
            var s = new Session
            {
                Token = Guid.NewGuid().ToString("N"), User = user, Person = person, Company = company,
                CompanyID = Int(company, "ID") ?? 0, PartyID = Int(user, "PartyID") ?? 0,
                PartyTypeID = Int(person, "PartyTypeID") ?? 1, Instructor = Int(person, "Instructor") ?? 0,
                AppTypeID = Int(company, "AppTypeID") ?? 1,
            };
            Sessions[s.Token] = s;

            var f = new Dictionary<string, string> { ["WebUserID"] = s.Token };
            foreach (var n in NumericFields) f[n] = "0";
            foreach (var src in new[] { Get(company, "Settings") as JObject, Get(user, "Settings") as JObject })
                if (src != null)
                    foreach (var p in src.Properties()) f[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
            var maxDays = int.Parse(f["MaxFutureScheduleDays"]);
            f["AppUserID"] = (Int(user, "AppUserID") ?? Int(user, "ID") ?? 0).ToString();
            f["PartyID"] = s.PartyID.ToString();
            f["PilotID"] = (Int(person, "ID") ?? 0).ToString();
            f["CustomerID"] = "0";
            f["CompanyID"] = s.CompanyID.ToString();
            f["PartyTypeID"] = s.PartyTypeID.ToString();
            f["Instructor"] = s.Instructor.ToString();
            f["AppTypeID"] = s.AppTypeID.ToString();
            if (Str(user, "Permissions") is string permissions) f["Permissions"] = permissions;
            f["FirstName"] = f["UserFirstName"] = Str(person, "FirstName") ?? "";
            f["LastName"] = f["UserLastName"] = Str(person, "LastName") ?? "";
            f["CompanyName"] = Str(company, "Name") ?? "";
            f["CompanyShortName"] = Str(company, "ShortName") ?? "";
            f["MaxFutureScheduleDate"] = Iso(DateTime.Today.AddDays(maxDays));
            foreach (var n in new[] { "CompanyStartDateTime", "CompanyEndDateTime", "ScheduleFromTime", "ScheduleToTime" })
                if (!f.ContainsKey(n)) f[n] = "2000-01-01T00:00:00";

            var sb = new StringBuilder("<z:row");
            foreach (var kv in f)
                sb.Append(' ').Append(kv.Key).Append("='").Append(kv.Value.Replace("&", "&amp;").Replace("'", "&apos;").Replace("<", "&lt;").Replace(">", "&gt;")).Append('\'');
            return sb.Append("/>").ToString();
        }
    }
}
