/*
 * Fills component configuration values from the setting utility's stored CAD setting records.
 * Override takes a configured component and looks up a stored value for each entry whose value is
 * blank. Adapter components select records by the matching adapter's DekCadId and CAD version, and
 * optimizers select them by service id. CreateValueAppliedConfigs builds a fresh configuration
 * list for a definition the same way. The results are small private Component and Configuration
 * objects whose configuration sequences are evaluated lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elysium.WorkerNodeSetting.Model
{
    public class SettingUtilityConfigMapper
    {
        readonly WorkerNode.ISettingUtility settingUtil;
        private readonly E3dsComponentDefinitionStore e3dsComponentStore;

        public SettingUtilityConfigMapper(WorkerNode.ISettingUtility settingUtil, E3dsComponentDefinitionStore e3dsComponentStore)
        {
            this.settingUtil = settingUtil;
            this.e3dsComponentStore = e3dsComponentStore;
        }

        /// <summary>
        /// Never changes the input. It returns the input itself only for a CAD component that
        /// matches no adapter; otherwise it returns a new component with the same identity fields.
        /// </summary>
        public WorkerNode.IComponent Override(WorkerNode.IComponent component)
        {
            IEnumerable<E3dsConfig> suConfigs;
            String dekCadId = null;
            if (component.CadVersionId != null)
            {
                // For Adapter, Reader and Writer
                var adapterDefinition = FindAdapterDefinition(component);
                // A component that matches no adapter has no stored settings and is returned as
                // it is.
                if (adapterDefinition == null)
                {
                    return component;
                }
                dekCadId = adapterDefinition.DekCadId;
                // Only the adapter's writer service id selects writer records; any other service
                // id selects reader records.
                var isWriter = adapterDefinition.WriterServiceId == component.ServiceId;
                // The query is lazy and is run again for each empty configuration below. Values
                // shared by the whole adapter count as well, as in CreateValueAppliedConfigs.
                suConfigs = E3dsConfig.FromSettingUtility(settingUtil.CadSettings)
                    .Where(x => x.CadId == dekCadId && x.CadVersion == adapterDefinition.CadVersionId
                        && (x.Type == E3dsConfigType.Adapter || (isWriter ? (x.Type == E3dsConfigType.Writer) : (x.Type == E3dsConfigType.Reader))));
            }
            else
            {
                // For Optimizer
                suConfigs = E3dsConfig.FromSettingUtility(settingUtil.CadSettings)
                    .Where(x => x.ServiceId == component.ServiceId && x.Type == E3dsConfigType.Optimizer);
            }
            // Entries that already have a value are passed through unchanged. A blank entry takes
            // the first matching stored value, or stays null if none is found.
            return Component.Create(component,
                component.ComponentConfigurations
                    .Select((c) =>
                    {
                        if (String.IsNullOrEmpty(c.Value))
                        {
                            var found = suConfigs.FirstOrDefault(AreKeywordsMatched(c.Keyword, dekCadId));
                            return Configuration.Create(c, found?.Value);
                        }
                        return c;
                    })
            );
        }

        /// <summary>
        /// Builds one configuration per definition key. For example, key "Port" with a stored
        /// record "ElybatchConfig_writer_Port" valued "5" gives Port=5 when isWriter is true. Keys
        /// with no matching record get a null value, and the first match in stored order wins.
        /// </summary>
        public IEnumerable<WorkerNode.IComponentConfiguration> CreateValueAppliedConfigs(AdapterDefinition definition, bool isWriter)
        {
            var suConfigs = E3dsConfig.FromSettingUtility(settingUtil.CadSettings).
                Where(x => x.CadId == definition.DekCadId && x.CadVersion == definition.CadVersionId
                        && (x.Type == E3dsConfigType.Adapter || (isWriter ? (x.Type == E3dsConfigType.Writer) : (x.Type == E3dsConfigType.Reader))));
            return definition.ConfigurationList.Select((cDef) =>
            {
                var found = suConfigs.FirstOrDefault(AreKeywordsMatched(cDef.Key, definition.DekCadId));
                return Configuration.Create(cDef.Key, found?.Value);
            });
        }

        /// <summary>
        /// Records are selected by service id, so only records whose first field is not all digits
        /// can match here. The CAD id passed to AreKeywordsMatched is null, so keywords must be
        /// equal.
        /// </summary>
        public IEnumerable<WorkerNode.IComponentConfiguration> CreateValueAppliedConfigs(OptimizerDefinition definition)
        {
            var suConfigs = E3dsConfig.FromSettingUtility(settingUtil.CadSettings).
                Where(x => x.ServiceId == definition.ServiceId && x.Type == E3dsConfigType.Optimizer);
            return definition.ConfigurationList.Select((cDef) =>
            {
                var found = suConfigs.FirstOrDefault(AreKeywordsMatched(cDef.Key, null));
                return Configuration.Create(cDef.Key, found?.Value);
            });
        }

        /**
         * Generate a predicate from keywords. If any keywords are Generic CAD install dir ID, compare them using Elysium naming convention rule.
         * If they are not, compare them using raw string.
        */
        private Func<E3dsConfig, Boolean> AreKeywordsMatched(string wnKeyword, string cadId)
        {
            // With no CAD id, or when the stored keyword does not look like a CAD install
            // directory keyword, the two keywords must be equal. Otherwise the result depends only
            // on the CAD id and the configuration keyword, not on the record tested, so the first
            // such record in the candidates is taken.
            return suConfig => {
                return String.IsNullOrEmpty(cadId) || !CadInstallDirKeywordMapper.IsLike(suConfig.Keyword)
                    ? wnKeyword == suConfig.Keyword // For mandatory configurations
                    : CadInstallDirKeywordMapper.IsMappable(cadId, wnKeyword); // For optional configuration
            };
        }

        private AdapterDefinition FindAdapterDefinition(WorkerNode.IComponent component)
        {
            // Returns the first adapter whose Match accepts the component, or null when none does.
            return e3dsComponentStore.Adapters.FirstOrDefault(def => def.Match(component));
        }

        /// <summary>
        /// Copies the identity fields of a component and replaces its configuration sequence, which
        /// is stored as given and not evaluated.
        /// </summary>
        class Component : WorkerNode.IComponent
        {
            public string ServiceId { get; private set; }
            public string CadVersionId { get; private set; }
            public string CadInfoId { get; private set; }
            public string Label { get; private set; }
            public bool IsCustom { get; private set; }
            public bool Enabled { get; private set; }
            public IEnumerable<WorkerNode.IComponentConfiguration> ComponentConfigurations { get; private set; }
            public static WorkerNode.IComponent Create(WorkerNode.IComponent component, IEnumerable<WorkerNode.IComponentConfiguration> configurations)
            {
                return new Component()
                {
                    ServiceId = component.ServiceId,
                    CadVersionId = component.CadVersionId,
                    CadInfoId = component.CadInfoId,
                    Label = component.Label,
                    IsCustom = component.IsCustom,
                    Enabled = component.Enabled,
                    ComponentConfigurations = configurations
                };
            }
        }

        /// <summary>
        /// A plain keyword and value pair; the first Create overload keeps only the keyword of its
        /// source entry.
        /// </summary>
        class Configuration : WorkerNode.IComponentConfiguration
        {
            public string Keyword { get; private set; }
            public string Value { get; private set; }
            public static WorkerNode.IComponentConfiguration Create(WorkerNode.IComponentConfiguration config, string value)
            {
                return new Configuration()
                {
                    Keyword = config.Keyword,
                    Value = value
                };
            }
            public static WorkerNode.IComponentConfiguration Create(string keyword, string value)
            {
                return new Configuration()
                {
                    Keyword = keyword,
                    Value = value
                };
            }
        }
    }
}
