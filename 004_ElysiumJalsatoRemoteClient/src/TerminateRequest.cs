/*
 * Body of the terminate POST; it sends an array of component UUIDs under component_uuids.
 */
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    class TerminateRequest: ServerRequest
    {
        [JsonProperty("component_uuids")]
        public string[] ComponentUuids { get; set; }

        public TerminateRequest(string[] componentUuids)
        {
            ComponentUuids = componentUuids;
        }
    }
}
