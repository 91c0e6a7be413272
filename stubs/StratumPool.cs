// A stand-in for a Stratum mining pool, not a pool: a server that commands miners is not rebuilt.
// It listens on 127.0.0.1 and answers each JSON-RPC line with a JSON line that carries the
// request's id: a result for mining.subscribe, an error for any other method.
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BriteNo.Stubs;

public class StratumPool(int port)
{
    private readonly TcpListener listener = new(IPAddress.Loopback, port);
    private int subscriptions;

    public void Start()
    {
        listener.Start();
        _ = AcceptAsync();
    }

    public void Stop() => listener.Stop();

    private async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return; // stopped
            }
            _ = ServeAsync(client);
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
            try
            {
                string? line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    await writer.WriteLineAsync(Answer(line));
                }
            }
            catch (IOException)
            {
                // the miner went away
            }
        }
    }

    /// <summary>
    /// Each subscription gets an id and an extranonce1 of its own; Stratum errors are
    /// [code, message, traceback].
    /// </summary>
    private string Answer(string line)
    {
        JsonNode? request;
        try
        {
            request = JsonNode.Parse(line);
        }
        catch (JsonException)
        {
            request = null;
        }
        var method = (request?["method"] as JsonValue)?.ToString();
        var reply = new JsonObject { ["id"] = request?["id"]?.DeepClone() };
        if (method == "mining.subscribe")
        {
            var subscription = Guid.NewGuid().ToString("N");
            var extranonce1 = Interlocked.Increment(ref subscriptions).ToString("x8");
            reply["result"] = new JsonArray(
                new JsonArray(new JsonArray("mining.set_difficulty", subscription), new JsonArray("mining.notify", subscription)),
                extranonce1, 4);
            reply["error"] = null;
        }
        else
        {
            reply["result"] = null;
            reply["error"] = new JsonArray(request == null ? -32700 : 20, request == null ? "Parse error" : $"Unknown method {method}", null);
        }
        return reply.ToJsonString();
    }
}
