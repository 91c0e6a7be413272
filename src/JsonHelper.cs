/*
 * Json.NET converters. One writes an IP address as its string form and parses it back. The other
 * writes only the address, status and round-trip time of a ping reply, and does not read one.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace BriteNo
{
    public class IPAddressConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPAddress);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes value.ToString(), e.g. an IPv4 address as dotted text.
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return IPAddress.Parse((string)reader.Value);
        }
    }

    public class PingReplyJsonConverter : JsonConverter
    {
        readonly Type[] _types;

        public PingReplyJsonConverter(params Type[] types)
        {
            _types = types;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            PingReply p = (PingReply)value;

            JObject jo = new JObject();

            // The three fields go through the same serializer, so the address uses any IPAddress
            // converter registered on it.
            jo.Add("Address", JToken.FromObject(p.Address, serializer));
            jo.Add("Status", JToken.FromObject(p.Status, serializer));
            jo.Add("RoundtripTime", JToken.FromObject(p.RoundtripTime, serializer));

            jo.WriteTo(writer);

        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException("Deserialization of PingReply is not supported.");
        }

        /// <summary>
        /// With CanRead false, Json.NET does not use this converter for reading.
        /// </summary>
        public override bool CanRead { get { return false; } }

        /// <summary>
        /// Matches only the exact types given to the constructor, not subclasses.
        /// </summary>
        public override bool CanConvert(Type objectType)
        { return _types.Any(t => t == objectType); }
    }

}
