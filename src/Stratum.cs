/*
 * Data-contract shapes for Stratum JSON messages. A command carries method, id and params, and a
 * response carries error, id and result.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace BriteNo
{
    class Stratum
    {
        public Stratum() { }
    }

    [DataContract]
    public class StratumCommand
    {
        [DataMember]
        public string method;

        /// <summary>
        /// Nullable, so a message with a null id can be represented.
        /// </summary>
        [DataMember]
        public Nullable<int> id;

        [DataMember(Name = "params")]
        public ArrayList parameters;
    }

    [DataContract]
    public class StratumResponse
    {
        [DataMember]
        public object error;
        [DataMember]
        public Nullable<int> id;
        [DataMember]
        public object result;
    }
}
