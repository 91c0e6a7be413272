/*
 * Carries the host, port, timeout and TTL for a ping sent through the mediator; the shorter
 * constructors take the timeout from Const.PingTimeout and a TTL of 32.
 */
using BriteNo.Bean;
using BriteNo.Commands;
using BriteNo.Events;
using System.Net.NetworkInformation;

namespace BriteNo.Message
{
    public class PingRequest : MediatR.IRequest<PingResult>
    {
        public PingRequest(string hostOrIP, int port)
        {
            this.HostOrIP = hostOrIP;
            this.Port = port;
            this.TimeoutMilliseconds = Const.PingTimeout;
            this.Ttl = 32;
        }

        public PingRequest(string hostOrIP, int port, int timeout, int ttl)
        {
            this.HostOrIP = hostOrIP;
            this.Port = port;
            this.TimeoutMilliseconds = timeout;
            this.Ttl = ttl;
        }

        public PingRequest(IPoolSetting setting):this(setting.HostName, setting.PortNum)
        {
        }

        public string HostOrIP { get; }
        public int Port { get; }
        public int TimeoutMilliseconds { get; set; }
        public int Ttl { get; set; }

        /// <summary>
        /// Hashes only host and Ttl, so host h with Ttl 32 hashes the string "h-32" whatever its
        /// port or timeout.
        /// </summary>
        public override int GetHashCode()
        {
            return string.Format("{0}-{1}", HostOrIP, Ttl).GetHashCode();
        }
    }
}
