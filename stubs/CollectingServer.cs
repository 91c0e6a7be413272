// A stand-in for the collecting server of the pool reports, which can't be had. It listens on
// 127.0.0.1, reads the multipart form that HttpClientExtension.HttpUploadAsync sends (filename,
// file1, file2), keeps each report it can parse from file1 and answers
// {"code":…,"message":…,"data":…}: code 0 with the report's pool name, else the reason.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BriteNo.Stubs;

public class CollectingServer
{
    private WebApplication? app;

    public ConcurrentQueue<JsonObject> Reports { get; } = new();

    public string Url => app!.Urls.First();

    public async Task StartAsync(string url)
    {
        app = WebApplication.Create();
        app.Urls.Add(url);
        app.Run(async context => await context.Response.WriteAsJsonAsync(await ReceiveAsync(context.Request)));
        await app.StartAsync();
    }

    public Task StopAsync() => app!.StopAsync();

    public Task WaitForShutdownAsync() => app!.WaitForShutdownAsync();

    private async Task<object> ReceiveAsync(HttpRequest request)
    {
        if (!request.HasFormContentType)
        {
            return Reply(1, "not a multipart form", null);
        }
        var form = await request.ReadFormAsync();
        var missing = new[] { "filename", "file1", "file2" }.Where(name => form.Files[name] == null).ToList();
        if (missing.Count > 0)
        {
            return Reply(1, "missing " + string.Join(", ", missing), null);
        }
        JsonObject? report;
        try
        {
            using var reader = new StreamReader(form.Files["file1"]!.OpenReadStream());
            report = JsonNode.Parse(await reader.ReadToEndAsync()) as JsonObject;
        }
        catch (JsonException)
        {
            report = null;
        }
        var poolName = (report?["PoolName"] as JsonValue)?.ToString();
        if (report == null || poolName == null)
        {
            return Reply(2, "file1 is not a pool report", null);
        }
        Reports.Enqueue(report);
        return Reply(0, "report received", poolName);
    }

    private static object Reply(int code, string message, string? data) => new { code, message, data };
}
