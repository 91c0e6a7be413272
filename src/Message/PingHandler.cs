/*
 * Handles a ping request: pings the host with the request's timeout and, only when the reply
 * status is not Success, traces the route with the request's Ttl. Exceptions are logged and folded
 * into the returned PingResult as an error instead of propagating.
 */
using BriteNo.Bean;
using BriteNo.Commands;
using BriteNo.Extensions;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo.Message
{
    public class PingHandler : MediatR.IRequestHandler<PingRequest, PingResult>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public PingHandler()
        {
        }

        public async Task<PingResult> Handle(PingRequest request, CancellationToken cancellationToken)
        {
            PingReply reply = null;
            IEnumerable<PingReply> routes = null;

            try
            {
                log.InfoFormat("Ping {0} ...", request.HostOrIP);
                reply = await TraceRoute.Ping(request.HostOrIP, request.TimeoutMilliseconds);
                log.InfoFormat("Ping status: {0}", reply.Status.ToString());
                // On success routes stays null, which PingResult turns into an empty list.
                if (reply.Status != IPStatus.Success)
                {
                    log.InfoFormat("Tracing routes for {0} ...", request.HostOrIP);
                    routes = await TraceRoute.GetTraceRouteAsync(request.HostOrIP, request.TimeoutMilliseconds, request.Ttl);
                    log.InfoFormat("Traced routes :[ {0} ]", string.Join(",", routes.IPList()));
                }

                return new PingResult(reply, routes);
            }
            catch (Exception ex)
            {
                // reply and routes keep whatever was set before the failure; if Ping itself threw,
                // reply is null, which the three-argument PingResult constructor accepts.
                var errors = new[] { Error.FromException(ex) };
                log.ErrorFormat("Error on Ping {0} - {1}", request.HostOrIP, errors.First().ToString());

                return new PingResult(reply, routes, errors);
            }
        }
    }
}
