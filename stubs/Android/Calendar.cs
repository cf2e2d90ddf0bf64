// Stand-in (stubs/Android) of the Android calendar provider and what DalneRia.Droid's
// SyncCalendarImplementation uses with it: ContentResolver, CursorLoader, cursors, ContentValues,
// CalendarContract, runtime permissions (CheckSelfPermission, ActivityCompat.RequestPermissions)
// and Java.Util.Calendar. The device's calendars, events and granted permissions are kept in a
// file beside the Properties file, so they outlive the app as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalneRia.Stubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalneRia.Stubs
{
    /// <summary>
    /// The device's data: tables "calendars" and "events" (rows by column name) and "granted"
    /// permissions, in &lt;Properties file&gt;.device.json; a new device starts from calendars.json.
    /// </summary>
    public static class DeviceData
    {
        public static string Location => Path.ChangeExtension(PropertiesFile.Location, ".device.json");

        public static JObject Read()
        {
            if (File.Exists(Location)) return JObject.Parse(File.ReadAllText(Location));
            var data = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(DeviceData).Assembly.Location), "calendars.json")));
            data["granted"] = new JArray();
            return data;
        }

        public static void Write(JObject data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Location));
            File.WriteAllText(Location, data.ToString(Formatting.Indented));
        }

        internal static bool Granted(string permission) => Read()["granted"].Values<string>().Contains(permission);
    }
}

namespace Java.Lang
{
    public class SecurityException : System.Exception
    {
        public SecurityException(string message) : base(message) { }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadCalendar = "android.permission.READ_CALENDAR";
            public const string WriteCalendar = "android.permission.WRITE_CALENDAR";
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) => this.text = text;
        public static Uri Parse(string text) => new Uri(text);
        public override string ToString() => text;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        /// <summary>The application context; permissions and content are the device's, whoever asks.</summary>
        public static Android.Content.Context Context { get; } = new Application();
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Shows the system's request for the permissions not yet granted (only calendar ones
        /// exist here); Allow grants them all. No result is sent back to the activity.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var platform = HeadlessPlatform.Current;
            var missing = permissions.Where(p => !DeviceData.Granted(p)).ToList();
            if (missing.Count == 0 || platform.Dialogs.Any(d => d.Kind == "permission")) return;
            var label = activity.GetType().GetCustomAttribute<Android.App.ActivityAttribute>()?.Label ?? "the app";
            platform.Show(new Dialog("permission", $"Allow {label} to access your calendar?", null, new[] { "Allow", "Deny" }, answer =>
            {
                if (answer != "Allow") return;
                var data = DeviceData.Read();
                foreach (var p in missing) ((JArray)data["granted"]).Add(p);
                DeviceData.Write(data);
            }));
        }
    }
}

namespace Android.Provider
{
    public sealed class CalendarContract
    {
        public sealed class Calendars
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/calendars");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarDisplayName = "calendar_displayName";
                public const string AccountName = "account_name";
            }
        }

        public sealed class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string CalendarId = "calendar_id";
                public const string Title = "title";
                public const string Description = "description";
                public const string Dtstart = "dtstart";
                public const string Dtend = "dtend";
                public const string EventTimezone = "eventTimezone";
                public const string EventEndTimezone = "eventEndTimezone";
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToPosition(int position);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public PM.Permission CheckSelfPermission(string permission) =>
            DalneRia.Stubs.DeviceData.Granted(permission) ? PM.Permission.Granted : PM.Permission.Denied;
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, int value) => Values[key] = value;
        public void Put(string key, long value) => Values[key] = value;
    }

    /// <summary>
    /// The calendar provider's tables, by the URI's first path segment. Queries honour the
    /// projection's order, a "col=value" selection and a "col ASC|DESC" order.
    /// </summary>
    public class ContentResolver
    {
        static string Table(Android.Net.Uri uri) => uri.ToString().Split('/')[3];

        static void Check(string permission)
        {
            if (!DeviceData.Granted(permission))
                throw new Java.Lang.SecurityException($"Permission Denial: the calendar provider requires {permission}");
        }

        /// <summary>
        /// Only an empty selection or a single "column=value", compared as exact text, is
        /// understood, and selectionArgs is ignored. Android's resolver treats the selection as an
        /// SQL WHERE clause with each ? filled from selectionArgs. Any other form throws
        /// NotSupportedException here, where Android would run it.
        /// </summary>
        static Func<JObject, bool> Where(string selection)
        {
            if (string.IsNullOrEmpty(selection)) return _ => true;
            var parts = selection.Split('=');
            if (parts.Length != 2) throw new NotSupportedException("Selection not supported by the stand-in: " + selection);
            return row => (string)row[parts[0].Trim()] == parts[1].Trim();
        }

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            Check(Android.Manifest.Permission.ReadCalendar);
            var rows = DeviceData.Read()[Table(uri)].Children<JObject>().Where(Where(selection));
            if (!string.IsNullOrEmpty(sortOrder))
            {
                // Only the first word and an ASC or DESC word are read. For example, "a ASC, b
                // DESC" sorts by a alone here, whereas Android applies the whole string as an SQL
                // ORDER BY.
                var order = sortOrder.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Func<JObject, object> key = r => (r[order[0]] as JValue)?.Value;
                rows = order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)
                    ? rows.OrderByDescending(key) : rows.OrderBy(key);
            }
            // A null projection throws here, whereas Android returns all columns.
            return new Cursor(rows.Select(r => projection.Select(c => (r[c] as JValue)?.Value).ToArray()).ToList());
        }

        /// <summary>
        /// Every column is stored as given. Android's calendar provider rejects an event insert
        /// that lacks required columns such as dtstart, calendar_id or eventTimezone; this stub
        /// checks none of them.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            Check(Android.Manifest.Permission.WriteCalendar);
            var data = DeviceData.Read();
            var table = (JArray)data[Table(uri)];
            // Ids are never reused (the provider's tables are AUTOINCREMENT).
            var last = (JObject)(data["last"] ??= new JObject());
            long id = Math.Max((long?)last[Table(uri)] ?? 0, table.Select(r => (long)r["_id"]).DefaultIfEmpty(0).Max()) + 1;
            last[Table(uri)] = id;
            var row = new JObject { ["_id"] = id };
            foreach (var pair in values.Values) row[pair.Key] = JToken.FromObject(pair.Value);
            table.Add(row);
            DeviceData.Write(data);
            return Android.Net.Uri.Parse(uri + "/" + id);
        }

        public int Delete(Android.Net.Uri uri, string where, string[] selectionArgs)
        {
            Check(Android.Manifest.Permission.WriteCalendar);
            var data = DeviceData.Read();
            var table = (JArray)data[Table(uri)];
            var gone = table.Children<JObject>().Where(Where(where)).ToList();
            foreach (var row in gone) row.Remove();
            DeviceData.Write(data);
            return gone.Count;
        }
    }

    public class CursorLoader : Java.Lang.Object
    {
        readonly Context context;
        readonly Android.Net.Uri uri;
        readonly string[] projection, selectionArgs;
        readonly string selection, sortOrder;

        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            this.context = context;
            this.uri = uri;
            this.projection = projection;
            this.selection = selection;
            this.selectionArgs = selectionArgs;
            this.sortOrder = sortOrder;
        }

        public Java.Lang.Object LoadInBackground() =>
            (Cursor)context.ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
    }

    sealed class Cursor : Java.Lang.Object, Android.Database.ICursor
    {
        readonly List<object[]> rows;
        int position = -1;

        public Cursor(List<object[]> rows) => this.rows = rows;

        public int Count => rows.Count;

        public bool MoveToPosition(int position)
        {
            this.position = Math.Clamp(position, -1, rows.Count);
            return position >= 0 && position < rows.Count;
        }

        public string GetString(int columnIndex) => rows[position][columnIndex]?.ToString();
        public int GetInt(int columnIndex) => Convert.ToInt32(rows[position][columnIndex]);
        public long GetLong(int columnIndex) => Convert.ToInt64(rows[position][columnIndex]);

        /// <summary>The rows are a copy in memory: there is nothing to release.</summary>
        public void Close() { }
    }
}

namespace Java.Util
{
    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, HourOfDay = 11, Minute = 12 }

    public class TimeZone : Java.Lang.Object
    {
        internal TimeZoneInfo Info { get; private set; }

        /// <summary>An unknown id gives GMT, as in Java.</summary>
        public static TimeZone GetTimeZone(string id) =>
            new TimeZone { Info = TimeZoneInfo.TryFindSystemTimeZoneById(id, out var info) ? info : TimeZoneInfo.Utc };
    }

    /// <summary>
    /// The current time in a zone; fields set are applied together when the time is read
    /// (leniently: month 12 is January of the next year), the others keep the current time's.
    /// </summary>
    public class Calendar : Java.Lang.Object
    {
        readonly TimeZoneInfo zone;
        readonly DateTime now;
        readonly Dictionary<CalendarField, int> fields = new Dictionary<CalendarField, int>();

        Calendar(TimeZoneInfo zone)
        {
            this.zone = zone;
            now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
        }

        public static Calendar GetInstance(TimeZone zone) => new Calendar(zone.Info);

        public void Set(CalendarField field, int value) => fields[field] = value;

        int Get(CalendarField field, int current) => fields.TryGetValue(field, out var value) ? value : current;

        public long TimeInMillis
        {
            get
            {
                var local = new DateTime(Get(CalendarField.Year, now.Year), 1, 1)
                    .AddMonths(Get(CalendarField.Month, now.Month - 1))
                    .AddDays(Get(CalendarField.DayOfMonth, now.Day) - 1)
                    .AddHours(Get(CalendarField.HourOfDay, now.Hour))
                    .AddMinutes(Get(CalendarField.Minute, now.Minute))
                    .AddTicks(now.Ticks % TimeSpan.TicksPerMinute);
                return new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(local, zone)).ToUnixTimeMilliseconds();
            }
        }
    }
}
