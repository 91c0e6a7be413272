/*
 * Traces a route by ping. One ping goes out for each TTL from 1 up to maxTTL, and each reply's
 * address names the hop that answered at that distance. Single pings, with or without a TTL, are
 * also offered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace BriteNo
{
    public class TraceRoute
    {
        public static async Task<IEnumerable<string>> GetTraceRouteIPAddressesAsync(string hostNameOrAddress)
        {
            // Uses a 1000 ms timeout and 30 hops, and turns each reply's address into a string,
            // one per TTL.
            return (await GetTraceRouteAsync(hostNameOrAddress, 1000, 30)).ToList().Select(reply => reply.Address.ToString());
        }

        public static async Task<PingReply> Ping(string hostNameOrAddress, int timeout)
        {
            using (Ping sender = new Ping())
            {
                return await sender.SendPingAsync(hostNameOrAddress, timeout);
            }
        }

        public static async Task<PingReply> Ping(string hostNameOrAddress, int timeout, int ttl)
        {

            using (Ping sender = new Ping())
            {
                // The don't-fragment flag is set along with the TTL.
                PingOptions options = new PingOptions(ttl, true);

                // Eight random bytes form the echo payload.
                byte[] buffer = new byte[8];
                new System.Random().NextBytes(buffer);

                return await sender.SendPingAsync(hostNameOrAddress, timeout, buffer, options);
            }
        }

        public static async Task<IEnumerable<PingReply>> GetTraceRouteAsync(string hostname, int timeout = 1000, int maxTTL = 30)
        {
            // All TTLs go out in parallel, not hop by hop. With the defaults that is 30 pings, and
            // the replies are returned in TTL order, e.g. the first is for TTL 1.
            var tasks = Enumerable.Range(1, maxTTL).Select(async x => await Ping(hostname, timeout, x)).ToList();
            await Task.WhenAll(tasks);
            return tasks.Select(t => t.Result);
        }

    }
}
