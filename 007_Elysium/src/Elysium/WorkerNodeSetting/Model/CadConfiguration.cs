/*
 * Pairs one configuration definition with a mode (writer, reader or optimizer) and a mutable
 * string value, and reads the key, description, mandatory flag and type straight from the
 * definition. ApplyValue builds a component's value list from the definitions, and Duplicate
 * copies a value without sharing the entry.
 */
using Elysium.WorkerNode;
using System.Collections.Generic;
using System.Linq;

namespace Elysium.WorkerNodeSetting.Model
{
    public class CadConfiguration : IComponentConfiguration
    {
        private readonly IComponentConfigurationDefinition configDefinition;
        private readonly Mode mode;

        public enum Mode
        {
            Writer, Reader, Optimizer
        }

        public string Value { get; set; }

        public string Keyword => configDefinition.Key;

        public IReadOnlyDictionary<string, string> Description => configDefinition.Description;
        public bool Mandatory => configDefinition.Mandatory;
        public ComponentConfigurationDefinitionType Type => configDefinition.ConfigType;

        public bool IsWriter => mode == Mode.Writer;
        public bool IsReader => mode == Mode.Reader;

        public CadConfiguration(IComponentConfigurationDefinition configDefinition, Mode mode)
        {
            this.configDefinition = configDefinition;
            this.mode = mode;
        }

        public CadConfiguration Duplicate()
        {
            return new CadConfiguration(configDefinition, mode)
                { Value = Value };
        }

        /// <summary>
        /// Produces one entry per definition, in definition order, taking the value from the first
        /// configured entry with the same keyword. Definitions with no configured match keep a null
        /// Value, and configured entries with no definition are dropped. Example: keys A and B with
        /// configured values for B and C give A with null and B with its value.
        /// </summary>
        public static IList<CadConfiguration> ApplyValue(
            IEnumerable<IComponentConfigurationDefinition> configDefinitions,
            Mode mode,
            IEnumerable<IComponentConfiguration> configConfigured)
        {
            return configDefinitions.Select(confDef =>
            {
                CadConfiguration cadConf = new CadConfiguration(confDef, mode);
                IComponentConfiguration configuredConfig = configConfigured.FirstOrDefault(c => c.Keyword == confDef.Key);
                if (configuredConfig != null)
                {
                    cadConf.Value = configuredConfig.Value;
                }
                return cadConf;
            }).ToList();
        }

        /// <summary>
        /// Works like ApplyValue with nothing configured, so every entry has a null Value.
        /// </summary>
        public static IList<CadConfiguration> CreateEmpty(
            IEnumerable<IComponentConfigurationDefinition> configDefinitions,
            Mode mode) =>
            configDefinitions.Select(confDef => new CadConfiguration(confDef, mode)).ToList();
    }
}
