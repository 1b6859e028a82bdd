/*
 * Entry point of the setting tool. It loads the setting utility and resolves the folders, showing
 * a message box and exiting if either fails. It then upgrades user settings once, applies the
 * configured UI language, builds the main dialog and its view model, and runs the message loop.
 * The wiring links MainController and the view model to dialog callbacks that open modal WPF
 * windows for component, common and logon-user settings, and to message boxes for errors and
 * prompts.
 */
using Elysium.WorkerNode;
using Elysium.WorkerNode.AsfalisConfigSetting;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;
using Elysium.WorkerNodeSetting.View;
using Elysium.WorkerNodeSetting.ViewModel;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Elysium.WorkerNodeSetting
{
	internal static class Program
	{
		[STAThread]
		static void Main()
		{
			// Exits the process on failure, so the rest of Main can rely on a loaded utility.
			var settingUtil = InitializeSettingUtility();

			InitialConfig initialConfig = null;
			try
			{
				// The constructor creates the log folder, and directory creation can throw.
				initialConfig = new InitialConfig(settingUtil);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK);
				System.Environment.Exit(1);
			}

			var settings = Settings.Default;
			// Upgrade pulls in user settings stored by a previous version. The flag is saved so
			// the upgrade runs only once.
			if(!settings.IsUpgraded)
			{
				settings.Upgrade();
				settings.IsUpgraded = true;
				settings.Save();
			}

			var language = settingUtil.Language;
			if(!string.IsNullOrEmpty(language))
			{
				try
				{
					// useUserOverride false uses the culture's default values instead of the
					// user's customised regional settings. An unknown name keeps the current UI
					// culture.
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(language, useUserOverride: false);
				}
				catch(CultureNotFoundException)
				{
					//do nothing. Use application default
				}
			}

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// The dialog must exist before its view model is built, because the callbacks and the
			// window handle come from it.
			var mainDialog = new MainDialog(InitializeAboutDialogViewModel(initialConfig), initialConfig);
			mainDialog.BindViewModel(InitializeMainDialogViewModel(
				initialConfig, settings, settingUtil, mainDialog));
			Application.Run(mainDialog);
		}

		private static ISettingUtility InitializeSettingUtility()
		{
		    var settingUtil = SettingUtilityWrapper.Load();
		    if (!settingUtil.IsLoaded())
		    {
		        MessageBox.Show("Could not load Setting Utility.\r\nApplication cannot run.", "Error", MessageBoxButtons.OK);
		        Environment.Exit(1);
            }
		    return settingUtil;
		}

		private static AboutDialogViewModel InitializeAboutDialogViewModel(InitialConfig initialConfig)
		{
		    return new AboutDialogViewModel(
		        "Elysium " + ProductInfo.ProductFamilyName() + " " + ProductInfo.Name() + " " + ProductInfo.ExVersion(),
		        Assembly.GetExecutingAssembly().GetName().Version.ToString(),
		        ProductInfo.CopyrightText(),
			    initialConfig.ThirdPartyNoticesPath,
			    () =>
			    {
				    MessageBox.Show(Resources.FailedToOpenThirdPartyNotices, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			    });
		}

		private static MainDialogViewModel InitializeMainDialogViewModel(
			InitialConfig initialConfig,
			Settings settings,
			ISettingUtility settingUtil,
			MainDialog mainDialog)
		{
			void showError(string message) => MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

			var originalTitle = mainDialog.Text;
			// The definitions are loaded in the language derived from the UI culture set in Main.
			var definition = AsfalisConfigSetting.Load(Path.Combine(initialConfig.DefinitionFolder, AsfalisConfigSetting.XmlFileName), GetLanguage());
			var jalsatoComponentDefinitions = new E3dsComponentDefinitionStore(definition);
			var logViewer = new LogViewer(settings);

			var controller = new MainController(definition,
				jalsatoComponentDefinitions,
				initialConfig,
				new SettingUtilityConfigMapper(settingUtil, jalsatoComponentDefinitions),
				GetLanguage(),
				logViewer,
				ConfigureComponent,
				(messages) => ComponentConfigurationHelp.ShowHelpMessages(messages, GetLanguage()),
				(componentDefinitionId, displayName) => mainDialog.PromptSettingCadInfo(componentDefinitionId, displayName),
				() => mainDialog.UpdateEditCadInfoButtonStatus(),
				showError);
			return MainDialogViewModel.Create(controller,
				originalTitle,
				initialConfig,
				settingUtil,
				logViewer,
				new WindowsServiceController(mainDialog.Handle),
				CreateRegisterAsServiceCallback(mainDialog.Handle),
				ConfigureCommon,
				mainDialog.OnMandatoryItemNotConfiguredFound,
				() => mainDialog.PromptSettingValidAsfalisModuleFolder(),
				m => MessageBox.Show(m, originalTitle, MessageBoxButtons.OKCancel) == DialogResult.OK,
				m => MessageBox.Show(m, "Information", MessageBoxButtons.OK),
				showError);
		}

		/// <summary>
		/// Only Japanese or English is used: "ja-JP" gives "ja", and "de-DE" gives "en".
		/// </summary>
		private static string GetLanguage()
		{
			var language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			return (language == "ja") ? language : "en";
		}

		/// <summary>
		/// Returns true only if the view model raised RequestOk before the window closed. A null
		/// view model returns false without opening a window.
		/// </summary>
		private static bool ConfigureComponent(ComponentConfigurationViewModel viewModel)
		{
			if (viewModel == null)
			{
				return false;
			}

			var edited = false;
			var window = new ComponentConfigurationWindow();
			viewModel.RequestClose += (s, e) => window.Close();
			viewModel.RequestOk += (s, e) => edited = true;
			window.DataContext = viewModel;
			window.ShowDialog();
			return edited;
		}

		/// <summary>
		/// The WPF window is owned by the WinForms dialog through its handle, so it stays on top of
		/// that dialog. The close handler is detached after the dialog returns, so a later
		/// RequestClose does not touch the closed window.
		/// </summary>
		private static Action<LogonUserSettingViewModel> CreateRegisterAsServiceCallback(IntPtr windowHandle)
		{
			return (viewModel) =>
			{
				var window = new LogonUserSettingWindow(viewModel);

				var helper = new WindowInteropHelper(window);
				helper.Owner = windowHandle;

				EventHandler closeHandler = (s, e) => window.Close();
				viewModel.RequestClose += closeHandler;
				window.ShowDialog();
				viewModel.RequestClose -= closeHandler;
			};
		}

		/// <summary>
		/// Same modal pattern as the logon-user window, but with no owner set.
		/// </summary>
		private static void ConfigureCommon(WorkerConfigurationViewModel viewModel)
		{
			var window = new WorkerConfigurationWindow()
			{
				DataContext = viewModel
			};
			EventHandler closeHandler = (s, e) => window.Close();
			viewModel.RequestClose += closeHandler;
			window.ShowDialog();
			viewModel.RequestClose -= closeHandler;
		}
	}
}
