// Stand-in of the DalneRia app's REST server (stubs/Api): the /mobileapi/api/... endpoints that the
// app's controllers (DalneRia/Controllers) call, answered from the in-memory tables of
// Store. GET bodies are JSON strings holding JSON (the app's double encoding), saves and deletes
// answer bare integers, and an unknown {webId} answers the "There is no row at position 0." error
// the app reads as a timed-out session.
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static DalneRia.Api.Store;

namespace DalneRia.Api
{
    public record Reply(int Status, string Body);

    public static class Routes
    {
        public const string NoRowText = "There is no row at position 0.";

        public static async Task Handle(HttpContext ctx, Store db)
        {
            // Split before unescaping, so an escaped '/' stays inside its segment.
            var raw = ctx.Features.Get<Microsoft.AspNetCore.Http.Features.IHttpRequestFeature>().RawTarget.Split('?')[0];
            var segs = raw.Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
            Reply reply;
            if (segs.Length < 3 || !segs[0].Equals("mobileapi", StringComparison.OrdinalIgnoreCase) || !segs[1].Equals("api", StringComparison.OrdinalIgnoreCase))
                reply = new Reply(404, "\"Not found\"");
            else
            {
                string body = null;
                if (HttpMethods.IsPost(ctx.Request.Method))
                    body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                try
                {
                    lock (db.Lock)
                        reply = new Api(db, ctx.Request.Method.ToUpperInvariant(), segs.Skip(2).ToArray(), ctx.Request.Query, body).Run();
                }
                catch (Exception ex)
                {
                    reply = new Reply(500, JsonConvert.SerializeObject(new { Message = "An error has occurred.", ExceptionMessage = ex.Message }));
                }
            }
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(reply.Body);
        }
    }

    /// <summary>One request: a[] are the path segments after "api".</summary>
    class Api
    {
        readonly Store db;
        readonly string verb;
        readonly string[] a;
        readonly IQueryCollection query;
        readonly string body;
        Session s;

        public Api(Store db, string verb, string[] a, IQueryCollection query, string body)
        { this.db = db; this.verb = verb; this.a = a; this.query = query; this.body = body; }

        // ---- replies ----

        static Reply Data(object payload) => new(200, JsonConvert.SerializeObject(JsonConvert.SerializeObject(payload)));
        static Reply Number(long n) => new(200, n.ToString());
        static readonly Reply NoRow = new(500, JsonConvert.SerializeObject(new
        { Message = "An error has occurred.", ExceptionMessage = Routes.NoRowText, ExceptionType = "System.IndexOutOfRangeException" }));
        static readonly Reply NotFound = new(404, "\"No HTTP resource was found that matches the request URI.\"");
        static int? N(string x) => int.TryParse(x, out var v) ? v : null;
        static bool Eq(string x, string y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);

        /// <summary>Search text sits between the fixed segments and the final webId, so a '/' typed into it is kept.</summary>
        string Middle(int from) => string.Join("/", a.Skip(from).Take(a.Length - from - 1));

        public Reply Run()
        {
            var r0 = a[0].ToLowerInvariant();
            int n = a.Length;
            if (r0 == "webuser" && verb == "GET")
            {
                if (n == 2 && Eq(a[1], "encoded")) return SignOn(query["id"], query["pwd"]);
                if (n == 4 && Eq(a[1], "multiuser")) return SignOnMultiUser(N(a[2]), N(a[3]));
                return NotFound;
            }
            if (verb == "POST")
            {
                if (n != 1) return NotFound;
                var b = Parse(body ?? "null") as JObject;
                if (b == null) return new Reply(400, "\"A JSON object is expected.\"");
                if (!db.Sessions.TryGetValue(Str(b, "WebUserID")?.Trim() ?? "", out s)) return NoRow;
                return r0 switch
                {
                    "schedule" => SaveSchedule(b),
                    "message" => SaveMessageParty(b),
                    "partylog" => SavePartyLog(b),
                    "logbook" => SaveLogbook(b),
                    "pilot" => SavePilot(b),
                    "dispatch" => SaveDispatch(b),
                    "dispatchcharter" => SaveDispatchHeader(b),
                    _ => NotFound,
                };
            }
            if (n < 2) return NotFound;
            if (!db.Sessions.TryGetValue(a[n - 1].Trim(), out s)) return NoRow;
            var a1 = a[1].ToLowerInvariant();
            if (verb == "DELETE")
                return r0 switch
                {
                    "schedule" when n == 4 => DeleteSchedule(N(a[1]), Eq(a[2], "True"), null, null),
                    "schedule" when n >= 6 => DeleteSchedule(N(a[1]), Eq(a[2], "True"), N(a[3]), Middle(4)),
                    "dispatch" when n == 4 => DeleteDispatch(N(a[1])),
                    "dispatchcharter" when n == 4 => DeleteDispatchHeader(N(a[1])),
                    "logbook" when n == 3 => DeleteLogbook(N(a[1])),
                    "partylog" when n == 4 && a1 == "delete" => DeletePartyLog(N(a[2])),
                    _ => NotFound,
                };
            if (verb != "GET") return NotFound;
            return r0 switch
            {
                "company" when n == 4 && a1 == "user" => CompaniesOfUser(N(a[2])),
                "company" when n == 3 && a1 == "location" => Locations(),
                "company" when n == 4 => HomePage(N(a[1]), N(a[2])),
                "account" when n == 3 => AccountPage(N(a[1])),
                "airport" when n >= 3 && a1 == "search" => Airports(Middle(2)),
                "customer" when n >= 3 && a1 == "search" => Customers(Middle(2)),
                "customer" when n == 3 => Customer(N(a[1])),
                "dispatch" when n == 2 => Dispatches(),
                "dispatch" when n == 3 => Dispatch(N(a[1])),
                "dispatch" when n == 4 => DispatchFromSchedule(N(a[2])),
                "dispatchcharter" when n == 2 => DispatchHeaders(),
                "dispatchcharter" when n == 3 => DispatchHeader(N(a[1])),
                "dispatchcharter" when n == 4 => DispatchHeaderFromSchedule(N(a[2])),
                "logbook" when n == 4 && a1 == "all" => Logbooks(N(a[2])),
                "logbook" when n == 3 => Logbook(N(a[1])),
                "message" when n == 3 => Message(N(a[1])),
                "order" when n == 3 => Order(N(a[1])),
                "resource" when n == 4 && a1 == "rates" => PartyRates(N(a[2])),
                "resource" when n == 4 && a1 == "squawks" => Squawks(N(a[2])),
                "resource" when n == 2 => Resources(),
                "resource" when n == 3 => Resource(N(a[1])),
                "partylog" when n == 3 => PartyLogs(N(a[1])),
                "pilot" when n >= 3 && a1 == "search" => Pilots(Middle(2)),
                "pilot" when n == 4 && a1 == "customviews" => CustomViews(N(a[2])),
                "pilot" when n == 3 => Pilot(N(a[1])),
                "schedule" when n == 4 && a1 == "party" => Partys(null),
                "schedule" when n == 5 && a1 == "party" => Partys(N(a[2])),
                "schedule" when n == 3 => Schedule(N(a[1])),
                "schedules" when n == 3 => Schedules(N(a[1])),
                _ => NotFound,
            };
        }

        // ---- common lookups ----

        bool Mine(JObject row) => row != null && Int(row, "CompanyID") == s.CompanyID;
        List<JObject> T(string name) => db.T(name);
        JObject Person(int? partyId) => db.ByParty("Pilot", partyId);
        JObject PlaneOf(int? partyId) => db.ByParty("Plane", partyId);
        JObject CustomerOf(int? partyId) => db.ByParty("Customer", partyId);
        int Setting(string name) => Int(Get(s.Company, "Settings") as JObject, name) ?? 0;
        static string Now() => Iso(DateTime.Now);

        string PartyName(int? partyId) =>
            Person(partyId) is JObject p ? Name(p) : PlaneOf(partyId) is JObject pl ? Str(pl, "TailNumber") : Str(CustomerOf(partyId), "DisplayName");

        /// <summary>PartyID of a posted Resource/Pilot object ("-1" or missing = none); falls back to its ID.</summary>
        int? PartyOf(JToken obj, string table)
        {
            if (obj is not JObject o) return null;
            var party = Int(o, "PartyID");
            if (party == null && Int(o, "ID") is int id && id > 0) party = Int(db.ById(table, id), "PartyID");
            return party > 0 ? party : null;
        }

        static int? IdOf(JToken obj) => obj is JObject o && Int(o, "ID") is int id && id > 0 ? id : null;

        JObject PilotOut(JObject p)
        {
            if (p == null) return null;
            var o = (JObject)p.DeepClone();
            o.Remove("CompanyID");
            o["PilotName"] = Name(p);
            if (Flag(p, "Instructor")) o["InstructorName"] = Name(p);
            var acct = T("Account").FirstOrDefault(x => Int(x, "PartyID") == Int(p, "PartyID"));
            if (acct != null) { o["AccountID"] = Int(acct, "ID"); o["Balance"] = AccountBalance(acct); }
            return Coalesce(o, ("MedicalClass", 0), ("ScheduleAccessTypeID", 0));
        }

        JObject PlaneOut(JObject pl)
        {
            if (pl == null) return null;
            var o = (JObject)pl.DeepClone();
            o["FullDescription"] = $"{Str(pl, "TailNumber")} {Str(pl, "Make")} {Str(pl, "Model")}";
            return Coalesce(o, ("CurrencyDays", 0), ("ScheduleAccessTypeID", 0));
        }

        // ---- sign-on (#1, #2) and companies (#3-#5) ----

        Reply SignOn(string login, string pwd)
        {
            var user = db.FindLogin(login, pwd);
            return user == null ? new Reply(200, "null") : new Reply(200, JsonConvert.SerializeObject(db.SignOn(user)));
        }

        Reply SignOnMultiUser(int? appUserId, int? companyId)
        {
            var user = T("User").FirstOrDefault(u => (Int(u, "AppUserID") ?? Int(u, "ID")) == appUserId && Int(u, "CompanyID") == companyId && !Flag(u, "Deleted"));
            return user == null ? new Reply(200, "null") : new Reply(200, JsonConvert.SerializeObject(db.SignOn(user)));
        }

        Reply CompaniesOfUser(int? appUserId) => Data(new
        {
            Table = T("User").Where(u => (Int(u, "AppUserID") ?? Int(u, "ID")) == appUserId && !Flag(u, "Deleted"))
                .Select(u => db.ById("Company", Int(u, "CompanyID"))).Where(c => c != null).Distinct()
                .Select(c => Pick(c, "ID", "Name", "AppTypeID")).ToList(),
        });

        Reply Locations()
        {
            var rows = T("Location").Where(Mine).Select(l => Pick(l, "ID", "Name")).ToList();
            if (rows.Count == 0) rows.Add(Pick(s.Company, "ID", "Name"));
            return Data(new { Table = rows });
        }

        bool ActiveFor(JObject m, int partyId) => Flag(m, "Active")
            && !T("MessageParty").Any(mp => Int(mp, "MessageID") == Int(m, "ID") && Int(mp, "PartyID") == partyId);

        IEnumerable<JObject> MessagesFor(int companyId, int partyId) => T("Message")
            .Where(m => Int(m, "CompanyID") == companyId && (Int(m, "PartyID") ?? partyId) == partyId);

        JObject MessageOut(JObject m, int partyId) => new JObject
        {
            ["ID"] = Int(m, "ID"), ["Description"] = Str(m, "Description") ?? "",
            ["AgreeToTerm"] = Flag(m, "AgreeToTerm"), ["Notification"] = Flag(m, "Notification"), ["Active"] = ActiveFor(m, partyId),
        };

        Reply HomePage(int? companyId, int? partyId)
        {
            var company = db.ById("Company", companyId);
            int party = partyId ?? s.PartyID, cid = companyId ?? 0;
            var msgs = MessagesFor(cid, party).ToList();
            var list = msgs.Where(m => !Flag(m, "Notification")).Select(m => MessageOut(m, party))
                .OrderByDescending(m => (bool)m["Active"]).ThenBy(m => (int?)m["ID"]).ToList();
            var companies = company == null ? new List<JObject>() : new List<JObject> { new JObject
            {
                ["ID"] = cid, ["Name"] = Str(company, "Name"), ["MemberNotes"] = Str(company, "MemberNotes") ?? "",
                ["MessageCount"] = msgs.Count(m => !Flag(m, "Notification") && ActiveFor(m, party)),
                ["NotificationCount"] = msgs.Count(m => Flag(m, "Notification") && ActiveFor(m, party)),
            } };
            return Data(new { Company = companies, MessageList = list });
        }

        // ---- messages (#26, #28) ----

        Reply Message(int? id)
        {
            var m = db.ById("Message", id);
            return Data(new { Message = Mine(m) ? new[] { MessageOut(m, s.PartyID) } : Array.Empty<JObject>() });
        }

        Reply SaveMessageParty(JObject b)
        {
            var m = db.ById("Message", Int(b, "MessageID"));
            int party = Int(b, "PartyID") ?? s.PartyID;
            if (!Mine(m)) return Number(0);
            var existing = T("MessageParty").FirstOrDefault(mp => Int(mp, "MessageID") == Int(m, "ID") && Int(mp, "PartyID") == party);
            if (existing != null) return Number(Int(existing, "ID") ?? 0);
            int id = db.NextId("MessageParty");
            T("MessageParty").Add(new JObject { ["ID"] = id, ["MessageID"] = Int(m, "ID"), ["PartyID"] = party, ["InsertDateTime"] = Iso(Date(b, "InsertDateTime") ?? DateTime.Now) });
            return Number(id);
        }

        // ---- account and orders (#6, #29) ----

        static bool IsDebit(JObject item) => (Int(item, "TransTypeID") ?? 1) == 1;

        decimal AccountBalance(JObject acct) => T("AccountItem").Where(i => Int(i, "AccountID") == Int(acct, "ID"))
            .Sum(i => (IsDebit(i) ? -1 : 1) * (Dec(i, "TransAmount") ?? 0));

        JObject AccountSummary(int partyId)
        {
            var acct = T("Account").FirstOrDefault(x => Int(x, "PartyID") == partyId);
            var items = acct == null ? new List<JObject>() : T("AccountItem").Where(i => Int(i, "AccountID") == Int(acct, "ID")).ToList();
            decimal balance = acct == null ? 0 : AccountBalance(acct);
            var deposit = items.Where(i => !IsDebit(i) && Int(i, "OrderID") == null).OrderByDescending(i => Date(i, "TransDate")).FirstOrDefault();
            return new JObject
            {
                ["ID"] = Int(acct, "ID") ?? 0, ["PartyID"] = partyId, ["Balance"] = balance, ["LastDepositAmount"] = Dec(deposit, "TransAmount"),
                ["PilotName"] = PartyName(partyId), ["TotalRecordCount"] = items.Count,
                ["PositiveBalance"] = Math.Max(balance, 0), ["NegativeBalance"] = Math.Min(balance, 0),
            };
        }

        JObject ItemOut(JObject i, decimal running)
        {
            var o = Pick(i, "ID", "AccountID", "OrderID", "TransTypeID", "TransDate", "TransNumber", "TransDescription", "PaymentTypeID", "PaymentTypeDescription");
            o["TransAmount"] = (Dec(i, "TransAmount") ?? 0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            o["Balance"] = running;
            return o;
        }

        Reply AccountPage(int? partyId)
        {
            int party = partyId ?? s.PartyID;
            var summary = AccountSummary(party);
            var items = T("AccountItem").Where(i => Int(i, "AccountID") == (int)summary["ID"]).ToList();
            // running balance in time order; the list shows newest first with an order's charge followed by its payments
            decimal run = 0;
            var balances = items.OrderBy(i => Date(i, "TransDate")).ThenBy(i => Int(i, "ID"))
                .ToDictionary(i => i, i => run += (IsDebit(i) ? -1 : 1) * (Dec(i, "TransAmount") ?? 0));
            DateTime? GroupDate(JObject i) => Int(i, "OrderID") is int oid ? Date(db.ById("Order", oid), "OrderDate") ?? Date(i, "TransDate") : Date(i, "TransDate");
            var rows = items.OrderByDescending(GroupDate).ThenBy(i => Int(i, "OrderID") ?? 0).ThenBy(i => IsDebit(i) ? 0 : 1).ThenBy(i => Int(i, "ID"))
                .Select(i => ItemOut(i, balances[i])).ToList();
            var person = Person(party);
            return Data(new { Account = new[] { summary }, AccountItem = rows, Pilot = person == null ? Array.Empty<JObject>() : new[] { PilotOut(person) } });
        }

        Reply Order(int? id)
        {
            var o = db.ById("Order", id);
            if (!Mine(o)) return Data(new { Order = Array.Empty<object>(), OrderItem = Array.Empty<object>() });
            var acct = db.ById("Account", Int(o, "AccountID"));
            int party = Int(acct, "PartyID") ?? Int(o, "PartyID") ?? 0;
            var summary = AccountSummary(party);
            var items = T("OrderItem").Where(i => Int(i, "OrderID") == id).Select(i =>
            {
                var r = Pick(i, "ID", "OrderID", "OrderItemTypeID", "OrderItemTypeDescription", "ItemDescription", "UnitPrice", "NumberOfUnits", "TransTypeID");
                r["Total"] = Dec(i, "Total") ?? (Dec(i, "UnitPrice") ?? 0) * (Dec(i, "NumberOfUnits") ?? 0);
                return Coalesce(r, ("TransTypeID", 1));
            }).ToList();
            var payments = T("AccountItem").Where(i => Int(i, "OrderID") == id && !IsDebit(i)).OrderBy(i => Date(i, "TransDate")).Select(i => ItemOut(i, 0)).ToList();
            decimal total = items.Sum(i => (decimal)i["Total"]), paid = payments.Sum(p => Dec(p, "TransAmount") ?? 0);
            var order = Pick(o, "ID", "OrderDate", "AccountID", "Notes", "InvoiceNumber");
            order["PartyID"] = party; order["PilotName"] = PartyName(party); order["Total"] = total; order["AmountPaid"] = paid;
            order["Paid"] = paid >= total ? 1 : 0; order["AccountBalance"] = (decimal)summary["Balance"];
            Coalesce(order, ("TypeID", 0), ("AutoApplyPayments", 0), ("SplitOrder", 0), ("Reconciled", 0), ("ProcessCreditCards", 0),
                ("PilotCreditCardOnFile", 0), ("CustomerAccounting", 0), ("BlockRates", 0));
            var person = Person(party);
            return Data(new
            {
                Order = new[] { order }, OrderItem = items, Pilot = new[] { person == null ? new JObject { ["PilotName"] = PartyName(party) } : PilotOut(person) },
                Account = new[] { summary }, AccountItem = payments,
            });
        }

        // ---- airports and customers (#7, #9, #10) ----

        Reply Airports(string q) => Data(new
        {
            Table = T("Airport").Where(x => Contains(Str(x, "Identifier"), q) || Contains(Str(x, "Name"), q))
                .OrderBy(x => Str(x, "Identifier")).Select(x => Pick(x, "ID", "Identifier", "Name", "City")).ToList(),
        });

        Reply Customers(string q) => Data(new
        {
            Table = T("Customer").Where(c => Mine(c) && !Flag(c, "Deleted") && (Contains(Str(c, "DisplayName"), q) || Contains(Str(c, "FullName"), q) || Contains(Str(c, "CompanyName"), q)))
                .OrderBy(c => Str(c, "DisplayName")).Select(c => Pick(c, "ID", "PartyID", "DisplayName", "FullName", "CompanyName", "City", "MobileNumber", "EmailAddress")).ToList(),
        });

        JObject UserOut(int? partyId, string email) => T("User").FirstOrDefault(u => Int(u, "PartyID") == partyId) is JObject u
            ? Pick(u, "ID", "PartyID", "Login", "Password", "EmailAddress")
            : new JObject { ["ID"] = "", ["PartyID"] = partyId?.ToString(), ["Login"] = "", ["Password"] = "", ["EmailAddress"] = email ?? "" };

        Reply Customer(int? id)
        {
            var c = db.ById("Customer", id);
            if (!Mine(c)) return Data(new { Customer = Array.Empty<object>() });
            var o = (JObject)c.DeepClone();
            o["AddressState"] = Str(c, "State");
            return Data(new
            {
                Customer = new[] { o }, User = new[] { UserOut(Int(c, "PartyID"), Str(c, "EmailAddress")) },
                Party = new[] { new JObject { ["ID"] = Str(c, "PartyID"), ["CompanyID"] = s.CompanyID.ToString() } },
            });
        }

        // ---- pilots (#34-#37) ----

        Reply Pilots(string q) => Data(new
        {
            Table = T("Pilot").Where(p => Mine(p) && !Flag(p, "Deleted") && (Int(p, "PartyTypeID") ?? 1) == 1
                    && (Contains(Str(p, "FirstName"), q) || Contains(Str(p, "LastName"), q) || Contains(Name(p), q) || Contains($"{Str(p, "FirstName")} {Str(p, "LastName")}", q)))
                .OrderBy(p => Str(p, "LastName")).ThenBy(p => Str(p, "FirstName"))
                .Select(p =>
                {
                    var o = Pick(p, "ID", "PartyID", "FirstName", "LastName", "MiddleInitial", "HomeNumber", "WorkNumber", "CellPagerNumber", "Instructor");
                    o["PilotName"] = Name(p);
                    return o;
                }).ToList(),
        });

        Reply Pilot(int? id)
        {
            var p = db.ById("Pilot", id);
            if (!Mine(p)) return Data(new { Pilot = Array.Empty<object>(), User = Array.Empty<object>(), Party = Array.Empty<object>() });
            return Data(new
            {
                Pilot = new[] { PilotOut(p) }, User = new[] { UserOut(Int(p, "PartyID"), Str(p, "EmailAddress")) },
                Party = new[] { new JObject { ["ID"] = Str(p, "PartyID"), ["CompanyID"] = s.CompanyID.ToString() } },
            });
        }

        Reply SavePilot(JObject b)
        {
            var p = db.ById("Pilot", Int(b, "ID"));
            if (!Mine(p)) return Number(0);
            bool self = Int(p, "PartyID") == s.PartyID;
            if (!self && !s.IsStaff && !(s.Instructor == 1 && Setting("InstructorsCanEditPilots") == 1)) return Number(-1600);
            Update(p, b, "ID", "PartyID", "CompanyID", "PartyTypeID", "Instructor", "PilotImage", "Balance", "AccountID", "PilotName",
                "InstructorName", "StudentName", "Login", "Password", "Deleted", "User");
            var user = T("User").FirstOrDefault(x => Int(x, "PartyID") == Int(p, "PartyID"));
            if (b["User"] is JObject u)
            {
                // A pilot with no sign-on gets a User row once a sign-on is given.
                if (user == null && !string.IsNullOrWhiteSpace(Str(u, "Login")))
                    T("User").Add(user = new JObject { ["ID"] = db.NextId("User"), ["CompanyID"] = s.CompanyID, ["PartyID"] = Int(p, "PartyID") });
                if (user != null)
                {
                    if (!string.IsNullOrWhiteSpace(Str(u, "Login"))) user["Login"] = Str(u, "Login").Trim();
                    if (!string.IsNullOrEmpty(Str(u, "Password"))) user["Password"] = Str(u, "Password");
                    if (Str(u, "EmailAddress") is string mail) user["EmailAddress"] = mail;
                }
            }
            return Number(Int(p, "ID") ?? 0);
        }

        Reply CustomViews(int? partyId) => Data(new
        {
            Table = T("CustomView").Where(v => Int(v, "PartyID") == partyId || (Int(v, "PartyID") == null && Mine(v)))
                .Select(v => Coalesce(Pick(v, "ID", "PartyID", "Description", "DefaultView", "WeeklyView", "Wireless"),
                    ("ID", 0), ("PartyID", 0), ("DefaultView", 0), ("WeeklyView", 0), ("Wireless", 0))).ToList(),
        });

        // ---- journal (#31-#33) ----

        Reply PartyLogs(int? partyId) => Data(new
        {
            Table = T("PartyLog").Where(l => Int(l, "PartyID") == partyId && Mine(l))
                .OrderByDescending(l => Date(l, "LogEntryDate")).ThenByDescending(l => Int(l, "ID"))
                .Select(l =>
                {
                    var o = Pick(l, "ID", "PartyID", "CompanyID", "LogEntry", "LogEntryDate", "InsertPartyID", "InsertDateTime", "UpdatePartyID", "UpdateDateTime");
                    o["InstructorName"] = PartyName(Int(l, "InsertPartyID"));
                    return Coalesce(o, ("ID", 0), ("PartyID", 0), ("CompanyID", 0), ("InsertPartyID", 0), ("UpdatePartyID", 0), ("LogEntryDate", Iso(DateTime.Today)));
                }).ToList(),
        });

        Reply SavePartyLog(JObject b)
        {
            int? party = Int(b, "PartyID");
            var entry = Str(b, "LogEntry");
            if (party == null || Person(party) is not JObject person || !Mine(person) || string.IsNullOrWhiteSpace(entry)) return Number(0);
            var row = Int(b, "ID") is int id && id > 0 ? db.ById("PartyLog", id) : null;
            if (row == null)
            {
                row = new JObject { ["ID"] = db.NextId("PartyLog"), ["PartyID"] = party, ["CompanyID"] = s.CompanyID, ["InsertPartyID"] = s.PartyID, ["InsertDateTime"] = Now() };
                T("PartyLog").Add(row);
            }
            row["LogEntry"] = entry;
            row["LogEntryDate"] = Iso(Date(b, "LogEntryDate") ?? DateTime.Today);
            row["UpdatePartyID"] = s.PartyID;
            row["UpdateDateTime"] = Now();
            return Number(Int(row, "ID") ?? 0);
        }

        Reply DeletePartyLog(int? id)
        {
            var row = db.ById("PartyLog", id);
            if (!Mine(row) || !(s.IsStaff || Int(row, "InsertPartyID") == s.PartyID)) return Number(0);
            T("PartyLog").Remove(row);
            return Number(1);
        }

        // ---- logbook (#21-#24) ----

        Reply Logbooks(int? pilotId)
        {
            var rows = Mine(db.ById("Pilot", pilotId))
                ? T("Logbook").Where(l => Int(l, "PilotID") == pilotId).OrderByDescending(l => Date(l, "LogDate")).ThenByDescending(l => Int(l, "ID"))
                    .Select(l => Pick(l, "ID", "PilotID", "LogDate", "DepartureFrom", "DepartureTo", "AircraftMakeModel", "AircraftIdentifier", "InstructorName", "TotalTime")).ToList()
                : new List<JObject>();
            return Data(new { Table = rows });
        }

        Reply Logbook(int? id)
        {
            var l = db.ById("Logbook", id);
            var p = db.ById("Pilot", Int(l, "PilotID"));
            if (l == null || !Mine(p)) return Data(new { Logbook = Array.Empty<object>(), Pilot = Array.Empty<object>() });
            // the page converts every number box back with Convert.ToInt16/ToDecimal, so none may be empty
            var o = (JObject)l.DeepClone();
            foreach (var c in LogbookNumbers) Coalesce(o, (c, 0));
            return Data(new { Logbook = new[] { o }, Pilot = new[] { PilotOut(p) } });
        }

        static readonly string[] LogbookNumbers = ("NumOfApproaches NumOfNonPrecApproaches NumOfDayLandings NumOfNightLandings AircraftSEL AircraftMEL HighPerf " +
            "Complex AircraftOther CrossCountry HelicopterRecip HelicopterTurbine Day Night ActualInstrument SimulatedInstrument Simulator SoloSimulator " +
            "DualReceived SoloTime OtherTime PilotInCommand SecondInCommand DutyTime DualGivenSEL DualGivenMEL BriefTime DualGivenHeliRecip " +
            "DualGivenHeliTurbine TotalTime").Split(' ');

        Reply SaveLogbook(JObject b)
        {
            var row = Int(b, "ID") is int id && id > 0 ? db.ById("Logbook", id) : null;
            int? pilotId = Int(b, "PilotID") ?? Int(row, "PilotID") ?? Int(s.Person, "ID");
            if (!Mine(db.ById("Pilot", pilotId)) || (Int(b, "ID") > 0 && row == null)) return Number(0);
            if (row == null) T("Logbook").Add(row = new JObject { ["ID"] = db.NextId("Logbook") });
            Update(row, b, "ID", "Pilot", "IsRefreshing", "PilotID");
            row["PilotID"] = pilotId;
            return Number(Int(row, "ID") ?? 0);
        }

        Reply DeleteLogbook(int? id)
        {
            var row = db.ById("Logbook", id);
            if (row == null || !Mine(db.ById("Pilot", Int(row, "PilotID")))) return Number(0);
            T("Logbook").Remove(row);
            return Number(1);
        }

        // ---- aircraft (#30, #38-#40) ----

        Reply Resources() => Data(new
        {
            Table = T("Plane").Where(p => Mine(p) && !Flag(p, "Deleted")).OrderBy(p => Str(p, "TailNumber"))
                .Select(p => Pick(p, "ID", "PartyID", "Make", "Model", "TailNumber", "AircraftIdentifier", "Year", "Equipment", "LocationID")).ToList(),
        });

        IEnumerable<JObject> OpenSquawks(int? planeId) => T("Squawk").Where(q => Int(q, "PlaneID") == planeId && !Flag(q, "Closed"))
            .OrderByDescending(q => Date(q, "SquawkDate"))
            .Select(q => Coalesce(Pick(q, "ID", "PlaneID", "SquawkDate", "Description", "SquawkTypeDescription", "PilotName", "Closed", "ClosedDate", "Resolution"), ("Closed", 0)));

        IEnumerable<JObject> Rates(int? partyId) => T("PartyRate").Where(r => Int(r, "PartyID") == partyId)
            .Select(r => new JObject { ["Description"] = Str(r, "Description"), ["Rate"] = (Dec(r, "Rate") ?? 0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) });

        Reply Resource(int? id)
        {
            var p = db.ById("Plane", id);
            if (!Mine(p)) return Data(new { Plane = Array.Empty<object>() });
            return Data(new { Plane = new[] { PlaneOut(p) } });
        }

        Reply Squawks(int? planeId) => Data(new { Table = Mine(db.ById("Plane", planeId)) ? OpenSquawks(planeId).ToList() : new List<JObject>() });

        Reply PartyRates(int? partyId) => Data(new { PartyRate = Rates(partyId).ToList() });

        // ---- schedule (#41-#47) ----

        static readonly int[] ResourceTypes = { 1, 3, 4, 8, 11, 13, 14 };

        static int RoleOrder(JObject r) => Int(r, "ScheduleTypeID") is int t ? (ResourceTypes.Contains(t) ? 0 : t == 10 ? 2 : 1) : 3;

        static bool Deleted(JObject r) => Flag(r, "Deleted");

        /// <summary>The rows of one booking (one per linked party, same ScheduleID), resource row first.</summary>
        List<JObject> Booking(int? scheduleId) => T("Schedule").Where(r => Int(r, "ScheduleID") == scheduleId && !Deleted(r) && Mine(r))
            .OrderBy(RoleOrder).ThenBy(r => Int(r, "ID")).ToList();

        string FunctionName(int? id) => Str(db.ById("ScheduleFunction", id), "Description");

        JObject DispatchOfBooking(int? scheduleId) => s.AppTypeID == 3
            ? T("DispatchHeader").FirstOrDefault(d => Int(d, "ScheduleID") == scheduleId && Mine(d))
            : T("Dispatch").FirstOrDefault(d => Int(d, "ScheduleID") == scheduleId && Int(d, "DispatchHeaderID") == null && Mine(d));

        Reply Partys(int? locationId)
        {
            var pilots = T("Pilot").Where(p => Mine(p) && Flag(p, "Instructor") && !Flag(p, "Deleted")).OrderBy(Name).Select(p =>
            {
                var o = Pick(p, "ID", "PartyID", "FirstName", "LastName", "ScheduleAccessTypeID", "Instructor", "InstructorTypeID");
                o["PilotName"] = o["InstructorName"] = Name(p);
                return Coalesce(o, ("ScheduleAccessTypeID", 0));
            }).ToList();
            var planes = T("Plane").Where(p => Mine(p) && !Flag(p, "Deleted") && (locationId is not > 0 || Int(p, "LocationID") is null || Int(p, "LocationID") == locationId))
                .OrderBy(p => Str(p, "TailNumber")).Select(p =>
                {
                    var o = Pick(p, "ID", "PartyID", "TailNumber", "Make", "Model", "AircraftIdentifier", "ScheduleAccessTypeID", "CurrentHobbs", "Tach1", "Tach2",
                        "Landings", "Cycles", "Cycles2", "CurrentAPU", "APUCycles", "LocationID");
                    o["FullDescription"] = $"{Str(p, "TailNumber")} {Str(p, "Make")} {Str(p, "Model")}";
                    return Coalesce(o, ("ScheduleAccessTypeID", 0));
                }).ToList();
            var functions = T("ScheduleFunction").Where(f => Mine(f) && (Int(f, "Active") ?? 1) != 0)
                .Select(f => Coalesce(Pick(f, "ID", "CompanyID", "Description", "UsersCanSchedule", "InstructorsCanSchedule", "Rate", "ColorCode"),
                    ("Rate", 0), ("UsersCanSchedule", 1), ("InstructorsCanSchedule", 1))).ToList();
            var cancellations = T("Cancellation").Where(Mine).Select(c => Pick(c, "ID", "CompanyID", "Description")).ToList();
            return Data(new { Pilot = pilots, Plane = planes, ScheduleFunction = functions, Cancellation = cancellations });
        }

        /// <summary>A Schedule row of #44 (Models.Schedule names; no StartTime/Pilot/Plane/Customer/Dispatch columns).</summary>
        JObject ScheduleOut(JObject r, List<JObject> booking)
        {
            var o = Pick(r, "ID", "ScheduleID", "ScheduleTypeID", "ScheduledPartyID", "SchedulerPartyID", "SchedulerDescriptor", "StartDateTime", "EndDateTime",
                "ScheduleFunctionID", "CancellationID", "Confirmed", "Notes", "EstDuration", "Status", "Deleted", "InsertDateTime", "UpdateDateTime");
            o["OriginalScheduleID"] = Int(r, "ScheduleID");
            o["ScheduleFunctionDescription"] = FunctionName(Int(r, "ScheduleFunctionID"));
            o["ScheduledDescriptor"] = PartyName(Int(r, "ScheduledPartyID"));
            o["Ordinal"] = booking.IndexOf(r);
            o["Duration"] = (int)((Date(r, "EndDateTime") - Date(r, "StartDateTime"))?.TotalMinutes ?? 0);
            o["LinkedScheduleExists"] = booking.Count > 1;
            o["DispatchID"] = Int(DispatchOfBooking(Int(r, "ScheduleID")), "ID");
            return Coalesce(o, ("Confirmed", 0), ("Deleted", 0), ("Status", 0), ("EstDuration", 0), ("Notes", ""), ("CancellationID", 0), ("ScheduleFunctionID", 0));
        }

        Reply Schedule(int? id)
        {
            if (id is not > 0)
                return Data(new
                {
                    Schedule = new[] { new JObject
                    {
                        ["ID"] = -1, ["ScheduleID"] = -1, ["ScheduleTypeID"] = s.AppTypeID == 3 ? 8 : 1, ["SchedulerPartyID"] = 0, ["SchedulerDescriptor"] = "",
                        ["ScheduleFunctionID"] = 0, ["CancellationID"] = 0, ["Confirmed"] = 0, ["Status"] = 0, ["EstDuration"] = 0, ["Notes"] = "", ["Deleted"] = 0,
                    } },
                    Dispatch = Array.Empty<object>(),
                });
            var booking = Booking(id);
            if (booking.Count == 0) return Data(new { Schedule = Array.Empty<object>(), Dispatch = Array.Empty<object>() });
            var d = DispatchOfBooking(id);
            var payload = new JObject
            {
                ["Schedule"] = new JArray(booking.Select(r => ScheduleOut(r, booking))),
                ["Dispatch"] = new JArray(new JObject { ["DispatchID"] = Int(d, "ID"), ["ID"] = Int(d, "ID"), ["ScheduleID"] = id, ["Closed"] = Int(d, "Closed") ?? 0 }),
            };
            if (CustomerOf(Int(booking[0], "SchedulerPartyID")) is JObject c)
                payload["Customer"] = new JArray(Pick(c, "ID", "PartyID", "DisplayName", "FullName", "CompanyName"));
            return Data(payload);
        }

        /// <summary>An Activity row of #43: the party it books (plane or person) and who booked it.</summary>
        JObject ActivityOut(JObject r, List<JObject> booking)
        {
            int? party = Int(r, "ScheduledPartyID"), scheduler = Int(r, "SchedulerPartyID");
            var o = Pick(r, "ID", "ScheduleID", "ScheduleTypeID", "StartDateTime", "EndDateTime", "Confirmed", "Notes", "SchedulerPartyID");
            o["OriginalScheduleID"] = Int(r, "ScheduleID");
            o["PartyID"] = party;
            o["Deleted"] = 0;
            o["Ordinal"] = booking.IndexOf(r);
            o["Duration"] = (int)((Date(r, "EndDateTime") - Date(r, "StartDateTime"))?.TotalMinutes ?? 0);
            o["GMTAdjustment"] = Setting("GMTAdjustment");
            o["IsInstructor"] = s.Instructor;
            o["ScheduleFunctionDescription"] = FunctionName(Int(r, "ScheduleFunctionID"));
            o["DispatchID"] = Int(DispatchOfBooking(Int(r, "ScheduleID")), "ID");
            var who = Person(scheduler);
            o["PilotName"] = who != null ? Name(who) : Str(r, "SchedulerDescriptor") ?? PartyName(scheduler);
            o["FirstName"] = Str(who, "FirstName");
            o["LastName"] = Str(who, "LastName");
            o["DisplayName"] = Str(CustomerOf(scheduler), "DisplayName") ?? o["PilotName"];
            if (PlaneOf(party) is JObject pl)
            {
                o["PlaneID"] = Int(pl, "ID"); o["TailNumber"] = Str(pl, "TailNumber"); o["Make"] = Str(pl, "Make"); o["Model"] = Str(pl, "Model");
            }
            else if (Person(party) is JObject p)
            {
                o["InstructorID"] = Int(p, "ID"); o["InstructorName"] = Name(p);
                o["InstructorFirstName"] = Str(p, "FirstName"); o["InstructorLastName"] = Str(p, "LastName");
            }
            return Coalesce(o, ("Confirmed", 0), ("Notes", ""));
        }

        Reply Schedules(int? partyId)
        {
            var ids = T("Schedule").Where(r => !Deleted(r) && Mine(r) && (Int(r, "ScheduledPartyID") == partyId || Int(r, "SchedulerPartyID") == partyId))
                .Select(r => Int(r, "ScheduleID")).Distinct();
            var rows = ids.Select(Booking).Where(b => b.Count > 0 && b.Max(r => Date(r, "EndDateTime")) >= DateTime.Today)
                .OrderBy(b => Date(b[0], "StartDateTime")).ThenBy(b => Int(b[0], "ScheduleID"))
                .SelectMany(b => b.Select(r => ActivityOut(r, b))).ToList();
            return Data(new { Table = rows });
        }

        static readonly int[] InstructorTypes = { 2, 5, 9 };

        Reply SaveSchedule(JObject b)
        {
            int? res = PartyOf(b["SelectedResource"], "Plane"), ins = PartyOf(b["SelectedInstructor"], "Pilot"), ins2 = PartyOf(b["SelectedInstructor2"], "Pilot");
            int fn = Int(b, "ScheduleFunctionID") ?? 0, type = Int(b, "ScheduleTypeID") ?? 0;
            if (res == null && ins == null && ins2 == null && Int(b, "ScheduledPartyID") is int sp && sp > 0)
            {
                if (PlaneOf(sp) != null) res = sp; else if (Person(sp) != null) ins = sp;
            }
            if (res == null && ins == null && ins2 == null) return Number(-1600);
            foreach (var pty in new[] { res, ins, ins2 })
                if (pty != null && !Mine(PlaneOf(pty) ?? Person(pty))) return Number(-1600);
            DateTime? s1 = Date(b, "StartDateTime"), e1 = Date(b, "EndDateTime"), s2 = Date(b, "StartDateTime2") ?? s1, e2 = Date(b, "EndDateTime2") ?? e1;
            if ((res != null && (s1 == null || e1 == null || e1 < s1)) || ((ins ?? ins2) != null && (s2 == null || e2 == null || e2 < s2)))
                return new Reply(400, "\"Start and end date times are required, and the end must not come before the start.\"");

            // the booking being edited
            int existing = Int(b, "ScheduleID") is int sid && sid > 0 ? sid : Int(db.ById("Schedule", Int(b, "ID")), "ScheduleID") ?? 0;
            var old = existing > 0 ? Booking(existing) : new List<JObject>();
            if (existing > 0 && old.Count == 0) return Number(-600);
            if (old.Count > 0 && !s.IsStaff && s.Instructor == 0 && Int(old[0], "SchedulerPartyID") != s.PartyID) return Number(-1600);

            int maxDays = Setting("MaxFutureScheduleDays");
            var first = res != null ? s1 : s2;
            if (!s.IsStaff && maxDays > 0 && first > DateTime.Today.AddDays(maxDays + 1)) return Number(-200);

            // conflict: another live booking of the same aircraft or instructor that overlaps
            var slots = new List<(int party, DateTime start, DateTime end, int role)>();
            if (res != null) slots.Add((res.Value, s1.Value, e1.Value, 0));
            if (ins != null) slots.Add((ins.Value, s2.Value, e2.Value, 1));
            if (ins2 != null && ins2 != ins) slots.Add((ins2.Value, s2.Value, e2.Value, 2));
            foreach (var slot in slots)
                if (T("Schedule").Any(r => !Deleted(r) && Int(r, "ScheduledPartyID") == slot.party && Int(r, "ScheduleID") != existing
                        && Date(r, "StartDateTime") < slot.end && slot.start < Date(r, "EndDateTime")))
                    return Number(-100);

            int scheduler = Int(b, "SchedulerPartyID") ?? 0;
            if (scheduler == 0 && old.Count > 0) scheduler = Int(old[0], "SchedulerPartyID") ?? 0;
            if (scheduler == 0 && !s.IsStaff && s.Instructor == 0) scheduler = s.PartyID;
            if (fn == -2 && res != null) { scheduler = res.Value; type = 4; }
            var descriptor = Str(b, "SchedulerDescriptor");
            if (string.IsNullOrWhiteSpace(descriptor)) descriptor = fn == -2 ? "Maintenance" : PartyName(scheduler);

            int resType = type == 4 ? 4 : ResourceTypes.Contains(type) ? type : s.AppTypeID == 3 ? 8 : 1;
            int insType = InstructorTypes.Contains(type) ? type : s.AppTypeID == 3 ? 9 : res != null ? 2 : 5;
            var oldIds = new Queue<int>(old.Select(r => Int(r, "ID") ?? 0));
            var inserted = old.Count > 0 ? Str(old[0], "InsertDateTime") : Now();
            int? insertedBy = old.Count > 0 ? Int(old[0], "InsertPartyID") : s.PartyID;
            int confirmed = old.Count > 0 ? Int(old[0], "Confirmed") ?? 0 : Int(b, "Confirmed") ?? 0;
            foreach (var r in old) T("Schedule").Remove(r);

            int scheduleId = existing;
            foreach (var slot in slots.OrderBy(x => x.role))
            {
                int id = oldIds.Count > 0 ? oldIds.Dequeue() : db.NextId("Schedule");
                if (scheduleId <= 0) scheduleId = id;
                T("Schedule").Add(new JObject
                {
                    ["ID"] = id, ["ScheduleID"] = scheduleId, ["CompanyID"] = s.CompanyID,
                    ["ScheduleTypeID"] = slot.role == 0 ? resType : slot.role == 1 ? insType : 10,
                    ["ScheduledPartyID"] = slot.party, ["SchedulerPartyID"] = scheduler, ["SchedulerDescriptor"] = descriptor,
                    ["StartDateTime"] = Iso(slot.start), ["EndDateTime"] = Iso(slot.end),
                    ["ScheduleFunctionID"] = fn, ["CancellationID"] = Int(b, "CancellationID") ?? 0, ["Notes"] = Str(b, "Notes") ?? "",
                    ["EstDuration"] = Dec(b, "EstDuration") ?? 0, ["Confirmed"] = confirmed, ["Status"] = Int(b, "Status") ?? 0, ["Deleted"] = 0,
                    ["InsertDateTime"] = inserted, ["InsertPartyID"] = insertedBy, ["UpdateDateTime"] = Now(), ["UpdatePartyID"] = s.PartyID,
                });
            }
            return Number(scheduleId);
        }

        Reply DeleteSchedule(int? id, bool offBlock, int? cancellationId, string comments)
        {
            var booking = Booking(id);
            if (booking.Count == 0) return Number(-600);
            if (!s.IsStaff && s.Instructor == 0 && Int(booking[0], "SchedulerPartyID") != s.PartyID) return Number(-1600);
            foreach (var r in booking)
            {
                r["Deleted"] = 1;
                r["CancellationID"] = cancellationId ?? 0;
                r["CancelledNotes"] = comments ?? "";
                r["CancelledDate"] = Now();
                r["OffBlock"] = offBlock ? 1 : 0;
                r["UpdatePartyID"] = s.PartyID;
            }
            return Number(id ?? 0);
        }

        // ---- dispatch (#11-#15) ----

        static readonly string[] DispatchColumns =
        {
            "ScheduleID", "PlaneID", "PilotID", "PilotID2", "InstructorID", "InstructorID2", "DispatchDate", "DateOut", "DateOff", "DateOn", "DateIn",
            "BeginHobbs", "EndHobbs", "BeginTach1", "EndTach1", "BeginTach2", "EndTach2", "BeginAPU", "EndAPU", "InstructorTime", "InstructorGroundTime",
            "DutyTime", "Closed", "Notes", "PilotNotes", "PlaneNotes", "FromAirportID", "ToAirportID", "FuelBegin", "FuelUsed", "GallonsAdded",
            "BeginLandings", "Landings", "NightLandings", "BeginCycles", "Cycles", "BeginCycles2", "Cycles2", "BeginAPUCycles", "APUCycles",
            "PrecisionApproaches", "NonPrecisionApproaches", "InstrumentTime", "NightTime", "ScheduleFunctionID", "ScheduleTypeID", "CharterLegID",
        };

        static void CopyColumns(JObject row, JObject body, string[] columns)
        {
            var picked = new JObject();
            foreach (var c in columns)
                if (body.GetValue(c, StringComparison.OrdinalIgnoreCase) is JToken t) picked[c] = t.DeepClone();
            Update(row, picked);
        }

        /// <summary>A dispatch (or charter leg) with the names the lists and pages show.</summary>
        JObject DispatchOut(JObject d)
        {
            var o = (JObject)d.DeepClone();
            o["DispatchID"] = Int(d, "ID");
            var pl = db.ById("Plane", Int(d, "PlaneID"));
            o["TailNumber"] = Str(pl, "TailNumber"); o["Make"] = Str(pl, "Make"); o["Model"] = Str(pl, "Model"); o["AircraftIdentifier"] = Str(pl, "AircraftIdentifier");
            o["PilotName"] = Name(db.ById("Pilot", Int(d, "PilotID")));
            o["InstructorName"] = Name(db.ById("Pilot", Int(d, "InstructorID")));
            o["InstructorName2"] = Name(db.ById("Pilot", Int(d, "InstructorID2")));
            o["FromAirport"] = Str(db.ById("Airport", Int(d, "FromAirportID")), "Identifier");
            o["ToAirport"] = Str(db.ById("Airport", Int(d, "ToAirportID")), "Identifier");
            o["ScheduleFunctionDescription"] = FunctionName(Int(d, "ScheduleFunctionID"));
            return o;
        }

        bool ShownInList(JObject d, string dateColumn) => !Flag(d, "Closed") || Date(d, dateColumn)?.Date == DateTime.Today;

        Reply Dispatches()
        {
            int? me = Int(s.Person, "ID");
            var rows = T("Dispatch").Where(d => Mine(d) && Int(d, "DispatchHeaderID") == null && ShownInList(d, "DateOut")
                    && (s.IsStaff || Int(d, "PilotID") == me || Int(d, "InstructorID") == me))
                .OrderByDescending(d => Date(d, "DateOut"))
                .Select(d => Pick(DispatchOut(d), "ID", "PlaneID", "PilotID", "InstructorID", "PilotName", "InstructorName", "DateOut", "DateIn", "TailNumber",
                    "Make", "Model", "Closed", "ScheduleID")).ToList();
            return Data(new { Table = rows });
        }

        Reply DispatchFull(JObject d) => Data(new { Dispatch = new[] { DispatchOut(d) } });

        /// <summary>A new dispatch (ID -1), filled from a booking when there is one.</summary>
        JObject NewDispatch(List<JObject> booking)
        {
            var planeRow = booking.Select(r => PlaneOf(Int(r, "ScheduledPartyID"))).FirstOrDefault(p => p != null);
            var instructor = booking.Where(r => RoleOrder(r) == 1).Select(r => Person(Int(r, "ScheduledPartyID"))).FirstOrDefault(p => p != null);
            var pilot = booking.Count > 0 ? Person(Int(booking[0], "SchedulerPartyID")) : null;
            var sched = booking.FirstOrDefault();
            return new JObject
            {
                ["ID"] = -1, ["CompanyID"] = s.CompanyID, ["ScheduleID"] = Int(sched, "ScheduleID"),
                ["PlaneID"] = Int(planeRow, "ID"), ["PilotID"] = Int(pilot, "ID"), ["InstructorID"] = Int(instructor, "ID"),
                ["DispatchDate"] = Iso(DateTime.Today), ["DateOut"] = Now(), ["DateIn"] = Str(sched, "EndDateTime") ?? Now(),
                ["BeginHobbs"] = Dec(planeRow, "CurrentHobbs") ?? 0, ["EndHobbs"] = Dec(planeRow, "CurrentHobbs") ?? 0,
                ["BeginTach1"] = Dec(planeRow, "Tach1") ?? 0, ["EndTach1"] = Dec(planeRow, "Tach1") ?? 0,
                ["InstructorTime"] = 0m, ["InstructorGroundTime"] = 0m, ["Closed"] = 0, ["ScheduleFunctionID"] = Int(sched, "ScheduleFunctionID"),
                ["ScheduleTypeID"] = Int(sched, "ScheduleTypeID"),
            };
        }

        Reply Dispatch(int? id)
        {
            if (id is not > 0) return DispatchFull(NewDispatch(new List<JObject>()));
            var d = db.ById("Dispatch", id);
            return Mine(d) ? DispatchFull(d) : Data(new { Dispatch = Array.Empty<object>() });
        }

        Reply DispatchFromSchedule(int? scheduleId)
        {
            var d = T("Dispatch").FirstOrDefault(x => Int(x, "ScheduleID") == scheduleId && Int(x, "DispatchHeaderID") == null && Mine(x));
            return DispatchFull(d ?? NewDispatch(Booking(scheduleId)));
        }

        void SetConfirmed(int? scheduleId, int value)
        {
            if (scheduleId != null) foreach (var r in Booking(scheduleId)) r["Confirmed"] = value;
        }

        void RaiseMeters(int? planeId, decimal? hobbs, decimal? tach)
        {
            if (db.ById("Plane", planeId) is not JObject pl) return;
            if (hobbs > (Dec(pl, "CurrentHobbs") ?? 0)) pl["CurrentHobbs"] = hobbs;
            if (tach > (Dec(pl, "Tach1") ?? 0)) pl["Tach1"] = tach;
        }

        Reply SaveDispatch(JObject b)
        {
            var row = Int(b, "ID") is int id && id > 0 ? db.ById("Dispatch", id) : null;
            if (Int(b, "ID") > 0 && !Mine(row)) return Number(0);
            bool isNew = row == null;
            if (isNew) T("Dispatch").Add(row = new JObject { ["ID"] = db.NextId("Dispatch"), ["CompanyID"] = s.CompanyID });
            CopyColumns(row, b, DispatchColumns);
            if (IdOf(b["Plane"]) is int planeId && Int(row, "PlaneID") == null) row["PlaneID"] = planeId;
            if (IdOf(b["SelectedInstructor"]) is int insId) row["InstructorID"] = insId;
            if (IdOf(b["Pilot"]) is int pilotId && Int(row, "PilotID") == null) row["PilotID"] = pilotId;
            if (Int(row, "PilotID") == null && Int(row, "ScheduleID") is int sid && Booking(sid).FirstOrDefault() is JObject first)
                row["PilotID"] = Int(Person(Int(first, "SchedulerPartyID")), "ID");
            row["UpdateDateTime"] = Now();
            row["UpdatePartyID"] = s.PartyID;
            SetConfirmed(Int(row, "ScheduleID"), 1);
            if (Flag(row, "Closed")) RaiseMeters(Int(row, "PlaneID"), Dec(row, "EndHobbs"), Dec(row, "EndTach1"));
            return Number(Int(row, "ID") ?? 0);
        }

        Reply DeleteDispatch(int? id)
        {
            var d = db.ById("Dispatch", id);
            if (!Mine(d) || Int(d, "DispatchHeaderID") != null) return Number(0);
            T("Dispatch").Remove(d);
            SetConfirmed(Int(d, "ScheduleID"), 0);
            return Number(1);
        }

        // ---- charter dispatch (#16-#20) ----

        static readonly string[] HeaderColumns =
        {
            "CustomerID", "PICID", "SICID", "PlaneID", "CharterID", "ScheduleID", "TripID", "DispatchDate", "PICBeginDuty", "PICEndDuty", "SICBeginDuty", "SICEndDuty", "Closed",
        };

        List<JObject> Legs(int? headerId) => T("Dispatch").Where(d => Int(d, "DispatchHeaderID") == headerId && headerId != null)
            .OrderBy(d => Date(d, "DateOut")).ThenBy(d => Int(d, "ID")).ToList();

        JObject HeaderOut(JObject h)
        {
            var o = (JObject)h.DeepClone();
            var pl = db.ById("Plane", Int(h, "PlaneID"));
            o["CustomerDisplayName"] = Str(db.ById("Customer", Int(h, "CustomerID")), "DisplayName") ?? " ";
            o["PICName"] = Name(db.ById("Pilot", Int(h, "PICID"))) ?? " ";
            o["SICName"] = Name(db.ById("Pilot", Int(h, "SICID"))) ?? " ";
            o["TailNumber"] = Str(pl, "TailNumber"); o["Make"] = Str(pl, "Make"); o["Model"] = Str(pl, "Model");
            return o;
        }

        Reply DispatchHeaders() => Data(new
        {
            Table = T("DispatchHeader").Where(h => Mine(h) && ShownInList(h, "DispatchDate")).OrderByDescending(h => Date(h, "DispatchDate")).ThenByDescending(h => Int(h, "ID"))
                .Select(h => Pick(HeaderOut(h), "ID", "DispatchDate", "CustomerID", "CustomerDisplayName", "PICID", "PICName", "SICID", "SICName", "PlaneID",
                    "TailNumber", "Make", "Model", "Closed", "ScheduleID")).ToList(),
        });

        Reply HeaderFull(JObject h, List<JObject> legs) =>
            Data(new { DispatchHeader = new[] { HeaderOut(h) }, Dispatch = legs.Select(DispatchOut).ToList() });

        /// <summary>A new charter dispatch (ID -1) with one new leg, filled from a booking when there is one.</summary>
        Reply NewHeader(List<JObject> booking)
        {
            JObject Role(int type) => booking.FirstOrDefault(r => Int(r, "ScheduleTypeID") == type);
            var planeRow = booking.Select(r => PlaneOf(Int(r, "ScheduledPartyID"))).FirstOrDefault(p => p != null);
            var pic = Person(Int(Role(9) ?? Role(2), "ScheduledPartyID"));
            var sic = Person(Int(Role(10), "ScheduledPartyID"));
            var sched = booking.FirstOrDefault();
            var h = new JObject
            {
                ["ID"] = -1, ["CompanyID"] = s.CompanyID, ["ScheduleID"] = Int(sched, "ScheduleID"), ["CustomerID"] = Int(CustomerOf(Int(sched, "SchedulerPartyID")), "ID"),
                ["PICID"] = Int(pic, "ID"), ["SICID"] = Int(sic, "ID"), ["PlaneID"] = Int(planeRow, "ID"),
                ["DispatchDate"] = Str(sched, "StartDateTime") ?? Iso(DateTime.Today), ["Closed"] = 0,
            };
            var leg = new JObject
            {
                ["ID"] = -1, ["DispatchHeaderID"] = -1, ["CompanyID"] = s.CompanyID, ["ScheduleID"] = Int(sched, "ScheduleID"), ["PlaneID"] = Int(planeRow, "ID"),
                ["InstructorID"] = Int(pic, "ID"), ["InstructorID2"] = Int(sic, "ID"), ["DispatchDate"] = h["DispatchDate"], ["DateOut"] = Str(sched, "StartDateTime") ?? Now(),
                ["BeginHobbs"] = Dec(planeRow, "CurrentHobbs") ?? 0, ["BeginTach1"] = Dec(planeRow, "Tach1") ?? 0, ["BeginTach2"] = Dec(planeRow, "Tach2") ?? 0, ["BeginLandings"] = Int(planeRow, "Landings") ?? 0,
                ["BeginCycles"] = Int(planeRow, "Cycles") ?? 0, ["Landings"] = 0, ["Cycles"] = 0, ["FuelBegin"] = 0m, ["FuelUsed"] = 0m, ["GallonsAdded"] = 0m, ["Closed"] = 0,
            };
            return HeaderFull(h, new List<JObject> { leg });
        }

        Reply DispatchHeader(int? id)
        {
            if (id is not > 0) return NewHeader(new List<JObject>());
            var h = db.ById("DispatchHeader", id);
            return Mine(h) ? HeaderFull(h, Legs(id)) : Data(new { DispatchHeader = Array.Empty<object>(), Dispatch = Array.Empty<object>() });
        }

        Reply DispatchHeaderFromSchedule(int? scheduleId)
        {
            var h = T("DispatchHeader").FirstOrDefault(x => Int(x, "ScheduleID") == scheduleId && Mine(x));
            return h != null ? HeaderFull(h, Legs(Int(h, "ID"))) : NewHeader(Booking(scheduleId));
        }

        Reply SaveDispatchHeader(JObject b)
        {
            var h = Int(b, "ID") is int id && id > 0 ? db.ById("DispatchHeader", id) : null;
            if (Int(b, "ID") > 0 && !Mine(h)) return Number(0);
            if (h == null) T("DispatchHeader").Add(h = new JObject { ["ID"] = db.NextId("DispatchHeader"), ["CompanyID"] = s.CompanyID, ["InsertDateTime"] = Now() });
            CopyColumns(h, b, HeaderColumns);
            if (IdOf(b["SelectedResource"]) is int planeId) h["PlaneID"] = planeId;
            if (IdOf(b["SelectedInstructor"]) is int pic) h["PICID"] = pic;
            if (IdOf(b["SelectedInstructor2"]) is int sic) h["SICID"] = sic;
            if (IdOf(b["Customer"]) is int customerId) h["CustomerID"] = customerId;
            h["UpdateDateTime"] = Now();
            int headerId = Int(h, "ID").Value;
            if (b["DispatchList"]?["Dispatch"] is JArray posted)
            {
                var keep = new List<JObject>();
                foreach (var leg in posted.OfType<JObject>())
                {
                    var row = Int(leg, "ID") is int lid && lid > 0 ? Legs(headerId).FirstOrDefault(x => Int(x, "ID") == lid) : null;
                    if (row == null) T("Dispatch").Add(row = new JObject { ["ID"] = db.NextId("Dispatch"), ["CompanyID"] = s.CompanyID, ["DispatchHeaderID"] = headerId });
                    CopyColumns(row, leg, DispatchColumns);
                    row["PlaneID"] = Int(row, "PlaneID") ?? Int(h, "PlaneID");
                    row["ScheduleID"] = Int(h, "ScheduleID");
                    keep.Add(row);
                }
                foreach (var gone in Legs(headerId).Except(keep).ToList()) T("Dispatch").Remove(gone);
            }
            SetConfirmed(Int(h, "ScheduleID"), 1);
            if (Flag(h, "Closed") && Legs(headerId).LastOrDefault() is JObject last) RaiseMeters(Int(h, "PlaneID"), Dec(last, "EndHobbs"), Dec(last, "EndTach1"));
            return Number(headerId);
        }

        Reply DeleteDispatchHeader(int? id)
        {
            var h = db.ById("DispatchHeader", id);
            if (!Mine(h)) return Number(0);
            foreach (var leg in Legs(id)) T("Dispatch").Remove(leg);
            T("DispatchHeader").Remove(h);
            SetConfirmed(Int(h, "ScheduleID"), 0);
            return Number(1);
        }
    }
}
