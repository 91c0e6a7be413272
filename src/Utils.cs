using BriteNo.Extensions;
using log4net;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo
{
    public class Utils
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetLocalIPAddress()
        {
            string localIP = "127.0.0.1";
            // Connecting a UDP socket sends nothing. It only makes the OS choose the outgoing IPv4
            // interface, whose address is then read back.
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
            {
                try
                {
                    // connect to Google DNS service
                    socket.Connect("8.8.8.8", 65530);
                    localIP = (socket.LocalEndPoint as IPEndPoint).Address.ToString();
                }
                catch (SocketException)
                {
                    // No route out: the loopback address above is returned.
                }
            }

            return localIP;
        }

        public static bool IsValidPortNumber(int port)
        {
            // Accepts 1 through 65534.
            return port > 0 && port < IPEndPoint.MaxPort;
        }

        /// <summary>
        /// Provides an awaitable Task which will complete when connected to an endpoint
        /// </summary>
        /// <param name="host">The host name to connect to</param>
        /// <param name="port">The port number to use</param>
        /// <param name="timeout_ms">Timeout in milliseconds before the attempt is cancelled and the client is closed</param>
        /// <returns>An awaitable Task which returns a connected TcpClient</returns>
        public async static Task<TcpClient> TCPConnectAsync(string host, int port, double timeout_ms, CancellationToken ct)
        {
            var cancellationCompletionSource = new TaskCompletionSource<bool>();
            TcpClient client = null;

            try
            {
                // The timeout is enforced by racing the connect against a token that fires after
                // timeout_ms or when the caller cancels ct.
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    cts.CancelAfter(TimeSpan.FromMilliseconds(timeout_ms));
                    client = new TcpClient();

                    var task = client.ConnectAsync(host, port);

                    using (cts.Token.Register(
                                () => cancellationCompletionSource.TrySetResult(true)))
                    {
                        // If the timer wins, the client is closed and OperationCanceledException
                        // is thrown. The registration is removed before the connect task is
                        // awaited.
                        if (task != await Task.WhenAny(task, cancellationCompletionSource.Task))
                        {
                            client.Close();
                            throw new OperationCanceledException(cts.Token);
                        }
                    }

                    // Rethrows any connect error, such as a refused connection or an unresolved
                    // host.
                    await task;
                    // The caller owns the connected client and must close it.
                    return client;
                }
            }
            catch (Exception)
            {
                // A failed connect closes the client, since the caller never gets it.
                client?.Close();
                throw;
            }

        }

        /// <summary>
        /// Async message sender for Stratum commands
        /// </summary>
        /// <param name="IP">Machine IP address</param>
        /// <param name="port">TCP port to connect</param>
        /// <param name="cmd">Message to send</param>
        /// <param name="timeout_ms">Timeout value if connection is not possible</param>
        /// <param name="ct">Foreceful cancellation request</param>
        /// <returns>The received string, throws if other end closed connection or operation cannot be completed</returns>
        public async static Task<string> send_tcp_command(string IP, int port, string cmd, int timeout_ms, CancellationToken ct)
        {
            // The same timeout covers the connect, the write and the read.
            using (NetworkStream stream = (await TCPConnectAsync(IP, port, timeout_ms, ct)).GetStream())
            {

                stream.WriteTimeout = timeout_ms;
                await stream.WriteAsync(cmd, ct);

                stream.ReadTimeout = timeout_ms;
                // Async reads ignore ReadTimeout, so the stream is closed once it has passed. The
                // reply is read up to its first line end or 1028 bytes; a longer one is cut off.
                using (new Timer(_ => stream.Close(), null, timeout_ms, Timeout.Infinite))
                {
                    return await stream.ReadAsync(1028, ct);
                }
            }
        }

        /// <summary>
        /// Tries to connect to given host:port to see if port is open
        /// </summary>
        /// <param name="host">IP address of host</param>
        /// <param name="port">TCP port</param>
        /// <param name="timeout">Timeout in milliseconds</param>
        /// <returns>true if port is accessble</returns>
        public static bool ScanPortWithSocket(string host, int port, int timeout = 3000)
        {
            // define your socket
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // try to connect within given time
            var result = socket.BeginConnect(host, port, null, null);
            // Waits at most timeout ms. Connected is the only success test; on timeout the socket
            // is closed, which ends the pending connect.
            result.AsyncWaitHandle.WaitOne(timeout, true);

            if (socket.Connected)
            {
                // EndConnect is called only after a successful connect.
                socket.EndConnect(result);
                socket.Close();
                return true;
            }

            socket.Close();
            log.ErrorFormat("Failed to connect server {0}:{1}", host, port);
            return false;
        }

        /// <summary>
        /// Pings a host. It should be fast. There should be a time out.
        /// </summary>
        /// <param name="strIP">The host to ping</param>
        /// <param name="timeout">A timeout so the function can't run too long</param>
        /// <returns>
        /// Returns the roundtrip time, otherwise an error code indicated
        /// whether it was a network error or a missed timing
        /// </returns>
        public static PingReply PingHost(string strIP, int timeout = 500)
        {
            // Returns null only when Ping throws PingException. Timeouts and unreachable hosts
            // come back as a reply whose Status says so.
            PingReply reply = null;
            try
            {
                using (Ping oPing = new Ping())
                {
                    PingOptions oPingOptions = new PingOptions();
                    oPingOptions.DontFragment = true;

                    // Sends a 32-byte ASCII payload with DontFragment set.
                    string sData = "testtesttesttesttesttesttesttest";
                    byte[] bData = Encoding.ASCII.GetBytes(sData);
                    reply = oPing.Send(strIP, timeout, bData, oPingOptions);
                }
            }
            catch (PingException e)
            {
                log.ErrorFormat("Faild to ping host {0} - {1}", strIP, e.Message);
            }

            return reply;
        }

        /// <summary>
        /// Validate if a string represents an IPv4 address.
        /// </summary>
        /// <param name="ipString">A string IP address</param>
        /// <returns>True if valid</returns>
        public static bool ValidateIPv4(string ipString)
        {
            if (ipString.Count(c => c == '.') != 3)
            {
                return false;
            }

            IPAddress address;
            return IPAddress.TryParse(ipString, out address);
        }
    }
}
