/*
 * Loads, creates, imports and saves the worker service configuration XML in the config folder, and
 * turns it into view models: one per port configuration, plus one for the shared worker
 * configuration. The workerConfiguration field holds the last loaded, defaulted or saved worker
 * configuration. Every Communication built for a node takes a communication base created from that
 * field, so the field should be set before nodes are created, as InitializeByApplicationDefault
 * does before calling CreateNewNode. On Save, each node's configuration is collected and written
 * through Builder, and then the nodes are committed and reset.
 */
using Elysium.WorkerNode;
using Elysium.WorkerNode.AsfalisConfigSetting;
using Elysium.WorkerNode.ServiceConfig;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;
using Elysium.WorkerNodeSetting.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static Elysium.WorkerNodeSetting.ViewModel.WorkerConfigurationViewModel;
using static Elysium.WorkerNodeSetting.ViewModel.WorkerNodeViewModel;
using PerPortConfiguration = Elysium.WorkerNodeSetting.Model.PerPortConfiguration;
using WorkerConfiguration = Elysium.WorkerNodeSetting.Model.WorkerConfiguration;

namespace Elysium.WorkerNodeSetting
{
    public class MainController
	{
		/// <summary>
		/// Port of the single node created when no usable service config exists.
		/// </summary>
		public static readonly int DefaultListenPort = 43001;

		/// <summary>
		/// Replaced by Initialize, the private Save and InitializeByApplicationDefault. It is read
		/// whenever a communication base is built and by DriveMountable.
		/// </summary>
		private IWorkerConfiguration workerConfiguration;

		private readonly AsfalisConfigSetting definition;
		private readonly InitialConfig initialConfig;
		private readonly SettingUtilityConfigMapper configMapper;
		private readonly string language;
		private readonly ILogViewer logViewer;
		private readonly Func<ComponentConfigurationViewModel, bool> configureComponent;
		private readonly Action<IEnumerable<IReadOnlyDictionary<string, string>>> actionShowHelpMessages;
		private readonly Action<string, string> actionOnNotConfiguredMandatoryItem;
		private readonly Action actionAfterCadConfigConfigured;
		private readonly E3dsComponentDefinitionStore e3dsComponentDefinitionStore;
		private readonly Action<string> showError;

		/// <summary>
		/// A new base is created on each read, so nodes reset or built after a Save use the newly
		/// saved worker configuration.
		/// </summary>
		private ICommunicationBase CurrentCommunicationBase => CommunicationBase.Create(workerConfiguration);
		private string ServiceConfigXmlPath => Path.Combine(initialConfig.ConfigFolder, Parser.XmlFileName);

		public MainController(AsfalisConfigSetting definition,
			E3dsComponentDefinitionStore e3dsComponentDefinitionStore,
			InitialConfig initialConfig,
			SettingUtilityConfigMapper configMapper,
			string language,
			ILogViewer logViewer,
			Func<ComponentConfigurationViewModel, bool> configureComponent,
			Action<IEnumerable<IReadOnlyDictionary<string, string>>> actionShowHelpMessages,
			Action<string, string> actionOnNotConfiguredMandatoryItem,
			Action actionAfterCadConfigConfigured,
			Action<string> showError)
		{
			this.definition = definition;
			this.e3dsComponentDefinitionStore = e3dsComponentDefinitionStore;
			this.initialConfig = initialConfig;
			this.configMapper = configMapper;
			this.language = language;
			this.logViewer = logViewer;
			this.configureComponent = configureComponent;
			this.actionShowHelpMessages = actionShowHelpMessages;
			this.actionOnNotConfiguredMandatoryItem = actionOnNotConfiguredMandatoryItem;
			this.actionAfterCadConfigConfigured = actionAfterCadConfigConfigured;
			this.showError = showError;
		}

		/// <summary>
		/// A missing file silently yields defaults. A file that fails to parse also yields
		/// defaults, but with the exception message in errorMessage so the caller can report it.
		/// The unparsable file stays on disk until a later Save overwrites it.
		/// </summary>
		public Tuple<List<WorkerNodeViewModel>, WorkerConfigurationViewModel> Initialize(out string errorMessage)
		{
			errorMessage = "";
			if (!File.Exists(ServiceConfigXmlPath))
			{
				return InitializeByApplicationDefault();
			}

			Parser parser;
			try
			{
				parser = Parser.Parse(ServiceConfigXmlPath);
			}
			catch(Exception e)
			{
				errorMessage = e.Message;
				return InitializeByApplicationDefault();
			}
			var perPortConfigurations = parser.PerPortConfigurations;
			// Assigned before the node view models are built, because each node's Communication
			// takes CurrentCommunicationBase, which is derived from this field.
			workerConfiguration = parser.WorkerConfiguration;
			return Tuple.Create(
				perPortConfigurations.Select(pp => Create(pp,
							e3dsComponentDefinitionStore,
							new WorkerNodeStatus(new StatusChecker(new Communication(CurrentCommunicationBase, pp.ListenPort))),
							configMapper,
							language,
							configureComponent,
							actionShowHelpMessages,
							actionOnNotConfiguredMandatoryItem,
							actionAfterCadConfigConfigured)).ToList(),
					Create(workerConfiguration, logViewer.Path));
		}

		/// <summary>
		/// The module and custom component folders are passed only if they exist on disk; otherwise
		/// empty strings are passed.
		/// </summary>
		public WorkerNodeViewModel CreateNewNode(int listenPort)
		{
			return Create(
					PerPortConfiguration.CreateBlank(listenPort,
							Directory.Exists(initialConfig.ModuleFolder) ? initialConfig.ModuleFolder : "",
							Directory.Exists(initialConfig.CustomComponentFolder) ? initialConfig.CustomComponentFolder : ""),
					e3dsComponentDefinitionStore,
					new WorkerNodeStatus(new StatusChecker(new Communication(CurrentCommunicationBase, listenPort))),
					configMapper,
					language,
					configureComponent,
					actionShowHelpMessages,
					actionOnNotConfiguredMandatoryItem,
					actionAfterCadConfigConfigured);
		}

		internal WorkerNodeViewModel DuplicateFrom(WorkerNodeViewModel src, int listenPort)
		{
			// The copy gets its own Communication on the new port.
			return src.Duplicate(new Communication(CurrentCommunicationBase, listenPort));
		}

		/// <summary>
		/// Both failure paths return a tuple of two nulls. A file that is not a service config sets
		/// a resource message, which is shown through showError unless skipInvokingInvalid is true.
		/// A parse failure only sets errorMessage and is never shown here. On success, the imported
		/// configuration is saved at once and replaces the current service config file.
		/// </summary>
		public Tuple<List<WorkerNodeViewModel>, WorkerConfigurationViewModel> Import(
		    string serviceConfigXmlPath,
			bool skipInvokingInvalid,
			out string errorMessage)
		{
		    errorMessage = "";
		    if (!Parser.IsServiceConfigXml(serviceConfigXmlPath))
		    {
		        errorMessage = Resources.ImportInvalidFile;
		        if (!skipInvokingInvalid)
		        {
		            showError(errorMessage);
		        }

		        return Tuple.Create((List<WorkerNodeViewModel>)null, (WorkerConfigurationViewModel)null);
		    }

		    Parser parser;
		    try
		    {
		        parser = Parser.Parse(serviceConfigXmlPath);
		    }
		    catch (Exception e)
		    {
		        errorMessage = e.Message;
		        return Tuple.Create((List<WorkerNodeViewModel>)null, (WorkerConfigurationViewModel)null);
		    }

		    // The imported module and custom component folders are replaced with this
		    // installation's folders. Because this is a lazy query, OverrideFolders runs again on
		    // each enumeration.
		    var updatedFolderPPs = parser.PerPortConfigurations.Select(pp =>
			      PerPortConfiguration.OverrideFolders(pp, initialConfig.ModuleFolder, initialConfig.CustomComponentFolder));
		    // The license file is likewise taken from this installation, not from the imported
		    // file.
		    var updatedFolderConfig = WorkerConfiguration.CreateFromConfig(parser.WorkerConfiguration, initialConfig.LicenseFile);
		    Save(updatedFolderPPs, updatedFolderConfig);

		    return Tuple.Create(
		        updatedFolderPPs.Select(pp => Create(pp,
		                    e3dsComponentDefinitionStore,
		                    new WorkerNodeStatus(new StatusChecker(new Communication(CurrentCommunicationBase, pp.ListenPort))),
		                    configMapper,
		                    language,
		                    configureComponent,
		                    actionShowHelpMessages,
		                    actionOnNotConfiguredMandatoryItem,
		                    actionAfterCadConfigConfigured)).ToList(),
		        Create(updatedFolderConfig, logViewer.Path));
		}

		/// <summary>
		/// Each node's configuration is collected through StartSave and written first. CommitSave
		/// runs only after the write, so an exception from the write leaves every node uncommitted.
		/// After that, all nodes are reset in parallel, each with a base built from the
		/// configuration just saved, and the call blocks until every reset finishes.
		/// </summary>
		public void Save(IEnumerable<WorkerNodeViewModel> workerNodeList, WorkerConfigurationViewModel workerConfigurationViewModel)
		{
			Save(workerNodeList.Select(w => w.StartSave()), WorkerConfiguration.Create(workerConfigurationViewModel));
			foreach (var workerNode in workerNodeList)
			{
				workerNode.CommitSave();
			}

			Task.WhenAll(workerNodeList.Select(w =>
			{
				return Task.Factory.StartNew(() =>
				{
					w.Reset(CurrentCommunicationBase);
				});
			})).Wait();
		}

		/// <summary>
		/// Yields false when Mountable has no value.
		/// </summary>
		public bool DriveMountable => new DriveMountSettingAdapter(workerConfiguration)?.Mountable ?? false;

		private void Save(
			IEnumerable<IPerPortConfiguration> perPortConfigurations, 
			IWorkerConfiguration workerConfiguration)
		{
			// The built document overwrites the service config file, and the field is updated only
			// after that write returns.
			var builder = new Builder(perPortConfigurations, workerConfiguration, definition.VersionProperty);
			builder.Build().Save(ServiceConfigXmlPath);
			this.workerConfiguration = workerConfiguration;
		}

		private Tuple<List<WorkerNodeViewModel>, WorkerConfigurationViewModel> InitializeByApplicationDefault()
		{
			// Set first so that CreateNewNode below builds its communication from this default
			// configuration.
			workerConfiguration = WorkerConfiguration.CreateApplicationDefault(initialConfig.LicenseFile);

			return Tuple.Create(new List<WorkerNodeViewModel> {
					CreateNewNode(DefaultListenPort) },
				Create(workerConfiguration, logViewer.Path));
		}
	}
}
