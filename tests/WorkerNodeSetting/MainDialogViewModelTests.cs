/*
 * Tests that drive MainDialogViewModel through a SettingProgram, created fresh in each test and
 * disposed by its using block. Start returns the view model; the tests then select nodes, edit
 * them and press Apply, Ok, Cancel or Import. They check the results in three places: the view
 * model's node list and Edited flag, the texts SettingProgram collects in Messages, and the
 * ServiceConfig.xml at ServiceConfigPath, read back with Parser.Parse. Answers to prompts come
 * from SettingProgram's MandatoryAnswer and Confirm, so the tests can go down both branches of
 * each prompt.
 */
using System.Data;
using System.IO;
using System.Linq;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode.ServiceConfig;
using Elysium.WorkerNodeSetting.ViewModel;
using Xunit;

namespace Elysium.Tests.WorkerNodeSetting
{
	public class MainDialogViewModelTests
	{
		[Fact]
		public void WithoutServiceConfigOneBlankNodeOnTheDefaultPortAndTheImportHint()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				// With no ServiceConfig.xml, Start builds exactly one node; Single throws if the
				// list holds any other count.
				var node = viewModel.WorkerNodeList.Single();
				Assert.Equal(43001, node.ListenPort);
				Assert.Equal(program.ModuleFolder, node.ModuleFolder);
				Assert.Contains("info: Product worker node settings can be imported.  Put the setting file ServiceConfig.xml in the same folder with WorkerNodeSetting.exe.", program.Messages);
				// Selecting a node only changes the status bar text; the assert after it shows
				// that selection does not set Edited.
				viewModel.ChangeWorkerNodeSelection(node.Guid);
				Assert.Equal("Editing setting of 43001", viewModel.StatusBarViewModel.Text);
				Assert.False(viewModel.Edited);
			}
		}

		[Fact]
		public void NodesOfServiceConfigAreShownAndNewDuplicateDeleteEditTheList()
		{
			using (var program = new SettingProgram())
			{
				// The ports are written as 43005 then 43002, and the assert below shows the list
				// keeps file order rather than sorting.
				program.Settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", 43005, 43002);
				var viewModel = program.Start();
				Assert.Equal(new[] { 43005, 43002 }, viewModel.WorkerNodeList.Select(n => n.ListenPort));
				Assert.Equal("node43005", viewModel.WorkerNodeList[0].Label);
				Assert.DoesNotContain(program.Messages, m => m.StartsWith("info: Product"));

				// The new port is one above the highest in the list: 43005 + 1 = 43006. The
				// duplicate later gets 43006 + 1 = 43007, not 43002 + 1.
				Assert.Equal(43006, viewModel.AddNewNode().ListenPort);
				Assert.True(viewModel.Edited);
				Assert.StartsWith("* ", viewModel.Title);
				viewModel.ChangeWorkerNodeSelection(viewModel.WorkerNodeList[1].Guid);
				// The node selected just before (43002) is copied with a new Guid but equal
				// environment variables.
				var copy = viewModel.DuplicateSelectedNode();
				Assert.Equal(43007, copy.ListenPort);
				Assert.NotEqual(viewModel.WorkerNodeList[1].Guid, copy.Guid);
				Assert.Equal(viewModel.WorkerNodeList[1].EnvironmentVariablesDic, copy.EnvironmentVariablesDic);
				// DeleteWorkerNode takes a port, not a Guid; the other nodes keep their order.
				viewModel.DeleteWorkerNode(43005);
				Assert.Equal(new[] { 43002, 43006, 43007 }, viewModel.WorkerNodeList.Select(n => n.ListenPort));
				Assert.Equal("The node to be deleted was deleted.", viewModel.StatusBarViewModel.Text);
			}
		}

		[Fact]
		public void ApplyWritesServiceConfigWithLabelLogLevelAndEnvironment()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				var node = viewModel.WorkerNodeList.Single();
				viewModel.ChangeWorkerNodeSelection(node.Guid);
				node.Label = "render farm";
				viewModel.UpdateLogLevel("debug");
				node.EnvironmentVariables.Rows.Add("ELY_TRACE", "1");
				// MakeEdited marks the dialog as edited after the direct changes to Label and the
				// environment table, before Apply saves.
				viewModel.MakeEdited();
				Assert.True(viewModel.OnClickApply());
				Assert.False(viewModel.Edited);
				Assert.Equal("Setting was saved.", viewModel.StatusBarViewModel.Text);

				var saved = Parser.Parse(program.ServiceConfigPath).PerPortConfigurations.Single();
				Assert.Equal("render farm", saved.Label);
				Assert.Equal("debug", saved.LogLevel);
				Assert.Equal("1", saved.EnvironmentVariables["ELY_TRACE"]);
				// A second Start reads the saved file back and still finds the single node on
				// 43001.
				Assert.Equal(43001, program.Start().WorkerNodeList.Single().ListenPort);
			}
		}

		[Fact]
		public void MissingMandatoryItemAsksAbortRetryIgnore()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				var node = viewModel.WorkerNodeList.Single();
				viewModel.ChangeWorkerNodeSelection(node.Guid);
				// Enabling this component leaves a mandatory configuration unset, which is what
				// makes Apply show the prompt below.
				viewModel.EnableComponents(new[] { DefinitionId(node, "NX - NX 12") });
				Assert.False(node.AreAllMandatoryConfigurationsConfigured);

				// Abort makes Apply return false and write nothing; Ignore saves anyway. Each
				// round records the message once, so the count is 2.
				program.MandatoryAnswer = MainDialogViewModel.ConfirmationResult.Abort;
				Assert.False(viewModel.OnClickApply());
				Assert.False(File.Exists(program.ServiceConfigPath));
				program.MandatoryAnswer = MainDialogViewModel.ConfirmationResult.Ignore;
				Assert.True(viewModel.OnClickApply());
				Assert.True(File.Exists(program.ServiceConfigPath));
				Assert.Equal(2, program.Messages.Count(m => m == "mandatory item missing"));
			}
		}

		/// <summary>
		/// Scans the node's DisabledView table for the first row whose display-name column equals
		/// displayName and returns that row's definition id as a string; First throws when no row
		/// matches.
		/// </summary>
		public static string DefinitionId(WorkerNodeViewModel node, string displayName) =>
			node.DisabledView.Table.Rows.Cast<DataRow>()
				.First(r => (string)r[ComponentListViewModel.ColumnNameDisplayName] == displayName)[ComponentListViewModel.ColumnNameComponentDefinitionId].ToString();

		[Fact]
		public void OkAndCancelAskOnlyWhenEdited()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				// Without edits, Ok and Cancel return true at once and no confirm text is
				// recorded.
				Assert.True(viewModel.OnClickOk());
				Assert.True(viewModel.OnClickCancel());
				Assert.DoesNotContain(program.Messages, m => m.StartsWith("confirm"));

				viewModel.MakeEdited();
				// The Confirm delegate answers each prompt; false keeps the dialog open, so both
				// calls return false and no file is written. Answering true lets Ok save.
				program.Confirm = message => false;
				Assert.False(viewModel.OnClickCancel());
				Assert.False(viewModel.OnClickOk());
				Assert.Contains("confirm: Do you want to save your settings and quit?", program.Messages);
				Assert.False(File.Exists(program.ServiceConfigPath));
				program.Confirm = message => true;
				Assert.True(viewModel.OnClickOk());
				Assert.True(File.Exists(program.ServiceConfigPath));
			}
		}

		[Fact]
		public void ImportReplacesTheNodesAndSavesThem()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				var old = viewModel.WorkerNodeList.Single();
				var import = program.Settings.Root.File("import.xml");
				File.WriteAllText(import, SettingsEnvironment.ServiceConfigXml(@"bind_address=""0.0.0.0""", 44001, 44002));
				// Import replaces the whole list with the file's nodes, keeps the module folder
				// and saves right away, so ServiceConfigPath holds the imported bind address and
				// both ports.
				Assert.True(viewModel.Import(import));
				Assert.Equal(new[] { 44001, 44002 }, viewModel.WorkerNodeList.Select(n => n.ListenPort));
				Assert.Equal(program.ModuleFolder, viewModel.WorkerNodeList[0].ModuleFolder);
				var saved = Parser.Parse(program.ServiceConfigPath);
				Assert.Equal("0.0.0.0", saved.WorkerConfiguration.BindAddress);
				Assert.Equal(2, saved.PerPortConfigurations.Count());
				// Even while a WorkerNodeStandIn is open on the old node's port for three seconds,
				// that node's status stays not running after the import.
				using (new WorkerNodeStandIn(port: old.ListenPort))
				{
					System.Threading.Thread.Sleep(3000);
					Assert.False(old.WorkerNodeStatus.IsRunning);
				}

				// A file that is not a service config, dropped through OnDropFile, only sets the
				// failure text; the two imported nodes stay.
				File.WriteAllText(import, "<NotAConfig />");
				viewModel.OnDropFile(import);
				Assert.StartsWith("Failed to import settings.", viewModel.StatusBarViewModel.Text);
				Assert.Equal(2, viewModel.WorkerNodeList.Count);
			}
		}

		[Fact]
		public void LanguageChoiceIsKeptForTheUser()
		{
			using (var program = new SettingProgram())
			{
				// UpdateLanguage writes the choice to the user folder's settings.ini, where
				// SettingUtilityWrapper.Load reads it back.
				program.Start().UpdateLanguage("ja-JP");
				Assert.Equal("ja-JP", Elysium.WorkerNode.SettingUtilityWrapper.Load().Language);
				Assert.Contains("Language=ja-JP", File.ReadAllText(Path.Combine(program.Settings.Folder("WorkerNode", "user"), "settings.ini")));
			}
		}
	}
}
