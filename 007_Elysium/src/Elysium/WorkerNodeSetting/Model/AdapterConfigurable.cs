/*
 * Holds the editable settings of one CAD adapter, which may have a writer side, a reader side,
 * both or neither. Create builds one AdapterConfigurableComponent for each service the
 * AdapterDefinition declares. It fills that component's values from a previously configured
 * IComponent passed through the config mapper or, when none is given, from the mapper's defaults.
 * The outer class then merges the two sides, treating a missing side as neutral for enablement,
 * mandatory-value checks and configuration lists. Duplicate copies both components deeply, so an
 * edited copy can be thrown away without touching the original.
 */
using Elysium.WorkerNode;
using Elysium.WorkerNode.AsfalisConfigSetting;
using System.Collections.Generic;
using System.Linq;

namespace Elysium.WorkerNodeSetting.Model
{
    public class AdapterConfigurable
    {
        private readonly AdapterDefinition definition;
        /// <summary>
        /// Either component is null when the definition has no service for that side, and every
        /// member below checks for that before use.
        /// </summary>
        private readonly AdapterConfigurableComponent writerConfigurable;
        private readonly AdapterConfigurableComponent readerConfigurable;

        public AdapterConfigurable(
            AdapterDefinition definition,
            AdapterConfigurableComponent writerConfigurable,
            AdapterConfigurableComponent readerConfigurable)
        {
            this.definition = definition;
            this.writerConfigurable = writerConfigurable;
            this.readerConfigurable = readerConfigurable;
        }

        public static AdapterConfigurable Create(
            AdapterDefinition definition,
            SettingUtilityConfigMapper configMapper,
            IComponent writerConfigured,
            IComponent readerConfigured)
        {
            return new AdapterConfigurable(
                definition,
                CreateConfigurableComponent(definition, definition.WriterService, configMapper, writerConfigured),
                CreateConfigurableComponent(definition, definition.ReaderService, configMapper, readerConfigured));
        }

        /// <summary>
        /// Returns null for a side whose service is absent, so the outer object records that side
        /// as missing rather than as an empty component.
        /// </summary>
        private static AdapterConfigurableComponent CreateConfigurableComponent(
            AdapterDefinition adapter,
            ServiceDefinition service,
            SettingUtilityConfigMapper configMapper,
            IComponent configured)
        {
            if (service == null)
            {
                return null;
            }
            return AdapterConfigurableComponent.Create(service, adapter, configMapper, configured);
        }

        public bool WriterSupported => definition.WriterSupported;

        public bool ReaderSupported => definition.ReaderSupported;

        /// <summary>
        /// A missing writer reads as in use (true), and assigning to it has no effect, so a view
        /// can bind this without first checking WriterSupported.
        /// </summary>
        public bool UseWriter
        {
            get => writerConfigurable == null || writerConfigurable.Enabled;
            set
            {
                if (writerConfigurable != null) writerConfigurable.Enabled = value;
            }
        }

        public bool UseReader
        {
            get => readerConfigurable == null || readerConfigurable.Enabled;
            set
            {
                if (readerConfigurable != null) readerConfigurable.Enabled = value;
            }
        }

        public IEnumerable<IReadOnlyDictionary<string, string>> HelpMessages => definition.HelpMessages;

        /// <summary>
        /// Counts the whole sequence on every read; for a definition whose CAD info is null the
        /// sequence is empty, which gives false.
        /// </summary>
        public bool HasHelpMessages => HelpMessages.Count() > 0;

        /// <summary>
        /// A missing side counts as satisfied, so an adapter with neither component reports true.
        /// </summary>
        public bool AllMandatoryConfigurationsConfigured =>
            (writerConfigurable == null || writerConfigurable.AllMandatoryConfigurationsConfigured) &&
            (readerConfigurable == null || readerConfigurable.AllMandatoryConfigurationsConfigured);

        public IList<CadConfiguration> ConfigurationList
        {
            get
            {
                // Walks the definition's configuration keys in order and yields the reader's entry
                // for each key, then the writer's, dropping whichever side lacks that key.
                // Example: keys A and B, a reader holding A and a writer holding A and B give
                // [reader A, writer A, writer B]. Entries whose keyword is not among the
                // definition's keys are left out. This is a new list, whereas the single-side
                // branches below return the component's own list, so adding or removing items
                // there changes the component; the entries themselves are shared in every branch.
                if (readerConfigurable != null && writerConfigurable != null)
                {
                    return
                        definition.ConfigurationList.SelectMany(confDef =>
                        {
                            CadConfiguration readerConfiguration =
                                readerConfigurable.ConfigurationList.FirstOrDefault(conf => conf.Keyword == confDef.Key);
                            CadConfiguration writerConfiguration =
                                writerConfigurable.ConfigurationList.FirstOrDefault(conf => conf.Keyword == confDef.Key);

                            return new List<CadConfiguration>() { readerConfiguration, writerConfiguration }
                                .Where(c => c != null);
                        }).ToList();
                }
                if (readerConfigurable != null)
                {
                    return readerConfigurable.ConfigurationList;
                }
                if (writerConfigurable != null)
                {
                    return writerConfigurable.ConfigurationList;
                }
                return new List<CadConfiguration>();
            }
        }

        public IEnumerable<IComponent> Components
        {
            get
            {
                if (readerConfigurable != null && writerConfigurable != null)
                {
                    // Here the writer comes before the reader, the reverse of the per-key order
                    // used in ConfigurationList.
                    return new List<IComponent>() { writerConfigurable, readerConfigurable };
                }
                if (readerConfigurable != null)
                {
                    return new List<IComponent>() { readerConfigurable };
                }
                if (writerConfigurable != null)
                {
                    return new List<IComponent>() { writerConfigurable };
                }
                return Enumerable.Empty<IComponent>();
            }
        }

        /// <summary>
        /// The definition is shared, each present component is copied together with its
        /// configuration entries, and a missing side stays null.
        /// </summary>
        public AdapterConfigurable Duplicate()
        {
            return new AdapterConfigurable(
                definition,
                writerConfigurable?.Duplicate(),
                readerConfigurable?.Duplicate());
        }

        /// <summary>
        /// One side of the adapter, exposed through IComponent with a service id, a CAD version and
        /// its list of configuration values.
        /// </summary>
        public class AdapterConfigurableComponent : IComponent
        {
            private readonly ServiceDefinition adapterService;
            private readonly AdapterDefinition adapterDefinition;

            public AdapterConfigurableComponent(
                ServiceDefinition adapterService,
                AdapterDefinition adapterDefinition,
                IList<CadConfiguration> configurationList,
                bool enabled)
            {
                this.adapterService = adapterService;
                this.adapterDefinition = adapterDefinition;
                ConfigurationList = configurationList;
                Enabled = enabled;
            }

            public static AdapterConfigurableComponent Create(
                ServiceDefinition adapterService,
                AdapterDefinition adapterDefinition,
                SettingUtilityConfigMapper configMapper,
                IComponent configured)
            {
                // A previously configured component keeps its values and its Enabled flag; without
                // one, default values are used and the side starts enabled.
                if (configured != null)
                {
                    return CreateFromConfigured(adapterService, adapterDefinition, configMapper, configured);
                }
                else
                {
                    return CreateDefault(adapterService, adapterDefinition, configMapper);
                }
            }

            private static AdapterConfigurableComponent CreateFromConfigured(
                ServiceDefinition adapterService,
                AdapterDefinition adapterDefinition,
                SettingUtilityConfigMapper configMapper,
                IComponent configuredComponent)
            {
                // Values come from the configured component after the mapper's Override and are
                // matched by keyword onto the service's configuration definitions. The mode is
                // Writer for a writer service and Reader otherwise, so Optimizer is never chosen
                // here.
                return new AdapterConfigurableComponent(
                    adapterService,
                    adapterDefinition,
                    CadConfiguration.ApplyValue(
                        adapterService.CadConfigurationList,
                        adapterService.IsWriter ? Model.CadConfiguration.Mode.Writer : Model.CadConfiguration.Mode.Reader,
                        configMapper.Override(configuredComponent).ComponentConfigurations),
                    configuredComponent.Enabled);
            }

            private static AdapterConfigurableComponent CreateDefault(
                ServiceDefinition adapterService,
                AdapterDefinition adapterDefinition,
                SettingUtilityConfigMapper configMapper)
            {
                // Same shape as CreateFromConfigured, but the values come from the mapper's
                // defaults for this adapter and side.
                return new AdapterConfigurableComponent(
                    adapterService,
                    adapterDefinition,
                    CadConfiguration.ApplyValue(
                        adapterService.CadConfigurationList,
                        adapterService.IsWriter ? Model.CadConfiguration.Mode.Writer : Model.CadConfiguration.Mode.Reader,
                        configMapper.CreateValueAppliedConfigs(adapterDefinition, adapterService.IsWriter)),
                    true);
            }

            public string ServiceId => adapterService.Id;
            public string Label => adapterService.Label;
            /// <summary>
            /// Example: a service id of w1 and a CAD version id of v2 give cad_info_w1_v2.
            /// </summary>
            public string CadInfoId => "cad_info_" + ServiceId + "_" + adapterDefinition.CadVersionId;
            public string CadVersionId => adapterDefinition.CadVersionId;
            public bool IsCustom => false;
            public bool Enabled { get; set; }
            public IList<CadConfiguration> ConfigurationList { get; private set; }
            public IEnumerable<IComponentConfiguration> ComponentConfigurations => ConfigurationList;

            /// <summary>
            /// True when every mandatory entry has a non-empty value; optional entries are never
            /// checked, and an empty list gives true.
            /// </summary>
            public bool AllMandatoryConfigurationsConfigured =>
                ConfigurationList.All(c => !c.Mandatory || !string.IsNullOrEmpty(c.Value));

            /// <summary>
            /// Copies each configuration entry, so editing values on the copy leaves this component
            /// unchanged; the service and adapter definitions stay shared.
            /// </summary>
            public AdapterConfigurable.AdapterConfigurableComponent Duplicate()
            {
                return new AdapterConfigurable.AdapterConfigurableComponent(
                    adapterService,
                    adapterDefinition,
                    ConfigurationList.Select(c => c.Duplicate()).ToList(),
                    Enabled);
            }
        }
    }
}
