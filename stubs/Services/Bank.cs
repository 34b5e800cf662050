// Stand-in for the bank payment API that Registration_ICManager.BankAPIPost calls for
// DaldeNix.BLL.BankAPI.BankPayment_ICManager (setting BankAPI:URL). Wire format, as the callers use it:
// POST <BankAPI:URL><action> with the JSON of the DraroTro.BO.BankAPI object, answered with JSON
// whose fields are the response objects' property names (no encryption: no line of the code
// encrypts what it sends to the bank). Registrations (AGGRID, CORPID, USERID,
// URN), balances (by debit account) and transactions (by UNIQUEID) are kept in memory:
//   Create              issues an OTP to the registration (written to bank.jsonl as "otp")
//   TransactionOTP      CUSTOMERINDUCED "Y" needs that OTP (else ERRORCODE 107889); the AMOUNT is
//                       taken from DEBITACC's balance (more than it holds: ERRORCODE "INSUFFICIENT
//                       BALANCE"); a UNIQUEID already paid answers STATUS DUPLICATE
//   TransactionInquiry  the transaction recorded under UNIQUEID
//   BalanceInquiry      EFFECTIVEBAL of ACCOUNTNO
// Every call is appended to bank.jsonl in the folder of received things.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn;

static class Bank
{
    public static decimal OpeningBalance;
    static readonly object gate = new object();
    static readonly Dictionary<string, string> otps = new Dictionary<string, string>();      // registration -> OTP issued
    static readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>(); // account -> balance
    static readonly Dictionary<string, JsonObject> transactions = new Dictionary<string, JsonObject>(); // UNIQUEID -> record
    static int lastReq;

    public static async Task Handle(HttpContext ctx)
    {
        string action = ctx.Request.Path.ToString().TrimEnd('/');
        action = action.Substring(action.LastIndexOf('/') + 1);
        string body = await Program.Body(ctx);
        JsonObject req;
        try { req = JsonNode.Parse(body) as JsonObject ?? new JsonObject(); }
        catch (JsonException) { req = new JsonObject(); }

        JsonObject res;
        string otp = null;
        int status = 200;
        lock (gate)
        {
            switch (action)
            {
                case "Create": res = Create(req, out otp); break;
                case "TransactionOTP": res = Transaction(req); break;
                case "TransactionInquiry": res = Inquiry(req); break;
                case "BalanceInquiry": res = Balance(req); break;
                default: res = new JsonObject { ["RESPONSE"] = "FAILURE", ["MESSAGE"] = "Unknown action " + action }; status = 404; break;
            }
        }
        var log = new JsonObject { ["time"] = Program.Now(), ["action"] = action, ["request"] = req.DeepClone(), ["response"] = res.DeepClone() };
        if (otp != null) log["otp"] = otp;
        Program.Append("bank.jsonl", log);
        await Program.Json(ctx, res, status);
    }

    static string S(JsonObject o, string name) => o[name] is JsonValue v ? v.ToString() : null;

    static string Registration(JsonObject req) => S(req, "AGGRID") + "|" + S(req, "CORPID") + "|" + (S(req, "USERID") ?? "").ToUpperInvariant() + "|" + S(req, "URN");

    static decimal BalanceOf(string account) => balances.TryGetValue(account, out var b) ? b : (balances[account] = OpeningBalance);

    static JsonObject Create(JsonObject req, out string otp)
    {
        otp = Random.Shared.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
        otps[Registration(req)] = otp;
        return new JsonObject { ["RESPONSE"] = "SUCCESS", ["UNIQUEID"] = S(req, "UNIQUEID") };
    }

    static JsonObject Transaction(JsonObject req)
    {
        string uid = S(req, "UNIQUEID") ?? "";
        var res = new JsonObject { ["UNIQUEID"] = uid, ["URN"] = S(req, "URN") };
        if (transactions.TryGetValue(uid, out var seen) && S(seen, "STATUS") == "SUCCESS")
        {
            res["RESPONSE"] = "SUCCESS"; res["STATUS"] = "DUPLICATE"; res["REQID"] = S(seen, "REQID");
            return res;
        }
        res["REQID"] = (++lastReq).ToString(CultureInfo.InvariantCulture);
        string reg = Registration(req);
        decimal amount;
        if (!decimal.TryParse(S(req, "AMOUNT"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
            decimal.TryParse(S(req, "PAY_AMT"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
        string debit = S(req, "DEBITACC") ?? "";

        if (S(req, "CUSTOMERINDUCED") == "Y" && (!otps.TryGetValue(reg, out var issued) || issued != S(req, "OTP")))
        {
            res["RESPONSE"] = "FAILURE"; res["STATUS"] = "FAILURE"; res["ERRORCODE"] = "107889";
        }
        else if (amount > BalanceOf(debit))
        {
            res["RESPONSE"] = "FAILURE"; res["STATUS"] = "FAILURE"; res["ERRORCODE"] = "INSUFFICIENT BALANCE";
        }
        else
        {
            if (S(req, "CUSTOMERINDUCED") == "Y") otps.Remove(reg);
            balances[debit] = BalanceOf(debit) - amount;
            res["RESPONSE"] = "SUCCESS"; res["STATUS"] = "SUCCESS";
            res["UTRNUMBER"] = "UTR" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + lastReq.ToString("D6", CultureInfo.InvariantCulture);
        }
        var record = (JsonObject)res.DeepClone();
        record["DEBITACC"] = debit; record["CREDITACC"] = S(req, "CREDITACC"); record["IFSC"] = S(req, "IFSC");
        record["AMOUNT"] = amount.ToString(CultureInfo.InvariantCulture); record["PAYEENAME"] = S(req, "PAYEENAME");
        transactions[uid] = record;
        return res;
    }

    static JsonObject Inquiry(JsonObject req)
    {
        string uid = S(req, "UNIQUEID") ?? "";
        if (transactions.TryGetValue(uid, out var t))
            return new JsonObject { ["RESPONSE"] = "SUCCESS", ["STATUS"] = S(t, "STATUS"), ["URN"] = S(t, "URN"), ["UNIQUEID"] = uid, ["UTRNUMBER"] = S(t, "UTRNUMBER") };
        return new JsonObject { ["RESPONSE"] = "FAILURE", ["STATUS"] = "FAILURE", ["URN"] = S(req, "URN"), ["UNIQUEID"] = uid, ["MESSAGE"] = "No transaction with this UNIQUEID" };
    }

    static JsonObject Balance(JsonObject req)
    {
        string account = S(req, "ACCOUNTNO");
        if (string.IsNullOrEmpty(account))
            return new JsonObject { ["RESPONSE"] = "FAILURE", ["MESSAGE"] = "ACCOUNTNO is missing" };
        return new JsonObject { ["RESPONSE"] = "SUCCESS", ["ACCOUNTNO"] = account, ["EFFECTIVEBAL"] = BalanceOf(account).ToString("0.00", CultureInfo.InvariantCulture) };
    }
}
