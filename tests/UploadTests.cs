/*
 * Runs a BTC test against a live CollectingServer and checks that one report per pool arrives,
 * tagged with the test ID, and that publishing a report fills Code and Message from the server's
 * answer.
 */
using BriteNo.Message;
using BriteNo.Properties;
using BriteNo.Stubs;
using BriteNo.View;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BriteNo.Tests
{
    /// <summary>
    /// The stand-in pool and collecting server run; the failed upload is in ConnectivityTests.
    /// </summary>
    public class UploadTests : IAsyncLifetime
    {
        private readonly StratumPool pool = new StratumPool(39333);
        private readonly CollectingServer server = new CollectingServer();

        public async Task InitializeAsync()
        {
            pool.Start();
            // Port 0 lets the server pick a free port; Url is read after start so UploadUrl points
            // at it.
            await server.StartAsync("http://127.0.0.1:0");
            Settings.Default.UploadUrl = server.Url + "/upload";
        }

        public async Task DisposeAsync()
        {
            pool.Stop();
            await server.StopAsync();
        }

        [Fact]
        public async Task EachReportOfACoinGoesToTheCollectingServer()
        {
            var reports = await new PoolConnectionStatus("BTC").TestAsync(ConnectivityTests.Mediator, CancellationToken.None);

            // Sorting makes the check independent of upload order.
            Assert.Equal(new[] { "127.0.0.1:39333", "127.0.0.1:39334" }, server.Reports.Select(x => (string)x["PoolName"]).OrderBy(x => x));
            Assert.All(server.Reports, x => Assert.Equal(PridaBexConfig.GetUniqueTestID(), (string)x["Uname"]));

            var message = new UploadNotificationMessage() { Data = reports[0] };
            // Publish is awaited, so the server's answer is on the message by the next line.
            await ConnectivityTests.Mediator.Publish(message);
            Assert.Equal(("0", "report received"), (message.Code, message.Message));
        }
    }
}
