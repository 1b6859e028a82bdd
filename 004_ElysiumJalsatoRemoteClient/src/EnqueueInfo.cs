/*
 * Body of the enqueue POST, describing one job: service and CAD version, working directory,
 * parameters, environment variables, sub-processes and timeouts. The collection properties start
 * empty, and null arguments keep those defaults. So the serialized JSON has empty objects and an
 * empty array in place of nulls for them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    public class EnqueueInfo: ServerRequest
    {
        [JsonProperty("service_identifier")]
        public ServiceIdentifier ServiceIdentifier { get; set; }
        [JsonProperty("workdir")]
        public string Workdir { get; set; }
        [JsonProperty("parameter_set")]
        public Dictionary<string, string> ParameterSet { get; set; } = new Dictionary<string, string>();
        [JsonProperty("environment_variable")]
        public Dictionary<string, string> EnvironmentVariable { get; set; } = new Dictionary<string, string>();
        [JsonProperty("sub_process_list")]
        public SubProcess[] SubProcessList { get; set; } = new SubProcess[] { };
        [JsonProperty("execution_timeout")]
        public int ExecutionTimeout { get; set; }
        /// <summary>
        /// Stored as a string and null by default; Json.NET's default settings write that null as
        /// JSON null under license_timeout.
        /// </summary>
        [JsonProperty("license_timeout")]
        public string LicenseTimeout { get; set; }

        public EnqueueInfo(
            string serviceId,
            string cadVersion,
            string workDir,
            Dictionary<string, string> parameters,
            Dictionary<string, string> environmentVariables,
            SubProcess[] subProcessList,
            int executionTimeout,
            string licenseTimeout = null)
        {
            // The service id and CAD version are nested into one service_identifier JSON object.
            ServiceIdentifier = new ServiceIdentifier(serviceId, cadVersion);
            Workdir = workDir;
            // A non-null dictionary or array is stored by reference, not copied, so later changes
            // the caller makes to it show up in this request.
            if (parameters != null)
            {
                ParameterSet = parameters;
            }
            if (environmentVariables != null)
            {
                EnvironmentVariable = environmentVariables;
            }
            if (subProcessList != null)
            {
                SubProcessList = subProcessList;
            }
            ExecutionTimeout = executionTimeout;
            LicenseTimeout = licenseTimeout;
        }
    }
}
