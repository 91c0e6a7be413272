using BriteNo.Bean;
using Newtonsoft.Json;
using System.Collections;

namespace BriteNo.Message
{
    public class RequestFactory
    {
        public static PingRequest GetPingRequest(IPoolSetting pool)
        {
            return new PingRequest(pool);
        }

        /// <summary>
        /// The port is probed with a Stratum mining.subscribe call, one JSON line, so that a pool
        /// answers with a StratumResponse.
        /// </summary>
        public static ScanPortRequest GetScanPortRequest(IPoolSetting pool)
        {
            var subscribe = new StratumCommand() { method = "mining.subscribe", id = 1, parameters = new ArrayList() };
            return new ScanPortRequest(pool.HostName, pool.PortNum, Const.ScanPortTimeout, JsonConvert.SerializeObject(subscribe) + "\n");
        }
    }
}
