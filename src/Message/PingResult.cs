/*
 * Wraps a ping reply and any traced route hops as a result with an error list, and renders them as
 * JSON for the connectivity report. Whenever a reply is present with a non-Success status, a
 * PingError entry named after that status is added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using BriteNo.Events;
using BriteNo.Commands;
using Newtonsoft.Json.Linq;

namespace BriteNo.Message
{
    public class PingResult : DomainEvent, IExecutionResult
    {
        List<IError> _errors = Enumerable.Empty<IError>().ToList();
        public PingResult(PingReply ping, IEnumerable<PingReply> routes)
        {
            Reply = ping;
            TracedRoutes = (routes ?? Enumerable.Empty<PingReply>()).ToList();

            if (ping.Status != IPStatus.Success)
            {
                _errors.Add(new Error("PingError", ping.Status.ToString()));
            }
        }

        public PingResult(PingReply ping, IEnumerable<PingReply> routes, IEnumerable<IError> errors)
        {
            Reply = ping;
            TracedRoutes = (routes ?? Enumerable.Empty<PingReply>()).ToList();
            // Passed-in errors come first; the status error, if any, is appended after them.
            this._errors = errors.ToList();
            if (ping != null && ping.Status != IPStatus.Success)
            {
                _errors.Add(new Error("PingError", ping.Status.ToString()));
            }
        }

        /// <summary>
        /// A missing reply counts as failure.
        /// </summary>
        public bool IsSuccess => Reply?.Status == IPStatus.Success;

        public PingReply Reply { get; private set; }

        public IReadOnlyCollection<PingReply> TracedRoutes { get; set; }

        /// <summary>
        /// Returns a fresh copy, so callers cannot change the internal list.
        /// </summary>
        public IReadOnlyCollection<IError> Errors { get => _errors.ToList(); }

        public JObject ToJson(bool compact = true)
        {
            // Distinct hop addresses in first-seen order: hops a, b, b, c give [a, b, c].
            var ipList = TracedRoutes.GroupBy(r => r.Address)
                    .Select(grp => grp.First().Address)
                    .Select(ip => ip.ToString())
                    .ToList();

            JObject jobject = new JObject();
            if (compact)
            {
                if (!IsSuccess)
                {
                    var lastAddressStr = ipList?.LastOrDefault() ?? "0.0.0.0";
                    jobject.Add(new JProperty("lroute", lastAddressStr));
                    jobject.Add(new JProperty("status", Reply?.Status));
                }
            } else 
            {
                jobject.Add(new JProperty("routes", ipList));
                jobject.Add(new JProperty("status", Reply?.Status));
            }

            if(Errors.Any())
            {
                var errorObj = JToken.FromObject(Errors.ToList());
                jobject.Add(new JProperty("error", errorObj));
            }

            return jobject;
        }

        public override string ToString() => ToJson().ToString(Newtonsoft.Json.Formatting.None);
    }
}
