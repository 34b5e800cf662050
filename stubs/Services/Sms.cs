// Stand-in for the SMS gateway (http://smsjust.com/blank/sms/user/urlsms.php, setting SMS:URL) and
// the WhatsApp gateway (https://gate.whapi.cloud/messages/text, setting WhatsApp:URL) that
// AlreRex.Models.SpineSMS posts to. Every request is accepted and kept: appended to sms.jsonl in
// the folder of received things and listed at GET /messages.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn;

static class Sms
{
    static readonly JsonArray messages = new JsonArray();

    public static async Task Handle(HttpContext ctx)
    {
        if (ctx.Request.Method == "GET" && ctx.Request.Path == "/messages")
        {
            ctx.Response.ContentType = "application/json";
            string list;
            lock (messages) list = messages.ToJsonString(Program.Plain);
            await ctx.Response.WriteAsync(list);
            return;
        }
        // SendSMS puts everything in the query string and sends a fixed Content-Length header
        // with no body, so a body is read only when the request says what type it is.
        string body = ctx.Request.ContentType != null ? await Program.Body(ctx) : "";
        var record = new JsonObject
        {
            ["time"] = Program.Now(),
            ["path"] = ctx.Request.Path.ToString(),
            ["query"] = Program.Query(ctx),
            ["body"] = body,
        };
        Program.Append("sms.jsonl", record);
        lock (messages) messages.Add(record.DeepClone());
        await ctx.Response.WriteAsync("OK");
    }
}
