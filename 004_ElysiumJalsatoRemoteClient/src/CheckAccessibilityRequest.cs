/*
 * Body of the check_accessibility POST; Newtonsoft.Json sends the path under the file_path key.
 */
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    class CheckAccessibilityRequest: ServerRequest
    {
        [JsonProperty("file_path")]
        public string FilePath { get; set; }

        public CheckAccessibilityRequest(string filePath)
        {
            FilePath = filePath;
        }
    }
}
