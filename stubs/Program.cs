// Starts the stand-ins on 127.0.0.1: a Stratum pool on every port that the pools of a pridabex.xml
// name (by default the shipped src/pridabex.xml), and the collecting server on port 8088, where
// the UploadUrl setting points.
using System.Xml.Linq;
using BriteNo.Stubs;

var config = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "pridabex.xml");
var ports = XDocument.Load(config).Descendants("Pool").SelectMany(pool => pool.Attributes())
    .Where(attribute => attribute.Name.LocalName.StartsWith("pool") && !string.IsNullOrWhiteSpace(attribute.Value))
    .Select(attribute => new Uri(attribute.Value.Trim()).Port)
    .Distinct();
foreach (var port in ports)
{
    new StratumPool(port).Start();
    Console.WriteLine($"Stratum pool stand-in on 127.0.0.1:{port}");
}
var server = new CollectingServer();
await server.StartAsync("http://127.0.0.1:8088");
Console.WriteLine($"Collecting server stand-in on {server.Url}; Ctrl+C stops all.");
await server.WaitForShutdownAsync();
