// Stand-in for the attendance API at the setting API1:URL, which SalaryProcessManager
// (UploadAttendanceFromAPI) calls with GET <path>?<API1:Param1..5>&<month name>=M&<year name>=Y and
// reads as a JSON array of attendance records. The code keeps only the scheme and host of the URL,
// so this listens on port 80. A record set is put in by POST (or PUT) to the same path and query
// the code will ask for; a GET answers what was put under its path and query (in any order), or []
// when nothing was. Every request is appended to api1.jsonl in the folder of received things.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn;

static class Api1
{
    static readonly Dictionary<string, string> answers = new Dictionary<string, string>();

    static string Key(HttpContext ctx) =>
        ctx.Request.Path + "?" + string.Join("&", ctx.Request.Query.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Key + "=" + kv.Value));

    public static async Task Handle(HttpContext ctx)
    {
        string key = Key(ctx);
        string body = await Program.Body(ctx);
        Program.Append("api1.jsonl", new JsonObject
        {
            ["time"] = Program.Now(),
            ["method"] = ctx.Request.Method,
            ["path"] = ctx.Request.Path.ToString(),
            ["query"] = Program.Query(ctx),
            ["authorization"] = ctx.Request.Headers.Authorization.ToString(),
            ["body"] = body,
        });
        string answer;
        if (ctx.Request.Method == "POST" || ctx.Request.Method == "PUT")
        {
            lock (answers) answers[key] = body;
            answer = "{}";
        }
        else
        {
            lock (answers) answer = answers.TryGetValue(key, out var a) ? a : "[]";
        }
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(answer);
    }
}
