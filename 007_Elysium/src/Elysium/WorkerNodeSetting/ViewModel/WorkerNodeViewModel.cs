/*
 * Holds the editable settings of one worker node that listens on a port: label, port, log level,
 * module and custom folders, environment variables and the set of enabled components. The
 * component list starts from a saved per-port configuration. When an adapter or optimizer is
 * enabled or configured, an editable configurable is built from the saved components and cached by
 * definition id, and Components then prefers the cached objects. Saving takes two steps: StartSave
 * snapshots the view model, and CommitSave adopts that snapshot and drops the caches. Dialogs and
 * notices are delegated to callbacks passed to Create.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elysium.WorkerNode;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    public class WorkerNodeViewModel
    {
        private const string KeyColumn = "Key";
        private const string ValueColumn = "Value";
        /// <summary>
        /// Image indices returned by StateImageIndex for a running node and a stopped node.
        /// </summary>
        private const int RunningIndex = 0;
        private const int StoppingIndex = 1;

        private readonly E3dsComponentDefinitionStore e3dsComponentStore;
        private readonly string language;
        private readonly ComponentListViewModel componentListViewModel;

        /// <summary>
        /// Editable configurables keyed by definition id. Enable and Configure fill them and
        /// CommitSave empties them, so a missing id means the saved configuration is still the
        /// source for that definition.
        /// </summary>
        private readonly Dictionary<string, AdapterConfigurable> adapterConfigurables;
        private readonly Dictionary<string, OptimizerConfigurable> optimizerConfigurables;

        private readonly WorkerNodeStatus workerNodeStatus;

        private readonly SettingUtilityConfigMapper configMapper;

        private readonly Func<ComponentConfigurationViewModel, bool> configureComponent;
        private readonly Action<IEnumerable<IReadOnlyDictionary<string, string>>> actionShowHelpMessages;
        private readonly Action<string, string> actionOnNotConfiguredMandatoryItem;
        private readonly Action actionAfterCadConfigConfigured;

        /// <summary>
        /// Last committed configuration; it seeds new configurables and supplies components that
        /// have not been edited since the last save.
        /// </summary>
        private IPerPortConfiguration savedConfig;
        /// <summary>
        /// Snapshot taken by StartSave and adopted by CommitSave, which resets it to null.
        /// </summary>
        private IPerPortConfiguration transactionalConfig;

        /// <summary>
        /// Private so that instances come only from Create or Duplicate, which supply the component
        /// list and the configurable caches.
        /// </summary>
        private WorkerNodeViewModel(
            E3dsComponentDefinitionStore e3dsComponentStore,
            IPerPortConfiguration savedConfig,
            ComponentListViewModel componentListViewModel,
            Dictionary<string, AdapterConfigurable> adapterConfigurables,
            Dictionary<string, OptimizerConfigurable> optimizerConfigurables,
            DataTable environmentVariables,
            WorkerNodeStatus workerNodeStatus,
            SettingUtilityConfigMapper configMapper,
            string language,
            Func<ComponentConfigurationViewModel, bool> configureComponent,
            Action<IEnumerable<IReadOnlyDictionary<string, string>>> actionShowHelpMessages,
            Action<string, string> actionOnNotConfiguredMandatoryItem,
            Action actionAfterCadConfigConfigured)
        {
            this.e3dsComponentStore = e3dsComponentStore;
            this.savedConfig = savedConfig;
            this.componentListViewModel = componentListViewModel;
            this.adapterConfigurables = adapterConfigurables;
            this.optimizerConfigurables = optimizerConfigurables;
            EnvironmentVariables = environmentVariables;
            this.workerNodeStatus = workerNodeStatus;
            this.configMapper = configMapper;
            this.language = language;
            this.configureComponent = configureComponent;
            this.actionShowHelpMessages = actionShowHelpMessages;
            this.actionOnNotConfiguredMandatoryItem = actionOnNotConfiguredMandatoryItem;
            this.actionAfterCadConfigConfigured = actionAfterCadConfigConfigured;
        }

        /// <summary>
        /// Builds the component list from the definitions that match the saved components, then
        /// marks each found definition's mandatory-configured column using the saved values alone,
        /// since no configurables exist yet; the scalar settings are copied in the initializer.
        /// </summary>
        public static WorkerNodeViewModel Create(
            IPerPortConfiguration perPortConfig,
            E3dsComponentDefinitionStore e3dsComponentStore,
            WorkerNodeStatus workerNodeStatus,
            SettingUtilityConfigMapper configMapper,
            string language,
            Func<ComponentConfigurationViewModel, bool> configureComponent,
            Action<IEnumerable<IReadOnlyDictionary<string, string>>> actionShowHelpMessages,
            Action<string, string> actionOnNotConfiguredMandatoryItem,
            Action actionAfterCadConfigConfigured)
        {
            var componentListViewModel = ComponentListViewModel.Create(e3dsComponentStore, e3dsComponentStore.ComponentDefinitionIds(perPortConfig.Components), perPortConfig.ModuleFolder, perPortConfig.CustomComponentFolder);

            foreach (var component in perPortConfig.Components)
            {
                var definition = e3dsComponentStore.FindByComponent(component) as E3dsComponentDefinition;
                // Components whose definition is not found as an E3dsComponentDefinition leave
                // their column unchanged.
                if (definition != null)
                {
                    componentListViewModel.UpdateAllMandatoryConfigurationsConfiguredColumn(definition.Id, AllMandatoryConfigurationsInSavedConfigAreConfigured(component, e3dsComponentStore));
                }
            }

            return new WorkerNodeViewModel(
                e3dsComponentStore,
                perPortConfig,
                componentListViewModel,
                new Dictionary<string, AdapterConfigurable>(),
                new Dictionary<string, OptimizerConfigurable>(),
                EnvironmentVariableTable(perPortConfig.EnvironmentVariables),
                workerNodeStatus,
                configMapper,
                language,
                configureComponent,
                actionShowHelpMessages,
                actionOnNotConfiguredMandatoryItem,
                actionAfterCadConfigConfigured)
            {
                CustomFolder = perPortConfig.CustomComponentFolder,
                Label = perPortConfig.Label,
                ListenPort = perPortConfig.ListenPort,
                LogLevel = perPortConfig.LogLevel,
                ModuleFolder = perPortConfig.ModuleFolder
            };
        }

        /// <summary>
        /// Produces a Key/Value table with one row per pair; an empty dictionary still yields both
        /// columns, so the grid can add rows.
        /// </summary>
        private static DataTable EnvironmentVariableTable(IReadOnlyDictionary<string, string> dic)
        {
            var table = new DataTable();
            table.Columns.Add(KeyColumn);
            table.Columns.Add(ValueColumn);
            foreach (var pair in dic)
            {
                table.Rows.Add(new object[] { pair.Key, pair.Value });
            }

            return table;
        }

        /// <summary>
        /// A mandatory key fails only when the component has a configuration with that keyword
        /// whose value is null or empty; a mandatory key the component lacks entirely is not
        /// caught. Example: mandatory A and B, configurations A="x" and B="" gives empty keys {B},
        /// so the result is false.
        /// </summary>
        private static bool AllMandatoryConfigurationsInSavedConfigAreConfigured(IComponent component, E3dsComponentDefinitionStore store)
        {
            var definition = store.FindByComponent(component) as E3dsComponentDefinition;

            // An unknown definition or a null component counts as configured, so it never blocks
            // the overall check.
            if (definition == null || component == null)
            {
                return true;
            }

            var mandatoryConfigKeys = definition.ConfigurationList.Where(def => def.Mandatory).Select(def => def.Key);
            var emptyConfigKeys = component.ComponentConfigurations.Where(config => string.IsNullOrEmpty(config.Value)).Select(config => config.Keyword);

            return !mandatoryConfigKeys.Any(key => emptyConfigKeys.Contains(key));
        }

        /// <summary>
        /// True when every entry in Components passes, and also true for an empty list. Each entry
        /// is checked against the type it actually has: cached adapter parts and optimizers report
        /// their own state, and saved components are checked against their definitions.
        /// </summary>
        public bool AreAllMandatoryConfigurationsConfigured => Components.All(component =>
        {
            if (component is AdapterConfigurable.AdapterConfigurableComponent adapter)
            {
                return adapter.AllMandatoryConfigurationsConfigured;
            }

            if (component is OptimizerConfigurable optimizer)
            {
                return optimizer.AllMandatoryConfigurationsConfigured;
            }

            if (component is IComponent cadComponent)
            {
                return AllMandatoryConfigurationsInSavedConfigAreConfigured(cadComponent, e3dsComponentStore);
            }

            // Anything else, such as a custom definition, has nothing mandatory to check.
            return true;
        });

        public string CustomFolder { get; set; }

        public DataView DisabledView => componentListViewModel.DisabledView;

        public DataView EnabledView => componentListViewModel.EnabledView;

        public DataTable EnvironmentVariables { get; private set; }
        public string Guid => savedConfig.Guid;
        /// <summary>
        /// A node with no enabled components is treated as new.
        /// </summary>
        public bool Initial => !componentListViewModel.EnabledComponents.Any();

        public string Label { get; set; }

        public int ListenPort { get; set; }

        public string LogLevel { get; set; }

        public string ModuleFolder { get; set; }

        public int StateImageIndex => workerNodeStatus.IsRunning ? RunningIndex : StoppingIndex;

        /// <summary>
        /// Port 0 shows only the node resource text; for example, port 5000 gives the resource
        /// followed by " - 5000".
        /// </summary>
        public string Text => ListenPort != 0 ? $"{Resources.Node} - {ListenPort}" : Resources.Node;

        /// <summary>
        /// Flattens the enabled definitions into components. An adapter yields its cached
        /// configurable's parts, or else the saved components it matches. An optimizer yields its
        /// cached configurable, or else the saved components with its service id. Any other
        /// definition is cast to CustomDefinition, and nulls from a failed cast are filtered out. A
        /// new list is built on each read.
        /// </summary>
        public IEnumerable<IComponent> Components => componentListViewModel
            .EnabledComponents.SelectMany(cDef =>
            {
                if (cDef is AdapterDefinition adapterDef)
                {
                    if (adapterConfigurables.TryGetValue(adapterDef.Id, out var adapterConfigurable))
                    {
                        return adapterConfigurable.Components;
                    }

                    return savedConfig.Components.Where(c => adapterDef.Match(c));
                }

                if (cDef is OptimizerDefinition optimizerDef)
                {
                    if (optimizerConfigurables.TryGetValue(optimizerDef.Id, out var optimizeconfigurable))
                    {
                        return new List<IComponent> { optimizeconfigurable };
                    }

                    return savedConfig.Components.Where(c => c.ServiceId == optimizerDef.ServiceId);
                }

                var customDef = cDef as CustomDefinition;
                return new List<IComponent> { customDef };
            }).Where(c => c != null).ToList();

        /// <summary>
        /// Rows with an empty key or value are dropped. If duplicate keys remain, ToDictionary
        /// throws ArgumentException.
        /// </summary>
        public IReadOnlyDictionary<string, string> EnvironmentVariablesDic => EnvironmentVariables.Rows.Cast<DataRow>()
            .Where(row => !string.IsNullOrEmpty(row[KeyColumn] as string) && !string.IsNullOrEmpty(row[ValueColumn] as string))
            .ToDictionary(row => row[KeyColumn] as string, row => row[ValueColumn] as string);

        /// <summary>
        /// True only when exactly one id is selected, its definition exists and it has
        /// configurables.
        /// </summary>
        public bool CadInfoEditable(IEnumerable<string> componentDefinitionIdList)
        {
            if (componentDefinitionIdList.Count() != 1)
            {
                return false;
            }

            var componentDefinitionId = componentDefinitionIdList.First();
            var componentDefinition = e3dsComponentStore.FindByDefinitionId(componentDefinitionId);
            if (componentDefinition == null)
            {
                return false;
            }

            return componentDefinition.HasConfigurables;
        }

        /// <summary>
        /// Returns false when the definition has nothing to configure or is neither an adapter nor
        /// an optimizer; otherwise the result comes from the configuration dialog.
        /// </summary>
        public bool Configure(string componentDefinitionId)
        {
            var definition = componentListViewModel.FindById(componentDefinitionId);
            if (!definition.HasConfigurables)
            {
                return false;
            }

            if (definition is AdapterDefinition adapterDefinition)
            {
                return Configure(adapterDefinition);
            }

            if (definition is OptimizerDefinition optimizerDefinition)
            {
                return Configure(optimizerDefinition);
            }

            return false;
        }

        /// <summary>
        /// Reuses the cached configurable or builds one from the saved configuration, then opens
        /// the dialog through the callback. Only a confirmed dialog refreshes the column and caches
        /// a newly built configurable, so after a cancel on a fresh one the next attempt rebuilds
        /// it from the saved data.
        /// </summary>
        private bool Configure(AdapterDefinition definition)
        {
            if (!adapterConfigurables.TryGetValue(definition.Id, out var adapterConfigurable))
            {
                adapterConfigurable = CreateConfigurable(definition);
            }

            var isOk = configureComponent(new AdapterConfigurationViewModel(adapterConfigurable, language));
            if (isOk)
            {
                actionAfterCadConfigConfigured();
                componentListViewModel.UpdateAllMandatoryConfigurationsConfiguredColumn(definition.Id, adapterConfigurable.AllMandatoryConfigurationsConfigured);
            }

            if (isOk && !adapterConfigurables.ContainsKey(definition.Id))
            {
                adapterConfigurables.Add(definition.Id, adapterConfigurable);
            }

            return isOk;
        }

        /// <summary>
        /// Works the same way as the adapter overload, using the optimizer cache.
        /// </summary>
        private bool Configure(OptimizerDefinition definition)
        {
            if (!optimizerConfigurables.TryGetValue(definition.Id, out var optimizerConfigurable))
            {
                optimizerConfigurable = CreateConfigurable(definition);
            }

            var isOk = configureComponent(new OptimizerConfigurationViewModel(optimizerConfigurable, language));
            if (isOk)
            {
                actionAfterCadConfigConfigured();
                componentListViewModel.UpdateAllMandatoryConfigurationsConfiguredColumn(definition.Id, optimizerConfigurable.AllMandatoryConfigurationsConfigured);
            }

            if (isOk && !optimizerConfigurables.ContainsKey(definition.Id))
            {
                optimizerConfigurables.Add(definition.Id, optimizerConfigurable);
            }

            return isOk;
        }

        public void Disable(string componentDefinitionId)
        {
            componentListViewModel.Disable(componentDefinitionId);
        }

        /// <summary>
        /// Help messages are shown before the kind-specific step, which may raise a second notice
        /// about unconfigured mandatory items.
        /// </summary>
        public void Enable(string componentDefinitionId)
        {
            var definition = componentListViewModel.Enable(componentDefinitionId);
            if (definition.HasHelpMessages)
            {
                actionShowHelpMessages(definition.HelpMessages);
            }

            if (definition is AdapterDefinition adapterDefinition)
            {
                Enable(adapterDefinition);
                return;
            }

            if (definition is OptimizerDefinition optimizerDefinition)
            {
                Enable(optimizerDefinition);
            }
        }

        /// <summary>
        /// Unlike Configure, this caches the new configurable at once, so Components reflects it
        /// straight away. The caller is then told if mandatory items are still empty.
        /// </summary>
        private void Enable(AdapterDefinition definition)
        {
            if (!adapterConfigurables.TryGetValue(definition.Id, out var adapterConfigurable))
            {
                adapterConfigurable = CreateConfigurable(definition);
                adapterConfigurables.Add(definition.Id, adapterConfigurable);
            }

            componentListViewModel.UpdateAllMandatoryConfigurationsConfiguredColumn(definition.Id, adapterConfigurable.AllMandatoryConfigurationsConfigured);
            if (!adapterConfigurable.AllMandatoryConfigurationsConfigured)
            {
                actionOnNotConfiguredMandatoryItem(definition.Id, definition.DisplayName);
            }
        }

        /// <summary>
        /// Same steps as the adapter overload, using the optimizer cache.
        /// </summary>
        private void Enable(OptimizerDefinition definition)
        {
            if (!optimizerConfigurables.TryGetValue(definition.Id, out var optimizerConfigurable))
            {
                optimizerConfigurable = CreateConfigurable(definition);
                optimizerConfigurables.Add(definition.Id, optimizerConfigurable);
            }

            componentListViewModel.UpdateAllMandatoryConfigurationsConfiguredColumn(definition.Id, optimizerConfigurable.AllMandatoryConfigurationsConfigured);
            if (!optimizerConfigurable.AllMandatoryConfigurationsConfigured)
            {
                actionOnNotConfiguredMandatoryItem(definition.Id, definition.DisplayName);
            }
        }

        /// <summary>
        /// Picks, from the saved components matched by the definition, the first whose ServiceId
        /// equals the writer id and the first equal to the reader id. Either one may be null when
        /// the saved configuration lacks that side.
        /// </summary>
        private AdapterConfigurable CreateConfigurable(AdapterDefinition definition)
        {
            var matchedComponents = savedConfig.Components.Where(definition.Match);
            var writer = matchedComponents.FirstOrDefault(c => c.ServiceId == definition.WriterServiceId);
            var reader = matchedComponents.FirstOrDefault(c => c.ServiceId == definition.ReaderServiceId);
            return AdapterConfigurable.Create(definition, configMapper, writer, reader);
        }

        /// <summary>
        /// The saved component is matched by comparing its ServiceId with the definition's Id.
        /// </summary>
        private OptimizerConfigurable CreateConfigurable(OptimizerDefinition definition)
        {
            var component = savedConfig.Components.FirstOrDefault(c => c.ServiceId == definition.Id);
            return OptimizerConfigurable.Create(definition, configMapper, component);
        }

        /// <summary>
        /// Builds a sibling node on the communication's port with an empty saved configuration. For
        /// each enabled adapter and optimizer it duplicates the cached configurable, or builds one
        /// from this node's saved configuration, so the copy keeps the current values even without
        /// a saved base. It also copies the environment table and creates a separate status
        /// checker.
        /// </summary>
        public WorkerNodeViewModel Duplicate(ICommunication communication)
        {
            var duplicatedAdapterConfigurables = componentListViewModel
                .EnabledComponents.Select(cDef => cDef as AdapterDefinition).Where(cDef => cDef != null)
                .Select(adapterDef =>
                {
                    if (adapterConfigurables.TryGetValue(adapterDef.Id, out var adapterConfigurable))
                    {
                        return Tuple.Create(adapterDef.Id, adapterConfigurable.Duplicate());
                    }

                    return Tuple.Create(adapterDef.Id, CreateConfigurable(adapterDef));
                })
                .ToDictionary(pair => pair.Item1, pair => pair.Item2);
            var duplicatedOptimizerConfigurables = componentListViewModel
                .EnabledComponents.Select(cDef => cDef as OptimizerDefinition).Where(cDef => cDef != null)
                .Select(optimizerDef =>
                {
                    if (optimizerConfigurables.TryGetValue(optimizerDef.Id, out var optimizerConfigurable))
                    {
                        return Tuple.Create(optimizerDef.Id, optimizerConfigurable.Duplicate());
                    }

                    return Tuple.Create(optimizerDef.Id, CreateConfigurable(optimizerDef));
                })
                .ToDictionary(pair => pair.Item1, pair => pair.Item2);
            return new WorkerNodeViewModel(
                e3dsComponentStore,
                PerPortConfiguration.CreateEmpty(communication.Port),
                componentListViewModel.Duplicate(ModuleFolder, CustomFolder),
                duplicatedAdapterConfigurables,
                duplicatedOptimizerConfigurables,
                EnvironmentVariables.Copy(),
                new WorkerNodeStatus(new StatusChecker(communication)),
                configMapper,
                language,
                configureComponent,
                actionShowHelpMessages,
                actionOnNotConfiguredMandatoryItem,
                actionAfterCadConfigConfigured)
            {
                ListenPort = communication.Port,
                CustomFolder = CustomFolder,
                Label = Label,
                LogLevel = LogLevel,
                ModuleFolder = ModuleFolder
            };
        }

        /// <summary>
        /// Rebinds status checking to the given communication base on the current ListenPort, so a
        /// changed port takes effect.
        /// </summary>
        public void Reset(ICommunicationBase communicationBase)
        {
            workerNodeStatus.Reset(new Communication(communicationBase, ListenPort));
        }

        public void Reload()
        {
            componentListViewModel.Reload(ModuleFolder, CustomFolder);
        }

        /// <summary>
        /// The snapshot is kept so that CommitSave can adopt exactly what was handed out for
        /// persisting.
        /// </summary>
        public IPerPortConfiguration StartSave()
        {
            transactionalConfig = PerPortConfiguration.Copy(this);
            return transactionalConfig;
        }

        /// <summary>
        /// Expects a preceding StartSave and adopts whatever snapshot it left. The caches are
        /// cleared so that later reads and new configurables come from the newly saved
        /// configuration.
        /// </summary>
        public void CommitSave()
        {
            savedConfig = transactionalConfig;
            transactionalConfig = null;
            adapterConfigurables.Clear();
            optimizerConfigurables.Clear();
        }

        public void ShowAll()
        {
            componentListViewModel.ShowAll();
        }

        public void ShowOnlyInstalledComponents()
        {
            componentListViewModel.ShowOnlyInstalledComponents();
        }

        public IWorkerNodeStatus WorkerNodeStatus => workerNodeStatus;

        public void StartStatusCheck()
        {
            workerNodeStatus.StartStatusCheck();
        }

        public void StopStatusCheck()
        {
            workerNodeStatus.StopStatusCheck();
        }
    }
}
