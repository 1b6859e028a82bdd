/*
 * Deserialized output_file_result body: three maps from a key to a file path, one map each for
 * main, other and log files.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    public class OutputFileResult
    {
        [JsonProperty("mainfile")]
        public Dictionary<string, string> KeyToMainFilePath { get; set; }
        [JsonProperty("otherfiles")]
        public Dictionary<string, string> KeyToOtherFilePath { get; set; }
        [JsonProperty("logfiles")]
        public Dictionary<string, string> KeyToLogFilePath { get; set; }
    }
}
