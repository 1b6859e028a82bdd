/*
 * Body of the fetch_work POST; it carries one component UUID under the component_uuid key.
 */
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    class FetchWorkRequest : ServerRequest
    {
        [JsonProperty("component_uuid")]
        public string ComponentUuid { get; set; }
        public FetchWorkRequest(string componentUuid)
        {
            ComponentUuid = componentUuid;
        }
    }

}
