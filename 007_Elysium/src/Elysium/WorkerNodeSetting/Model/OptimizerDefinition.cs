/*
 * Wraps an Asfalis service as an optimizer definition. It takes the id from the service id, the
 * display name from the service label and the configurations from the service's CAD configuration
 * list, and it has no help messages.
 */
using System.Linq;
using Elysium.WorkerNode.AsfalisConfigSetting;
using AsfalisServiceDefinition = Elysium.WorkerNode.AsfalisConfigSetting.ServiceDefinition;

namespace Elysium.WorkerNodeSetting.Model
{
    public class OptimizerDefinition : E3dsComponentDefinition
    {
        private readonly AsfalisServiceDefinition service;
        public OptimizerDefinition(AsfalisServiceDefinition service)
        {
            this.service = service;
        }
        public override string Id { get { return ServiceId; } }
        public override string DisplayName { get { return service.Label; } }
        public override System.Collections.Generic.IEnumerable<System.Collections.Generic.IReadOnlyDictionary<string, string>> HelpMessages { get { return Enumerable.Empty<System.Collections.Generic.Dictionary<string, string>>(); } }
        /// <summary>
        /// Installed when at least one condition names a component path that exists as a file or
        /// directory under the module folder. Conditions without a path are skipped, and an empty
        /// condition list gives false.
        /// </summary>
        public override bool IsInstalled(string moduleFolderPath)
        {
            return service.ConditionList.Any(
                cond => cond.ComponentPath != null ? DoesExistFileOrDirectory(System.IO.Path.Combine(moduleFolderPath, cond.ComponentPath)) : false
            );
        }
        public string ServiceId { get { return service.Id; } }
        public override System.Collections.Generic.IEnumerable<Elysium.WorkerNode.IComponentConfigurationDefinition> ConfigurationList { get { return service.CadConfigurationList; } }
    }
}
