/*
 * Builds adapter and optimizer definitions from an AsfalisConfigSetting and looks them up by
 * definition id or by configured component. Both lists are computed on first access and then
 * cached, so later changes to the setting are not seen. A component's definition id is its service
 * id when it is custom or has no CAD version, and otherwise the id of the first adapter that
 * matches it.
 */
using System.Collections.Generic;
using System.Linq;
using Elysium.WorkerNode;
using Elysium.WorkerNode.AsfalisConfigSetting;
namespace Elysium.WorkerNodeSetting.Model
{
    public class E3dsComponentDefinitionStore
    {
        private readonly AsfalisConfigSetting configSetting;
        private IReadOnlyList<AdapterDefinition> _adapters;
        private IReadOnlyList<OptimizerDefinition> _optimizers;

        public E3dsComponentDefinitionStore(AsfalisConfigSetting configSetting)
        {
            this.configSetting = configSetting;
        }

        public IEnumerable<AdapterDefinition> Adapters
        {
            get
            {
                if (_adapters == null)
                {
                    // One adapter for each CAD version of each CAD info; for example, two CAD
                    // infos with three and two versions give five adapters. Every version of one
                    // CAD info shares the first writer and first reader service whose CadInfoId
                    // equals that CAD info's id, and either may be null.
                    _adapters = configSetting.CadInfoList
                        .SelectMany(cadInfo =>
                            cadInfo.CadVersionList.Select(cadVersion =>
                            {
                                var services = configSetting.ServiceList.Where(s => s.CadInfoId == cadInfo.Id);
                                var writerService = services.FirstOrDefault(s => s.IsWriter);
                                var readerService = services.FirstOrDefault(s => s.IsReader);
                                return new AdapterDefinition(cadInfo, cadVersion, writerService, readerService);
                            })
                        ).ToList();
                }
                return _adapters;
            }
        }

        public IEnumerable<OptimizerDefinition> Optimizers
        {
            get
            {
                if (_optimizers == null)
                {
                    // Every service that is not an adapter becomes an optimizer, kept in
                    // ServiceList order.
                    _optimizers = configSetting.ServiceList.Where(s => !s.IsAdapter).Select(s => new OptimizerDefinition(s)).ToList();
                }
                return _optimizers;
            }
        }

        public IComponentDefinition FindByComponent(IComponent component)
        {
            // Adapters are searched before optimizers, so an adapter wins when both have the same
            // id. ComponentDefinitionId is evaluated again for each candidate definition.
            return Adapters.Concat<IComponentDefinition>(Optimizers).FirstOrDefault(def => def.Id == ComponentDefinitionId(component));
        }

        public IComponentDefinition FindByDefinitionId(string definitionId)
        {
            return Adapters.Concat<IComponentDefinition>(Optimizers).FirstOrDefault(def => def.Id == definitionId);
        }

        public IEnumerable<string> ComponentDefinitionIds(IEnumerable<IComponent> components)
        {
            // Duplicate ids are collapsed into one, and a CAD component that matches no adapter
            // contributes a null id.
            return components.Select(ComponentDefinitionId).Distinct();
        }

        private string ComponentDefinitionId(IComponent component)
        {
            if (component.IsCustom) { return component.ServiceId; }
            if (component.CadVersionId == null) { return component.ServiceId; }
            // Only CAD components reach this line; the result is null when no adapter's Match
            // accepts the component.
            return Adapters.FirstOrDefault(adapter => adapter.Match(component))?.Id;
        }
    }
}
