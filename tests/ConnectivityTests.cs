/*
 * Exercises the connectivity checks through MediatR while a StratumPool answers on 39333 and 39334
 * stays closed, checking row status, per-pool report details, how a port scan judges a reply
 * within its timeout, and the error codes failed checks record.
 */
using BriteNo.Commands;
using BriteNo.Message;
using BriteNo.Properties;
using BriteNo.Stubs;
using BriteNo.View;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// The tests share the stand-in pool's port and the settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriteNo.Tests
{
    /// <summary>
    /// A stand-in pool runs on 39333, a port of tests/pridabex.xml; nothing listens on 39334.
    /// </summary>
    public class ConnectivityTests : IDisposable
    {
        // Built as App_Startup builds it.
        internal static readonly IMediator Mediator = new ServiceCollection()
            .AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(PingHandler).Assembly))
            .BuildServiceProvider()
            .GetRequiredService<IMediator>();

        /// <summary>
        /// xUnit builds a new instance per test, so this listener is opened and closed around every
        /// test.
        /// </summary>
        private readonly StratumPool pool = new StratumPool(39333);

        public ConnectivityTests()
        {
            pool.Start();
            // Nothing listens here either, so every upload fails.
            Settings.Default.UploadUrl = "http://127.0.0.1:39334/upload";
        }

        /// <summary>
        /// Stopping the listener ends its accept loop and frees 39333 for the next test.
        /// </summary>
        public void Dispose() => pool.Stop();

        [Fact]
        public async Task CoinRowStatusFollowsThePoolsAndNotTheUpload()
        {
            // BTC has 39333, which answers, and 39334, which is closed: one of two answering gives
            // PartialSuccess.
            var row = new PoolConnectionStatus("BTC");
            var reports = await row.TestAsync(Mediator, CancellationToken.None);

            Assert.Equal((RunningState.Finished, ConnectionStatus.PartialSuccess, "Orange"), (row.State, row.Status, row.StatusColor));

            // The answering pool passes all three checks; Details hold an empty ping object and
            // the scan's status and time, with the raw reply shown only as <json>.
            var up = reports.Single(x => x.PoolPortNumber == 39333);
            Assert.True(up.IsPingSuccess && up.IsScanPortSuccess && up.IsMiningSupported);
            Assert.Matches(@"^\{""ping"":\{\},""scan"":\{""status"":""<json>"",""time"":[0-9.E-]+\}\}$", up.Details);

            // The closed pool fails the scan and the mining check, and its scan error code is the
            // exception's type name.
            var down = reports.Single(x => x.PoolPortNumber == 39334);
            Assert.False(down.IsScanPortSuccess || down.IsMiningSupported);
            Assert.Equal("SocketException", (string)JObject.Parse(down.Details)["scan"]["error"][0]["Code"]);
        }

        [Theory]
        [InlineData("LTC", ConnectionStatus.Success)] // its one pool answers
        [InlineData("DASH", ConnectionStatus.Failed)] // its one pool has no port
        [InlineData("XMR", ConnectionStatus.Unknown)] // it has no pools
        public async Task StatusFollowsHowManyPoolsAnswer(string coin, ConnectionStatus status)
        {
            // Each case still ends Finished; only how many of the coin's pools answer decides the
            // status.
            var row = new PoolConnectionStatus(coin);
            await row.TestAsync(Mediator, CancellationToken.None);
            Assert.Equal((RunningState.Finished, status), (row.State, row.Status));
        }

        [Fact]
        public async Task PortScanKeepsThePoolsReplyToSubscribe()
        {
            // CreatePoolSetting parses the URL into host and port; the probe subscribes with id 1,
            // which the pool echoes back with a null error and a closing newline.
            var request = RequestFactory.GetScanPortRequest(PridaBexConfig.CreatePoolSetting("stratum+tcp://127.0.0.1:39333", "LTC"));
            var result = await Mediator.Send(request);
            Assert.Matches("^\\{\"id\":1,\"result\":\\[.+\\],\"error\":null\\}\n$", result.ResponseData);
        }

        [Theory]
        [InlineData(true, new[] { "{\"id\":1,\"result\":[],", "\"error\":null}\n" })] // the reply comes in two reads
        [InlineData(false, new string[0])] // the port never answers, so the read times out
        public async Task PortScanReadsTheReplyLineWithinTheTimeout(bool stratum, string[] parts)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The scan runs unawaited so the test can accept its connection; it allows 1000 ms for
            // a reply.
            var scan = Mediator.Send(new ScanPortRequest("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 1000, "{}\n"));
            using (var client = await listener.AcceptTcpClientAsync())
            {
                // Two writes 200 ms apart make the scan read on until the newline; with no parts
                // the port stays silent past the timeout.
                foreach (var part in parts)
                {
                    await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes(part));
                    await Task.Delay(200);
                }
                // The 5 s cap fails a hung scan instead of blocking the run.
                var result = await scan.WaitAsync(TimeSpan.FromSeconds(5));
                // A read that times out counts as a closed port, not just an unsupported one.
                Assert.Equal((stratum, stratum), (result.IsPortOpen, result.IsStratumSupported));
            }
            listener.Stop();
        }

        [Fact]
        public async Task UnresolvablePoolGetsAPingErrorAndAScanError()
        {
            // The .invalid domain never resolves, so both ping and scan fail on the name.
            var pool = PridaBexConfig.CreatePoolSetting("stratum+tcp://no-such-host.invalid:39333", "BTC");
            var details = JObject.Parse((await new ConnectivityTestContext(Mediator).GetConnectivityReportDTO(pool, CancellationToken.None)).Details);
            Assert.Null(details["external"]);
            Assert.Equal(("PingException", "SocketException"), ((string)details["ping"]["error"][0]["Code"], (string)details["scan"]["error"][0]["Code"]));
        }

        [Fact]
        public void ScanPortResultReadsTheFirstLineAsStratum()
        {
            // Only the first line is judged, and time echoes the 4.5 passed in.
            var stratum = new ScanPortResult("{\"id\":1,\"result\":[],\"error\":null}\n{\"id\":2}", 4.5, Enumerable.Empty<IError>());
            Assert.True(stratum.IsSuccess);
            Assert.Equal("{\"status\":\"<json>\",\"time\":4.5}", stratum.ToJson().ToString(Formatting.None));

            // An open port that answers something else: the reply is cut to 64 characters.
            var http = new ScanPortResult("HTTP/1.1 400 Bad Request\r\n" + new string('x', 100), 4.5, Enumerable.Empty<IError>());
            var json = http.ToJson();
            // Any reply marks the port open; success needs a Stratum reply.
            Assert.True(http.IsPortOpen && !http.IsSuccess);
            Assert.Equal(64, ((string)json["status"]).Length);
            Assert.Equal("JsonReaderException", (string)json["error"][0]["Code"]);
        }

        [Fact]
        public async Task FailedPingTracesTheRouteAndAddsPingError()
        {
            // 100::1 is in the discard-only prefix, so no reply comes.
            var result = await new PingHandler().Handle(new PingRequest("100::1", 0, 300, 32), CancellationToken.None);
            var json = result.ToJson();

            Assert.False(result.IsSuccess);
            // The failed ping is followed by a route trace, and this request expects 32 traced
            // entries.
            Assert.Equal(32, result.TracedRoutes.Count);
            Assert.Equal(result.Reply.Status.ToString(), (string)json["status"]);
            Assert.Equal("PingError", (string)json["error"][0]["Code"]);
        }
    }
}
