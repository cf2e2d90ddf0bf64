// Stand-in of the DalneRia app's server (stubs/Api): the schedule web pages the app's schedule
// views show in their HybridWebView ({page}.aspx, found by the last path segment, matched without
// case), plain HTML made from the same tables as the REST API. A booking calls the page's bridge
// function with its schedule id; a free slot calls it with "time|partyId|partyTypeId" (party type 1
// instructor, 2 aircraft).
using System.Globalization;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using static DalneRia.Api.Store;

namespace DalneRia.Api
{
    public static class Pages
    {
        /// <summary>Answers the page requests before the REST routes.</summary>
        public static void Map(WebApplication app, Store db) => app.Use(async (ctx, next) =>
        {
            var page = (ctx.Request.Path.Value ?? "").Split('/').Last();
            if (!page.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase)) { await next(); return; }
            var name = page.Substring(0, page.Length - 5).ToLowerInvariant();
            int status;
            string html;
            lock (db.Lock) (status, html) = new Page(db, ctx.Request.Query).Render(name);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/html; charset=utf-8";
            await ctx.Response.WriteAsync(html);
        });

        /// <summary>A schedulable party: an aircraft (type 2) or an instructor (type 1).</summary>
        record Party(int PartyID, int ID, int Type, string Name);

        class Page
        {
            readonly Store db;
            readonly IQueryCollection q;
            readonly StringBuilder body = new StringBuilder();
            Session s;

            public Page(Store db, IQueryCollection q) { this.db = db; this.q = q; }

            string Q(string name) => q[name].FirstOrDefault();
            int? QInt(string name) => int.TryParse(Q(name), out var v) ? v : null;
            bool Mine(JObject row) => row != null && Int(row, "CompanyID") == s.CompanyID;
            int Setting(string name) => Int(Get(s.Company, "Settings") as JObject, name) ?? 0;
            static string H(string text) => WebUtility.HtmlEncode(text ?? "");
            static string F(FormattableString text) => text.ToString(US);

            public (int, string) Render(string name)
            {
                if (name == "mobilemessage") return (200, Html("Message", $"<p>{H(Q("message"))}</p>"));
                var views = new[] { "entireschedulemobile2", "aircraftschedulemobile2", "instructorschedulemobile2", "customschedulemobile2",
                    "weeklyschedulemobile2", "schedulebypartymobile" };
                if (!views.Contains(name)) return (404, Html("Not found", "<p>The resource cannot be found.</p>"));
                if (!db.Sessions.TryGetValue((Q("webuserid") ?? "").Trim(), out s)) return (500, Html("Error", $"<p>{H(Routes.NoRowText)}</p>"));
                var day = ParseDate(Q("ScheduleDate"))?.Date ?? DateTime.Today;
                string title;
                switch (name)
                {
                    case "weeklyschedulemobile2":
                        var party = Weekly(QInt("ScheduledPartyID"), QInt("PartyTypeID"));
                        if (party == null) return (200, Html("Weekly schedule", "<p>Please select an aircraft or instructor.</p>"));
                        title = F($"{party.Name} week of {day:ddd M/d/yyyy}");
                        for (int i = 0; i < 7; i++)
                        {
                            // The weekly page's slots carry the aircraft or instructor id it was asked for; the app turns it into a party id.
                            Day(party, day.AddDays(i), party.ID, F($"{day.AddDays(i):ddd M/d}"));
                        }
                        return (200, Html(title, body.ToString()));
                    case "customschedulemobile2":
                        var view = db.ById("CustomView", QInt("CustomViewID"));
                        if (view == null || !Mine(view)) return (200, Html("Custom schedule", "<p>Please select a view.</p>"));
                        var ids = (Str(view, "PartyIDs") ?? "").Split('|').Select(x => int.TryParse(x, out var v) ? v : 0).ToList();
                        Days(Parties(true, true, null).Where(p => ids.Contains(p.PartyID)).OrderBy(p => ids.IndexOf(p.PartyID)), day);
                        title = F($"{Str(view, "Description")} {day:ddd M/d/yyyy}");
                        break;
                    case "aircraftschedulemobile2": Days(Parties(true, false, QInt("LocationId")), day); title = F($"Aircraft schedule {day:ddd M/d/yyyy}"); break;
                    case "instructorschedulemobile2": Days(Parties(false, true, null), day); title = F($"Instructor schedule {day:ddd M/d/yyyy}"); break;
                    case "schedulebypartymobile": Days(Parties(true, true, null), day); title = F($"Schedule by party {day:ddd M/d/yyyy}"); break;
                    default: Days(Parties(true, true, QInt("LocationId")), day); title = F($"Daily schedule {day:ddd M/d/yyyy}"); break;
                }
                return (200, Html(title, body.ToString()));
            }

            static string Html(string title, string content) =>
                $"<!DOCTYPE html>\n<html><head><title>{H(title)}</title></head><body>\n<h2>{H(title)}</h2>\n{content}</body></html>\n";

            /// <summary>The company's aircraft (of the location, when one is given) and instructors.</summary>
            IEnumerable<Party> Parties(bool aircraft, bool instructors, int? locationId)
            {
                var planes = db.T("Plane").Where(p => aircraft && Mine(p) && !Flag(p, "Deleted")
                        && (locationId is not > 0 || Int(p, "LocationID") is null || Int(p, "LocationID") == locationId))
                    .OrderBy(p => Str(p, "TailNumber")).Select(p => new Party(Int(p, "PartyID") ?? 0, Int(p, "ID") ?? 0, 2, Str(p, "TailNumber")));
                var people = db.T("Pilot").Where(p => instructors && Mine(p) && Flag(p, "Instructor") && !Flag(p, "Deleted"))
                    .OrderBy(Name).Select(p => new Party(Int(p, "PartyID") ?? 0, Int(p, "ID") ?? 0, 1, Name(p)));
                return planes.Concat(people).ToList();
            }

            /// <summary>The weekly page's party: ScheduledPartyID is the aircraft's or instructor's own id.</summary>
            Party Weekly(int? id, int? type) =>
                Parties(type == 2, type == 1, null).FirstOrDefault(p => p.ID == id);

            void Days(IEnumerable<Party> parties, DateTime day)
            {
                foreach (var p in parties)
                {
                    body.Append($"<h3>{H(p.Name)}</h3>\n");
                    Day(p, day, p.PartyID, p.Name);
                }
            }

            /// <summary>One party's bookings of a day in time order, with the free time between them inside the schedule hours.</summary>
            void Day(Party p, DateTime day, int slotId, string label)
            {
                var open = day + (ParseDate(Str(Get(s.Company, "Settings") as JObject, "ScheduleFromTime"))?.TimeOfDay ?? TimeSpan.Zero);
                var close = day + (ParseDate(Str(Get(s.Company, "Settings") as JObject, "ScheduleToTime"))?.TimeOfDay is TimeSpan t && t > TimeSpan.Zero ? t : TimeSpan.FromDays(1));
                var interval = Math.Max(Setting("ScheduleInterval"), 1);
                var bookings = db.T("Schedule").Where(r => Int(r, "ScheduledPartyID") == p.PartyID && !Flag(r, "Deleted") && Mine(r)
                        && Date(r, "StartDateTime") < day.AddDays(1) && Date(r, "EndDateTime") > day)
                    .OrderBy(r => Date(r, "StartDateTime")).ToList();
                var free = open;
                foreach (var r in bookings.Append(null))
                {
                    DateTime start = r == null ? close : Date(r, "StartDateTime").Value, end = r == null ? close : Date(r, "EndDateTime").Value;
                    if (start > close) start = close;
                    if ((start - free).TotalMinutes >= interval)
                        Clickable("free", F($"{free:M/d/yyyy h:mmtt}|{slotId}|{p.Type}"), F($"{label} free {free:HH:mm}-{start:HH:mm}"));
                    if (r == null) break;
                    var function = Str(db.ById("ScheduleFunction", Int(r, "ScheduleFunctionID")), "Description");
                    Clickable("booking", Str(r, "ScheduleID"), F($"{label} {start:HH:mm}-{end:HH:mm} {Str(r, "SchedulerDescriptor")}") + (function == null ? "" : $" ({function})"));
                    if (end > free) free = end;
                }
            }

            void Clickable(string kind, string data, string text) =>
                body.Append($"<div class=\"{kind}\" onclick=\"invokeCSharpAction('{H(data)}')\">{H(text)}</div>\n");
        }
    }
}
