/*
 * Describes a port probe sent through the mediator: host, port, timeout in milliseconds and a
 * payload string. The shorter constructors default the payload to "test" and, when no timeout is
 * given, use Const.ScanPortTimeout.
 */
using BriteNo.Bean;

namespace BriteNo.Message
{
    public class ScanPortRequest : MediatR.IRequest<ScanPortResult>
    {
        public string HostOrIP { get; set; }
        public int Port { get; set; }
        public string SData { get; set; }
        public int TimeoutMilliseconds { get; set; }
        /// <summary>
        /// Name and GetHashCode both use the "host:port" form, so the hash ignores timeout and
        /// payload.
        /// </summary>
        public string Name { get { return $"{HostOrIP}:{Port}"; } }

        public override int GetHashCode()
        {
            return $"{HostOrIP}:{Port}".GetHashCode();
        }

        public ScanPortRequest(string hostOrIP, int port, int timeout, string data)
        {
            HostOrIP = hostOrIP;
            Port = port;
            TimeoutMilliseconds = timeout;
            SData = data;
        }

        public ScanPortRequest(string hostOrIP, int port, int timeout)
        {
            HostOrIP = hostOrIP;
            Port = port;
            TimeoutMilliseconds = timeout;
            SData = "test";
        }

        public ScanPortRequest(string hostOrIP, int port)
        {
            HostOrIP = hostOrIP;
            Port = port;
            TimeoutMilliseconds = Const.ScanPortTimeout;
            SData = "test";
        }

        /// <summary>
        /// Takes host and port from the pool setting, with the default timeout and payload.
        /// </summary>
        public ScanPortRequest(IPoolSetting setting) : this(setting.HostName, setting.PortNum)
        {
        }
    }
}
