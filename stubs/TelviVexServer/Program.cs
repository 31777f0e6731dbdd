// Stand-in for the supplier's web service. Every request is GET <name>.aspx?unid=...; the answer is a
// JSON array computed from data.json (the back office's side) and the state the calls build up
// (registrations, OTPs, carts, orders, push tokens). The OTP "sent by SMS" is printed on the console.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TelviVexServer
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>The app, ready to run; tests start it on 127.0.0.1 with port 0.</summary>
        public static WebApplication Build(string[] args, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            var service = new Service(JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject());
            builder.Services.AddSingleton(service);
            var app = builder.Build();
            app.Run(async context =>
            {
                // Repeated slashes are harmless: only the last path part names the call.
                var name = context.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";
                var query = context.Request.Query.ToDictionary(q => q.Key.ToLowerInvariant(), q => q.Value.ToString());
                JsonArray answer;
                lock (service)
                    answer = service.Answer(Path.GetFileNameWithoutExtension(name).ToLowerInvariant(), query);
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(answer.ToJsonString());
            });
            return app;
        }
    }

    public class Registration
    {
        public Dictionary<string, string> Fields;
        public string Otp;
        public DateTime OtpExpires;
        public bool Verified;
        public bool Approved;
    }

    public class Service
    {
        readonly JsonObject data;
        public readonly Dictionary<string, Registration> registrations = new();
        readonly Dictionary<string, List<JsonObject>> carts = new();
        readonly Dictionary<string, List<JsonObject>> orders = new();
        public readonly Dictionary<string, string> PushTokens = new();
        long nextBillNo = 1001;
        int nextOrderNo = 1;

        /// <summary>How long an OTP stays good.</summary>
        public static int OtpSeconds = 60;

        public Service(JsonObject data) => this.data = data;

        static JsonArray Rows(params JsonNode[] rows) => new JsonArray(rows);
        static JsonObject Result(int result, string message = "") => new() { ["result"] = result, ["message"] = message };
        static string Day(DateTime d) => d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
        static IEnumerable<JsonObject> List(JsonNode node) => node?.AsArray().Select(n => n.AsObject()) ?? Enumerable.Empty<JsonObject>();

        IEnumerable<JsonObject> Products => List(data["products"]);
        JsonObject Product(string code) => Products.FirstOrDefault(p => (string)p["PRD_CODE"] == code);
        JsonObject Customer(string unid) =>
            registrations.TryGetValue(unid, out var r) && r.Approved ? List(data["customers"]).FirstOrDefault(c => (string)c["mobno"] == r.Fields["mobno"]) : null;

        public JsonArray Answer(string name, Dictionary<string, string> q)
        {
            var unid = q.GetValueOrDefault("unid", "");
            registrations.TryGetValue(unid, out var reg);
            var cart = carts.TryGetValue(unid, out var c) ? c : carts[unid] = new List<JsonObject>();
            switch (name)
            {
                case "chkuid":
                    if (reg == null)
                        return Rows(Result(250, "Please register."));
                    if (!reg.Verified)
                        return Rows(OtpRow(reg, 10));
                    if (!reg.Approved)
                        return Rows(Result(0, "Your registration is waiting for approval by the supplier."));
                    var customer = Customer(unid);
                    var ok = Result(1);
                    ok["username"] = reg.Fields["username"];
                    ok["outstand"] = (int)customer["outstand"];
                    ok["ledger"] = (int)customer["ledger"];
                    return Rows(ok);
                case "register":
                    reg = registrations[unid] = new Registration { Fields = q };
                    return Rows(OtpRow(reg, 10));
                case "resendotp":
                    return reg == null || reg.Verified ? Rows(Result(0, "No OTP is pending.")) : Rows(OtpRow(reg, 1));
                case "chkotp":
                    if (reg == null || reg.Otp != q.GetValueOrDefault("otp"))
                        return Rows(Result(0, "Invalid OTP."));
                    if (DateTime.UtcNow > reg.OtpExpires)
                        return Rows(Result(2, "OTP expired."));
                    reg.Verified = true;
                    reg.Approved = List(data["customers"]).Any(k => (string)k["mobno"] == reg.Fields["mobno"]);
                    return Rows(Result(1, reg.Approved
                        ? "Your mobile number is verified and approved. Tap Check for Approval."
                        : "Your mobile number is verified. Your registration is waiting for approval by the supplier."));
                case "deleteregister":
                    return Rows(registrations.Remove(unid) ? Result(1) : Result(0, "This device is not registered."));
                case "updateregid":
                    PushTokens[unid] = q.GetValueOrDefault("regid", "");
                    return Rows(Result(1));
                case "getcdet":
                    return Rows(data["company"].DeepClone());
                case "getmaincatg":
                    return new JsonArray(List(data["mainCategories"]).Select(m =>
                        Table(m, List(data["categories"]).Count(k => (int)k["MCATG"] == (int)m["CCODE"]))).ToArray());
                case "getcategory":
                    return new JsonArray(List(data["categories"]).Where(k => k["MCATG"].ToString() == q.GetValueOrDefault("mcatg")).Select(k =>
                        Table(k, List(data["subCategories"]).Count(s => (int)s["CATEGORY"] == (int)k["CCODE"]))).ToArray());
                case "getsubcategory":
                    var newOnly = q.GetValueOrDefault("ntype") == "N";
                    var category = q.GetValueOrDefault("category", "");
                    return new JsonArray(List(data["subCategories"])
                        .Where(s => category == "" ? newOnly : s["CATEGORY"].ToString() == category)
                        .Select(s => Table(s, Products.Count(p => (int)p["SUBCATG"] == (int)s["CCODE"] && (!newOnly || (bool)p["NEW"]))))
                        .Where(t => !newOnly || (int)t["CNT"] > 0).ToArray());
                case "getprdlist":
                    return new JsonArray(Products.Where(p => p["SUBCATG"].ToString() == q.GetValueOrDefault("subcatg")
                        && (q.GetValueOrDefault("ntype") != "N" || (bool)p["NEW"])).Select(ProductRow).ToArray());
                case "miscsearch":
                    var text = q.GetValueOrDefault("cnd", "").Trim();
                    return new JsonArray(Products.Where(p => text != "" && ((string)p["PRD_NAME"] + " " + (string)p["PRD_CODE"]).Contains(text, StringComparison.OrdinalIgnoreCase))
                        .Select(ProductRow).ToArray());
                case "getcart":
                    return Rows(new JsonObject { ["CNT"] = cart.Count });
                case "getcartdet":
                    return new JsonArray(cart.Select(l => l.DeepClone()).ToArray());
                case "savecart":
                    if (Customer(unid) == null)
                        return Rows(Result(0));
                    if (cart.Any(l => (string)l["PRD_CODE"] == q.GetValueOrDefault("prd_code")))
                        return Rows(Result(2));
                    var line = CartLine(unid, q);
                    if (line == null)
                        return Rows(Result(3, "Unknown product."));
                    cart.Add(line);
                    return Rows(Result(1));
                case "updatecart":
                    if (Customer(unid) == null)
                        return Rows(Result(0));
                    var index = cart.FindIndex(l => l["BILLNO"].ToString() == q.GetValueOrDefault("billno"));
                    if (index < 0)
                        return Rows(Result(3, "No such line in the cart."));
                    var updated = CartLine(unid, q, (long)cart[index]["BILLNO"]);
                    if (updated == null)
                        return Rows(Result(3, "Unknown product."));
                    cart[index] = updated;
                    return Rows(Result(1));
                case "deletecart":
                    return Rows(Result(cart.RemoveAll(l => l["BILLNO"].ToString() == q.GetValueOrDefault("billno")) > 0 ? 1 : 0));
                case "saveorder":
                    if (Customer(unid) == null || cart.Count == 0)
                        return Rows(Result(0));
                    var book = orders.TryGetValue(unid, out var o) ? o : orders[unid] = new List<JsonObject>();
                    var vch = "ORD/" + nextOrderNo++;
                    foreach (var l in cart)
                    {
                        l["VCH"] = vch;
                        l["STATUS"] = "Pending";
                        l["COMMENT"] = "";
                        l["BILLDATE"] = DateTime.Today.ToString("s");
                        l["BDATE"] = DateTime.Today.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
                        l["QTY"] = l["QUANTITY"] + " " + l["PRD_UNIT"];
                        book.Add(l);
                    }
                    cart.Clear();
                    return Rows(Result(1));
                case "getbooking":
                    return new JsonArray(orders.GetValueOrDefault(unid, new()).GroupBy(l => (string)l["BILLDATE"]).Select(g => (JsonNode)new JsonObject
                    {
                        ["UNID"] = unid, ["BILLDATE"] = g.Key, ["BDATE"] = (string)g.First()["BDATE"],
                        ["QUANTITY"] = g.Sum(l => (int)l["QUANTITY"]), ["AMOUNT"] = g.Sum(l => (double)l["AMOUNT"])
                    }).ToArray());
                case "getbookdetail":
                    DateTime.TryParse(q.GetValueOrDefault("date", ""), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
                    return new JsonArray(orders.GetValueOrDefault(unid, new()).Where(l => DateTime.Parse((string)l["BILLDATE"], CultureInfo.InvariantCulture) == date)
                        .Select(l => l.DeepClone()).ToArray());
                case "getdispatch":
                    return new JsonArray(List(Customer(unid)?["dispatches"]).Select(d => (JsonNode)DispatchRow(d, DispatchLines(d).Sum(l => (double)l["AMOUNT"]))).ToArray());
                case "getdisptachdet":
                    var dispatch = List(Customer(unid)?["dispatches"]).FirstOrDefault(d => (string)d["VCHKEY"] == q.GetValueOrDefault("vchkey"));
                    return new JsonArray(dispatch == null ? new JsonNode[0] : DispatchLines(dispatch).ToArray());
                case "getos":
                    return new JsonArray(List(Customer(unid)?["outstanding"]).Select(r => r.DeepClone()).ToArray());
                case "getledger":
                    var ledger = Customer(unid)?["ledgerBook"];
                    return new JsonArray(List(ledger?["rows"]).Select(r =>
                    {
                        var row = r.DeepClone().AsObject();
                        row["OPNBAL"] = ledger["OPNBAL"].DeepClone();
                        row["FYDATE"] = ledger["FYDATE"].DeepClone();
                        return (JsonNode)row;
                    }).ToArray());
            }
            return null;
        }

        JsonObject OtpRow(Registration reg, int result)
        {
            reg.Otp = Random.Shared.Next(100000, 1000000).ToString();
            reg.OtpExpires = DateTime.UtcNow.AddSeconds(OtpSeconds);
            var mobno = reg.Fields.GetValueOrDefault("mobno", "");
            Console.WriteLine($"SMS to {mobno}: your TelviVex OTP is {reg.Otp}");
            var row = Result(result, "OTP sent.");
            row["otptext"] = "An OTP has been sent by SMS to " + mobno + ".\\nEnter it below.";
            row["otpexpiry"] = OtpSeconds;
            return row;
        }

        static JsonNode Table(JsonObject source, int count) => new JsonObject
        {
            ["CCODE"] = (int)source["CCODE"], ["NAME"] = (string)source["NAME"], ["CNT"] = count,
            ["PRD_IMAGE"] = (string)source["PRD_IMAGE"], ["IMAGEYESNO"] = 1
        };

        JsonNode ProductRow(JsonObject p)
        {
            var row = p.DeepClone().AsObject();
            var sub = List(data["subCategories"]).First(s => (int)s["CCODE"] == (int)p["SUBCATG"]);
            row["SUBCATG"] = (string)sub["NAME"];
            row["CATEGORY"] = (string)List(data["categories"]).First(k => (int)k["CCODE"] == (int)sub["CATEGORY"])["NAME"];
            var images = p["IMAGES"].AsArray().Select(i => (string)i).ToList();
            row.Remove("IMAGES");
            row.Remove("NEW");
            row["IMG"] = images.FirstOrDefault() ?? "";
            row["TIMG"] = images.FirstOrDefault() ?? "";
            for (var i = 1; i <= 3; i++)
            {
                row["IMG" + i] = i < images.Count ? images[i] : "";
                row["IMAGEYESNO" + i] = i < images.Count ? 1 : 0;
            }
            row["IMAGEYESNO"] = images.Count > 0 ? 1 : 0;
            return row;
        }

        JsonObject CartLine(string unid, Dictionary<string, string> q, long billNo = 0)
        {
            var p = Product(q.GetValueOrDefault("prd_code", ""));
            if (p == null || !int.TryParse(q.GetValueOrDefault("quantity"), out var quantity))
                return null;
            var rate = (double)p["RATE"];
            var images = p["IMAGES"].AsArray();
            return new JsonObject
            {
                ["BILLNO"] = billNo == 0 ? nextBillNo++ : billNo, ["UNID"] = unid, ["BILLDATE"] = Day(DateTime.Today),
                ["PRD_CODE"] = (string)p["PRD_CODE"], ["PRD_NAME"] = (string)p["PRD_NAME"], ["REMARKS"] = q.GetValueOrDefault("remarks", ""),
                ["QUANTITY"] = quantity, ["PRD_UNIT"] = (string)p["PRD_UNIT"], ["RATE"] = rate, ["AMOUNT"] = quantity * rate,
                ["STATUS"] = "", ["AMT"] = $"{quantity} {p["PRD_UNIT"]} x {rate:0.00} =",
                ["TIMG"] = images.Count > 0 ? (string)images[0] : "", ["MOQ"] = (double)p["MOQ"], ["BALANCE"] = (double)p["BALANCE"]
            };
        }

        static JsonObject DispatchRow(JsonObject d, double amount)
        {
            var row = d.DeepClone().AsObject();
            row.Remove("lines");
            row["AMOUNT"] = amount;
            return row;
        }

        IEnumerable<JsonObject> DispatchLines(JsonObject d) => List(d["lines"]).Select((l, i) =>
        {
            var p = Product((string)l["PRD_CODE"]);
            var row = DispatchRow(d, (int)l["QUANTITY"] * (double)p["RATE"]);
            row["SER_NO"] = i + 1;
            row["PRD_CODE"] = (string)p["PRD_CODE"];
            row["PRD_NAME"] = (string)p["PRD_NAME"];
            row["QUANTITY"] = (int)l["QUANTITY"];
            row["QTY"] = l["QUANTITY"] + " " + p["PRD_UNIT"];
            row["PRD_UNIT"] = (string)p["PRD_UNIT"];
            row["RATE"] = (double)p["RATE"];
            row["TIMG"] = (string)p["IMAGES"][0];
            return row;
        });
    }
}
