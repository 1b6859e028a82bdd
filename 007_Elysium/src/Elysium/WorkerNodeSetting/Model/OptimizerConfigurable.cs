/*
 * Joins an optimizer definition with editable configuration values and presents the pair as a
 * component. When a configured component exists, Create first has
 * SettingUtilityConfigMapper.Override fill its blank entries from stored records. Without one, it
 * builds values from the stored records for the definition alone. In both cases
 * CadConfiguration.ApplyValue merges the values into the definition's configuration list in
 * optimizer mode. Duplicate builds a new list by calling Duplicate on each configuration.
 */
using System.Collections.Generic;
using System.Linq;
using Elysium.WorkerNode;

namespace Elysium.WorkerNodeSetting.Model
{
    public class OptimizerConfigurable : IComponent
    {
        private readonly OptimizerDefinition definition;
        public OptimizerConfigurable(OptimizerDefinition definition, IList<CadConfiguration> configurationList)
        {
            this.definition = definition;
            ConfigurationList = configurationList;
        }
        public static OptimizerConfigurable Create(OptimizerDefinition definition, SettingUtilityConfigMapper configMapper, IComponent configured)
        {
            // With no configured component, the values come only from the stored records that
            // match this definition's service id.
            if (configured != null)
            {
                return CreateFromConfigured(definition, configMapper, configured);
            }
            return CreateDefault(definition, configMapper);
        }
        private static OptimizerConfigurable CreateFromConfigured(OptimizerDefinition definition, SettingUtilityConfigMapper configMapper, IComponent configuredComponent)
        {
            return new OptimizerConfigurable(
                definition,
                CadConfiguration.ApplyValue(
                    definition.ConfigurationList, CadConfiguration.Mode.Optimizer, configMapper.Override(configuredComponent).ComponentConfigurations
                )
            );
        }
        private static OptimizerConfigurable CreateDefault(OptimizerDefinition definition, SettingUtilityConfigMapper configMapper)
        {
            return new OptimizerConfigurable(
                definition,
                CadConfiguration.ApplyValue(
                    definition.ConfigurationList, CadConfiguration.Mode.Optimizer, configMapper.CreateValueAppliedConfigs(definition)
                )
            );
        }
        public string ServiceId { get { return definition.ServiceId; } }
        /// <summary>
        /// A null CadVersionId routes this component down the optimizer branch of
        /// SettingUtilityConfigMapper.Override.
        /// </summary>
        public string CadVersionId { get { return null; } }
        /// <summary>
        /// A made-up id; for example, definition id "opt" gives "cad_info_opt_".
        /// </summary>
        public string CadInfoId { get { return "cad_info_" + definition.Id + "_"; } }
        public string Label { get { return definition.DisplayName; } }
        public bool IsCustom { get { return false; } }
        public bool Enabled { get { return true; } }
        /// <summary>
        /// Settable, so a caller can replace the whole list; ComponentConfigurations returns this
        /// same list.
        /// </summary>
        public IList<CadConfiguration> ConfigurationList { get; set; }

        public IEnumerable<IComponentConfiguration> ComponentConfigurations { get { return ConfigurationList; } }

        public IEnumerable<IReadOnlyDictionary<string,string>> HelpMessages { get { return definition.HelpMessages; } }

        public bool HasHelpMessages { get { return HelpMessages.Count() > 0; } }

        public bool AllMandatoryConfigurationsConfigured
        {
            get
            {
                // True when every mandatory entry has a non-empty value. Optional entries are
                // ignored, and an empty list gives true.
                return ConfigurationList.All((c) => !c.Mandatory || !string.IsNullOrEmpty(c.Value));
            }
        }
        public OptimizerConfigurable Duplicate()
        {
            return new OptimizerConfigurable(
                definition, ConfigurationList.Select(c => c.Duplicate()).ToList()
            );
        }
    }
}
