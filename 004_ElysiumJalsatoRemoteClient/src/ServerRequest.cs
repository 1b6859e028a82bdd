/*
 * Shared data shapes for the JSON protocol. ServerRequest is the base type that
 * HttpProxy.PostAsync requires of every POST body. The other classes are nested parts of requests
 * or deserialized responses. The JsonProperty strings, not the C# names, set the JSON keys, so
 * those strings must match the server's field names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    public abstract class ServerRequest
    {
        /// <summary>
        /// Holds no state; subclasses add the fields that get serialized.
        /// </summary>
        protected ServerRequest() {
        }
    }

    public class Service
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("service_id")]
        public string ServiceId { get; set; }
        [JsonProperty("cad_version")]
        public string CadVersion { get; set; }
        /// <summary>
        /// Service has no parameterless constructor, so Json.NET deserializes it through this one.
        /// </summary>
        public Service(string type, string serviceId, string cadVersion = null)
        {
            Type = type;
            ServiceId = serviceId;
            CadVersion = cadVersion;
        }
    }

    public class ServiceIdentifier
    {
        [JsonProperty("service_id")]
        public string ServiceId { get; set; }
        [JsonProperty("cad_version")]
        public string CadVersion { get; set; }
        /// <summary>
        /// A null cadVersion is written as JSON null under cad_version.
        /// </summary>
        public ServiceIdentifier(string serviceId, string cadVersion = null)
        {
            ServiceId = serviceId;
            CadVersion = cadVersion;
        }
    }

    public class StaticInfo
    {
        [JsonProperty("label")]
        public string Label { get; set; }
        [JsonProperty("service_list")]
        public Service[] ServiceList { get; set; }
        /// <summary>
        /// StaticInfo has no parameterless constructor, so Json.NET deserializes static_info
        /// entries through this one.
        /// </summary>
        public StaticInfo(string label, Service[] serviceList)
        {
            Label = label;
            ServiceList = serviceList;
        }
    }


    public class StatusInfo
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// Nullable, so a missing or null result_code or progress stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("result_code")]
        public int? ResultCode { get; set; }
        [JsonProperty("progress")]
        public int? Progress { get; set; }
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class SubProcess
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("parameter_set")]
        public Dictionary<string, string> ParameterSet { get; set; } = new Dictionary<string, string>();
    }
}
