// Stand-in for the attendance API at the setting API1:URL, which SalaryProcessManager
// (UploadAttendanceFromAPI) calls with GET <path>?<API1:Param1..5>&<month name>=M&<year name>=Y and
// reads as a JSON array of attendance records. It listens on the port of that URL (80 as shipped).
// It answers [] (no records) and appends every request to api1.jsonl
// in the folder of received things.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace ServicesStandIn;

static class Api1
{
    public static async Task Handle(HttpContext ctx)
    {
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
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync("[]");
    }
}
