/*
 * Represents a registered worker, built from a WorkerRegistration JSON body. It holds the queue,
 * host, node id and the services and component definitions the worker reported.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elysium.Canvas
{
    public class WorkerProxy
    {
        public string QueueName { get; private set; }

        public string Hostname { get; private set; }

        public string SlaveNodeId { get; private set; }

        /// <summary>
        /// スレーブワーカーがサポートするサービスのリスト
        /// </summary>
        public List<ServiceIdentifier> ServiceIdentifierList { get; private set; }
        public List<ComponentDefinition> ComponentDefinitionList { get; private set; }

        public string CurrentJobId { get; set; }

        public WorkerProxy(WorkerRegistration workerRegistration)
        {
            // With a null registration, the list stays empty and the other properties stay null.
            // Otherwise, the registration's list replaces it and is null if the JSON lacked it.
            ServiceIdentifierList = new List<ServiceIdentifier>();

            if (workerRegistration != null)
            {
                QueueName = workerRegistration.WorkerQueueName;
                ServiceIdentifierList = workerRegistration.ComponentIdentityList;
                Hostname = workerRegistration.WorkerHostname;
                SlaveNodeId = workerRegistration.SlaveNodeId;
                ComponentDefinitionList = workerRegistration.ComponentDefinitionList;
            }
        }

        public static WorkerProxy ParseWorkerRegistration(string body, out bool isRebooted)
        {
            var workerRegistration = Newtonsoft.Json.JsonConvert.DeserializeObject<WorkerRegistration>(body);
            isRebooted = workerRegistration.IsRebooted;
            return new WorkerProxy(workerRegistration);
        }

        public ServiceIdentifier FindEnabledService(ServiceIdentifier identifier)
        {
            // Matches on ServiceId only, ignoring version and label. It returns the first match or
            // null.
            return ServiceIdentifierList.FirstOrDefault(service => service.ServiceId == identifier.ServiceId);
        }
    }
}
