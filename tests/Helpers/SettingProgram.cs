/*
 * Builds the setting program's controller and main view model over a temporary settings tree, with
 * each dialog replaced by a delegate that the test can set and that records a line in Messages.
 * The constructor writes the directories the program reads into the settings store. Start loads
 * the setting utility, the definition and the component store at that moment, so any extra
 * settings must be written before it is called. Dispose closes the view model if Start ran, then
 * removes the settings tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elysium.WorkerNode;
using Elysium.WorkerNode.AsfalisConfigSetting;
using Elysium.WorkerNodeSetting;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;
using Elysium.WorkerNodeSetting.ViewModel;

namespace Elysium.Tests.Helpers
{
	/// <summary>
	/// 007's main view model built the way Program.InitializeMainDialogViewModel builds it, over a
	/// filled settings stand-in, with the dialogs answered by the test and recorded.
	/// </summary>
	public sealed class SettingProgram : IDisposable
	{
		public SettingsEnvironment Settings { get; }
		public MainController Controller { get; private set; }
		public MainDialogViewModel ViewModel { get; private set; }
		public List<string> Messages { get; } = new List<string>();
		/// <summary>
		/// With the default answers, every confirmation says yes, a missing mandatory item is
		/// ignored and the component dialog reports no change.
		/// </summary>
		public Func<string, bool> Confirm { get; set; } = message => true;
		public MainDialogViewModel.ConfirmationResult MandatoryAnswer { get; set; } = MainDialogViewModel.ConfirmationResult.Ignore;
		public Func<ComponentConfigurationViewModel, bool> ConfigureComponent { get; set; } = viewModel => false;
		public Action<WorkerConfigurationViewModel> ConfigureCommon { get; set; } = viewModel => { };
		public Action<LogonUserSettingViewModel> RegisterAsService { get; set; } = viewModel => { };
		/// <summary>
		/// Stays null unless a test sets it, and is handed to the view model as it is.
		/// </summary>
		public IWindowsServiceController ServiceController { get; set; }
		public string ModuleFolder => Settings.Root.File("modules");
		/// <summary>
		/// The same path that SettingsEnvironment.WriteServiceConfig writes to.
		/// </summary>
		public string ServiceConfigPath => Path.Combine(Settings.Folder(), "ServiceConfig.xml");

		public SettingProgram(SettingsEnvironment settings = null)
		{
			// A settings object passed in becomes owned here: Dispose disposes it.
			Settings = settings ?? new SettingsEnvironment();
			Directory.CreateDirectory(ModuleFolder);
			Directory.CreateDirectory(Settings.Root.File("custom"));
			// Points at the folder of the definition file that the definition tests use, which is
			// where Start looks for the definition file name.
			Settings.Set("DefinitionDirectory", Path.GetDirectoryName(Tests.WorkerNodeLibrary.DefinitionTests.DefinitionPath));
			Settings.Set("ComponentModuleDirectory", ModuleFolder);
			Settings.Set("CustomComponentDirectory", Settings.Root.File("custom"));
			// Only the log directory goes into the WorkerNode section; the other keys use the
			// default Common section.
			Settings.Set("LogDirectory", Settings.Root.File("logs"), "WorkerNode");
		}

		public MainDialogViewModel Start(string language = "en")
		{
			// Finds the settings through ELY_SETTING_UTILITY_DIR, which the SettingsEnvironment
			// constructor set.
			var settingUtil = SettingUtilityWrapper.Load();
			var initialConfig = new InitialConfig(settingUtil);
			var definition = AsfalisConfigSetting.Load(Path.Combine(initialConfig.DefinitionFolder, AsfalisConfigSetting.XmlFileName), language);
			var store = new E3dsComponentDefinitionStore(definition);
			var logViewer = new LogViewer(Elysium.WorkerNodeSetting.Properties.Settings.Default);
			// The help callback joins the help texts with " | " after picking each one's language,
			// and the fourth callback does nothing.
			Controller = new MainController(definition, store, initialConfig,
				new SettingUtilityConfigMapper(settingUtil, store), language, logViewer,
				viewModel => ConfigureComponent(viewModel),
				messages => Messages.Add("help: " + string.Join(" | ", messages.SelectValues(language))),
				(id, name) => Messages.Add("cad info missing: " + name),
				() => { },
				message => Messages.Add("error: " + message));
			ViewModel = MainDialogViewModel.Create(Controller, "WorkerNode Setting", initialConfig, settingUtil, logViewer,
				ServiceController,
				viewModel => RegisterAsService(viewModel),
				viewModel => ConfigureCommon(viewModel),
				() => { Messages.Add("mandatory item missing"); return MandatoryAnswer; },
				() => Messages.Add("module folder missing"),
				message => { Messages.Add("confirm: " + message); return Confirm(message); },
				message => Messages.Add("info: " + message),
				message => Messages.Add("error: " + message));
			return ViewModel;
		}

		public void Dispose()
		{
			// ViewModel is null when Start never ran.
			ViewModel?.Close();
			Settings.Dispose();
		}
	}

	/// <summary>
	/// Picks each help message's text in the requested language and falls back to "en"; for "ja"
	/// with only {"en": "Help"} it yields "Help", and a message with neither key throws
	/// KeyNotFoundException. The sequence is lazy, so this happens when string.Join reads it.
	/// </summary>
	internal static class HelpMessageExtensions
	{
		public static IEnumerable<string> SelectValues(this IEnumerable<IReadOnlyDictionary<string, string>> messages, string language)
		{
			foreach (var message in messages)
			{
				yield return message.ContainsKey(language) ? message[language] : message["en"];
			}
		}
	}
}
