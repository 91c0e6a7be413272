using BriteNo.Commands;
using log4net;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo.Message
{
    public class ScanPortHandler : MediatR.IRequestHandler<ScanPortRequest, ScanPortResult>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sends the request's data to the port and keeps the reply. A port that can't be reached
        /// gives an error-only result, which reads as closed.
        /// </summary>
        public async Task<ScanPortResult> Handle(ScanPortRequest request, CancellationToken cancellationToken)
        {
            var watch = Stopwatch.StartNew();
            try
            {
                log.InfoFormat("Scan port {0} ...", request.Name);
                var reply = await Utils.send_tcp_command(request.HostOrIP, request.Port, request.SData, request.TimeoutMilliseconds, cancellationToken);
                return new ScanPortResult(reply, watch.Elapsed.TotalMilliseconds, Enumerable.Empty<IError>());
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error on scan port {0} - {1}", request.Name, ex.Message);
                return new ScanPortResult(new[] { Error.FromException(ex) });
            }
        }
    }
}
