/*
 * Holds what a port probe got back: the port counts as open whenever a response string exists, and
 * as Stratum when its first line deserializes as a StratumResponse. Parse errors and caller errors
 * share one list, and ToJson condenses everything for the report.
 */
using BriteNo.Bean;
using BriteNo.Commands;
using BriteNo.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteNo.Message
{
    public class ScanPortResult : DomainEvent, IExecutionResult
    {
        public double Latency { get; set; }
        public string ResponseData { get; set; }

        List<IError> _errors = Enumerable.Empty<IError>().ToList();

        /// <summary>
        /// With no response data the result reads as port closed and no Stratum support.
        /// </summary>
        public ScanPortResult(IEnumerable<IError> errors)
        {
            _errors = errors.ToList();
        }
        
        public ScanPortResult(string raw)
        {
            ResponseData = raw;
            // An empty string still counts as an open port but skips the Stratum check.
            if(!string.IsNullOrEmpty(ResponseData))
            {
                var commands = ResponseData.Split('\n');
                try
                {
                    // Only the first newline-separated line is parsed, with JsonConvert's default
                    // settings; an exception leaves IsStratumSupported false and is recorded as an
                    // error.
                    JsonConvert.DeserializeObject<StratumResponse>(commands[0]);
                    IsStratumSupported = true;
                } catch (Exception ex)
                {
                    _errors.Add(Error.FromException(ex));
                }
            }

            Latency = 0.0;
        }

        public ScanPortResult(string data, double latency, IEnumerable<IError> errors):this(data)
        {
            Latency = latency;
            this._errors.AddRange(errors);
        }
        public bool IsSuccess => IsPortOpen && IsStratumSupported;
        public IReadOnlyCollection<IError> Errors => _errors.ToList();

        public bool IsPortOpen => ResponseData != null;
        public bool IsStratumSupported { get; private set; }

        public JObject ToJson(bool compact = true)
        {
            var msgData = ResponseData;
            if(compact)
            {
                // Compact status is "<json>" for a Stratum reply, otherwise at most the first 64
                // characters, or null when the port was closed.
                msgData = IsStratumSupported ? "<json>": ResponseData?.Substring(0, Math.Min(64, ResponseData.Length));
            }

            var jobject = JObject.FromObject(new
            {
                status = msgData,
                time = Latency
            });

            if(Errors.Any())
            {
                var errorObj = JToken.FromObject(Errors.ToList());
                jobject.Add(new JProperty("error", errorObj));
            }

            return jobject;
        }
        public override string ToString() => ResponseData;
    }
}
