// Stand-in for the lending platform's web API, its host settings file (/files/hostsettings.json)
// and the instrumentation API (/api/), which can't be reached from here. Users, loans and host
// settings come from a JSON data file; what changes is kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LendingCrowdServer
{
    public class StandInServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JObject data;
        private readonly HashSet<string> visitors = new HashSet<string>();
        private readonly Dictionary<string, int> sessions = new Dictionary<string, int>();

        public StandInServer(string dataFile, int port)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            new StandInServer(args[1], int.Parse(args[0])).Start();
            Console.WriteLine($"Stand-in listening on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return; // Stop closed the listener.
                    }

                    try
                    {
                        Handle(context);
                    }
                    catch (Exception exception) when (exception is IOException || exception is HttpListenerException)
                    {
                        // The client went away before the answer was written.
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        private void Handle(HttpListenerContext context)
        {
            int status;
            object body;
            try
            {
                (status, body) = Route(context.Request, context.Response);
            }
            catch (Exception exception)
            {
                (status, body) = (500, Message(exception.Message));
            }

            var bytes = Encoding.UTF8.GetBytes(body as string ?? JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = body is string ? "text/html" : "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var query = request.QueryString;
            switch (path)
            {
                case "":
                case "/api":
                    return (200, "<html><body>Stand-in</body></html>");
                case "/home":
                    var visitor = Guid.NewGuid().ToString("N");
                    visitors.Add(visitor);
                    response.SetCookie(new Cookie("Lc", visitor, "/"));
                    return (200, "<html><body>Home</body></html>");
                case "/files/hostsettings.json":
                    return (200, data["hostSettings"]);
                case "/user/signin":
                    return SignIn(ReadBody(request), response);
            }

            if (path.StartsWith("/api/"))
            {
                Console.WriteLine($"{path.Substring(5)} {ReadBody(request).ToString(Formatting.None)}");
                return (200, Message("received"));
            }

            var token = request.Cookies["LcAuth"]?.Value;
            var user = request.Cookies["Lc"] != null && visitors.Contains(request.Cookies["Lc"].Value)
                && token != null && sessions.TryGetValue(token, out var userId)
                ? data["users"].FirstOrDefault(u => (int)u["userId"] == userId)
                : null;
            if (user == null)
            {
                return path == "/investment/readloanlistings"
                    ? (200, "Your session may have expired, please sign in again.")
                    : (401, (object)Message("Not signed in"));
            }

            var account = (JObject)user["account"];
            var segments = path.Split('/');
            switch (path)
            {
                case "/investment/readloanlistings":
                    var listed = data["loans"].Where(l => (double)l["fundedAmount"] < (double)l["loanAmount"]).ToList();
                    return (200, Obj(new JObject
                    {
                        ["totalRecordCount"] = listed.Count,
                        ["list"] = Page(listed.Select(l => WithMyInvestment(l, account)), query)
                    }));
                case "/investment/readloanlisting":
                    var loan = FindLoan(query["loanId"]);
                    return loan == null ? (404, Message("Loan not found")) : (200, Obj(WithMyInvestment(loan, account)));
                case "/investment/buy":
                    return Buy(ReadBody(request), account);
                case "/investment/readloannotes":
                    var notes = account["notes"].ToList();
                    return (200, Obj(new JObject { ["totalRecordCount"] = notes.Count, ["list"] = Page(notes, query) }));
                case "/home/keepalive":
                    response.SetCookie(new Cookie("LcAuth", token, "/"));
                    return (200, Obj(new JObject { ["status"] = "success" }));
                case "/user/signout":
                    sessions.Remove(token);
                    return (200, Obj(new JObject { ["status"] = "success" }));
            }

            if (segments.Length == 4 && segments[3] == (string)user["userId"]
                && (segments[2] == "readindividual" && (string)user["userMemberType"] == "Individual"
                    || segments[2] == "readinstitution" && (string)user["userMemberType"] == "InstitutionalInvestor"))
            {
                var details = (JObject)user.DeepClone();
                details.Remove("password");
                details.Remove("account");
                return (200, Obj(details));
            }

            if (path == "/investment/readinvestmentaccount/" + account["investmentAccountId"])
            {
                var details = (JObject)account.DeepClone();
                details.Remove("investments");
                details.Remove("notes");
                return (200, Obj(details));
            }

            return (404, Message("Not found"));
        }

        private (int, object) SignIn(JObject credentials, HttpListenerResponse response)
        {
            var user = data["users"].FirstOrDefault(u =>
                string.Equals((string)u["username"], (string)credentials["username"], StringComparison.OrdinalIgnoreCase)
                && (string)u["password"] == (string)credentials["Password"]);
            if (user == null)
            {
                return (200, Obj(new JObject { ["status"] = "fail" }));
            }

            var token = Guid.NewGuid().ToString("N");
            sessions[token] = (int)user["userId"];
            response.SetCookie(new Cookie("LcAuth", token, "/"));
            return (200, Obj(new JObject
            {
                ["status"] = "success",
                ["investmentAccountId"] = user["account"]["investmentAccountId"],
                ["userId"] = user["userId"],
                ["userKey"] = user["userKey"],
                ["userName"] = user["userName"],
                ["userMemberType"] = user["userMemberType"]
            }));
        }

        private (int, object) Buy(JObject order, JObject account)
        {
            var loan = FindLoan((string)order["loanNoteId"]);
            var amount = (double)order["amount"];
            if (loan == null || (int)order["investmentAccountId"] != (int)account["investmentAccountId"])
            {
                return (400, Obj(new JObject { ["status"] = "fail", ["message"] = "Unknown loan or account" }));
            }

            if (amount > (double)account["glCash"] || amount > (double)loan["loanAmount"] - (double)loan["fundedAmount"])
            {
                return (400, Obj(new JObject { ["status"] = "fail", ["message"] = "Amount exceeds the cash available or the funding remaining" }));
            }

            account["glCash"] = (double)account["glCash"] - amount;
            account["glBuyPrincipalReceivablePending"] = (double)account["glBuyPrincipalReceivablePending"] + amount;
            loan["fundedAmount"] = (double)loan["fundedAmount"] + amount;
            var investments = (JObject)account["investments"];
            investments[(string)loan["id"]] = ((double?)investments[(string)loan["id"]] ?? 0) + amount;
            var notes = (JArray)account["notes"];
            notes.Add(new JObject
            {
                ["id"] = notes.Count + 1,
                ["key"] = $"{loan["key"]}-{notes.Count + 1}",
                ["createdDateTime"] = DateTime.Now,
                ["loanGradeName"] = loan["loanGradeName"],
                ["loanApplicantTypeEnum"] = loan["loanApplicantTypeEnum"],
                ["loanTermEnum"] = loan["loanTermEnum"],
                ["rate"] = loan["rate"],
                ["amount"] = amount
            });
            return (200, Obj(new JObject { ["status"] = "success" }));
        }

        private JObject FindLoan(string loanId) => (JObject)data["loans"].FirstOrDefault(l => (string)l["id"] == loanId);

        private static JObject WithMyInvestment(JToken loan, JObject account)
        {
            var copy = (JObject)loan.DeepClone();
            copy["myInvestment"] = account["investments"][(string)loan["id"]] ?? 0;
            return copy;
        }

        private static JArray Page(IEnumerable<JToken> items, NameValueCollection query)
        {
            var pageSize = int.Parse(query["pageSize"] ?? "25");
            return new JArray(items.Skip((int.Parse(query["page"] ?? "1") - 1) * pageSize).Take(pageSize));
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        private static JObject Obj(JObject value) => new JObject { ["obj"] = value };

        private static JObject Message(string message) => new JObject { ["message"] = message };
    }
}
