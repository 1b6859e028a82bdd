/*
 * Body of the delete_component POST; it carries one component UUID under the component_uuid JSON
 * key.
 */
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    class DeleteComponentRequest: ServerRequest
    {
        [JsonProperty("component_uuid")]
        public string ComponentUuid { get; set; }

        public DeleteComponentRequest(string componentUuid)
        {
            ComponentUuid = componentUuid;
        }

    }
}
