// Stand-in for the SMS gateway (http://smsjust.com/blank/sms/user/urlsms.php, setting SMS:URL) and
// the WhatsApp gateway (https://gate.whapi.cloud/messages/text, setting WhatsApp:URL) that
// AlreRex.Models.SpineSMS posts to. Every request is accepted and appended to sms.jsonl in the
// folder of received things.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn;

static class Sms
{
    public static async Task Handle(HttpContext ctx)
    {
        // SendSMS puts everything in the query string and sends a fixed Content-Length header
        // with no body, so a body is read only when the request says what type it is.
        string body = ctx.Request.ContentType != null ? await Program.Body(ctx) : "";
        Program.Append("sms.jsonl", new JsonObject
        {
            ["time"] = Program.Now(),
            ["path"] = ctx.Request.Path.ToString(),
            ["query"] = Program.Query(ctx),
            ["body"] = body,
        });
        await ctx.Response.WriteAsync("OK");
    }
}
