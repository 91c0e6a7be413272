/*
 * Shape of a JSON response with a numeric code, a message and a data string; FromStringContent
 * fills one by deserializing the text with Json.NET's default settings.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace BriteNo.Message
{
    [DataContract]
    public class APHttpResponseMessage
    {
        [DataMember]
        public int code;

        [DataMember]
        public string message;

        [DataMember]
        public string data;

        public static APHttpResponseMessage FromStringContent(string content)
        {
            return JsonConvert.DeserializeObject<APHttpResponseMessage>(content);
        }
    }
}
