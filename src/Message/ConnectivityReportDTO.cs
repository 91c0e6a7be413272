using System;

namespace BriteNo.Message
{
    /// <summary>
    /// The report of one pool's test, as uploaded to the collecting server.
    /// </summary>
    public class ConnectivityReportDTO
    {
        public string Uname { get; set; }
        public string Coin { get; set; }
        public string PoolName { get; set; }
        public string PoolIPAddress { get; set; }
        public int PoolPortNumber { get; set; }
        public bool IsPingSuccess { get; set; }
        public long RoundTripTime { get; set; }
        public bool IsScanPortSuccess { get; set; }
        public bool IsMiningSupported { get; set; }
        public DateTime TestTimestamp { get; set; }
        public string Details { get; set; }
    }
}
