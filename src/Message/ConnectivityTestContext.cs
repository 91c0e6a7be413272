/*
 * Runs connectivity tests against mining pools and turns each outcome into a
 * ConnectivityReportDTO. For one pool it sends a ping request and a port-scan request through the
 * mediator together and waits for both. It then copies their flags into the DTO and packs their
 * compact JSON, plus any error messages, into Details. For a coin it starts one such test per
 * configured pool, gathers the DTOs in completion order and stamps each with the test ID.
 * Constructing the class replaces Json.NET's process-wide default settings.
 */
using BriteNo.Extensions;
using log4net;
using MediatR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo.Message
{
    public class ConnectivityTestContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IMediator _mediator;

        public ConnectivityTestContext(IMediator mediator)
        {
            _mediator = mediator;
            // JsonConvert.DefaultSettings is static, so every new instance swaps the defaults for
            // the whole process; any later JsonConvert call without explicit settings uses them,
            // including the deserialization in ScanPortResult.
            JsonConvert.DefaultSettings = () =>
            {
                var settings = new JsonSerializerSettings();
                settings.Converters = new List<JsonConverter>
                {
                    new IPAddressConverter(),
                    new PingReplyJsonConverter(typeof(PingReply))
                };

                return settings;
            };
        }

        public async Task<ConnectivityReportDTO> GetConnectivityReportDTO(Bean.IPoolSetting pool, System.Threading.CancellationToken ct)
        {
            var pingReq = RequestFactory.GetPingRequest(pool);
            var scanRequest = RequestFactory.GetScanPortRequest(pool);

            // Both requests are sent before either is awaited, so ping and scan run concurrently;
            // the token goes to each handler.
            Task<PingResult> pingTask = _mediator.Send<PingResult>(pingReq, ct);
            Task<ScanPortResult> scanTask = _mediator.Send<ScanPortResult>(scanRequest, ct);

            // compose output json
            var resultDto = new ConnectivityReportDTO()
            {
                PoolIPAddress = pool.HostName,
                PoolPortNumber = pool.PortNum,
                PoolName = pool.ToString(),
                Coin = pool.Coin
            };
            List<string> externalErrors = new List<string>();

            var detailObject = new JObject();
            try
            {
                // If either request throws, control jumps to a catch before any result field is
                // set, so the DTO keeps the pool values above, default flags and no ping or scan
                // detail; a cancellation through ct lands in the general catch the same way.
                await Task.WhenAll(pingTask, scanTask);
                PingResult pingResult = await pingTask;
                ScanPortResult scanRes = await scanTask;

                resultDto.IsPingSuccess = pingResult.IsSuccess;
                resultDto.RoundTripTime = pingResult.Reply?.RoundtripTime ?? 0;
                // The address that answered the ping replaces the configured host name; with no
                // reply the host name stays.
                resultDto.PoolIPAddress = pingResult?.Reply?.Address.ToString() ?? pool.HostName;
                resultDto.IsScanPortSuccess = scanRes.IsPortOpen;
                resultDto.IsMiningSupported = scanRes.IsStratumSupported;
                resultDto.TestTimestamp = scanRes.OccuredOn;

                JObject pingObject = pingResult.ToJson(compact: true);
                detailObject.Add(new JProperty("ping", pingObject));

                JObject scanObject = scanRes.ToJson(compact: true);
                detailObject.Add(new JProperty("scan", scanObject));
            }
            catch (AggregateException e)
            {
                foreach (var err in e.Flatten().InnerExceptions)
                {
                    externalErrors.Add(err.Message);
                    log.ErrorFormat("AggregationException Error: {0}\n{1}", err.Message, err.StackTrace);
                }
            }
            catch (Exception e)
            {
                externalErrors.Add(e.Message);
                log.ErrorFormat("External Error: {0}\n{1}", e.Message, e.StackTrace);
            }

            // Details then reads like {"ping":{},"scan":{...},"external":["..."]}, with the
            // external key present only when something failed.
            if (externalErrors.Any())
            {
                detailObject.Add(new JProperty("external", externalErrors));
            }

            resultDto.Details = detailObject.ToString(Formatting.None);
            return resultDto;
        }

        public async Task<IEnumerable<ConnectivityReportDTO>> GetConnectivityReportDTOsAsync(string coin, string testID, CancellationToken ct)
        {
            // Select is lazy: the per-pool tests only start when ToList enumerates it below, all
            // at once.
            var tasks = PridaBexConfig.Instance.GetPoolSettings(coin)
                .Select(async x => await GetConnectivityReportDTO(x, ct));

            List<ConnectivityReportDTO> reportDTOs = new List<ConnectivityReportDTO>();
            var reportList = tasks.ToList();
            // WhenAny takes whichever test ends first, so with pools A, B and C where B finishes
            // first, the list starts with B; a coin with no pools yields an empty list.
            while (reportList.Count > 0)
            {
                Task<ConnectivityReportDTO> completedTask = await Task.WhenAny(reportList);
                reportList.Remove(completedTask);

                // The task is already complete, so this await returns at once; an exception raised
                // outside GetConnectivityReportDTO's try block would surface here and end the
                // loop.
                ConnectivityReportDTO reportDTO = await completedTask;
                reportDTO.Uname = testID;
                log.InfoFormat("Finshed testing connectivity for {0}", reportDTO.PoolName);
                reportDTOs.Add(reportDTO);
            }

            log.InfoFormat("Finshed testing connectivity coin {0}", coin);

            return reportDTOs;
        }
    }
}
