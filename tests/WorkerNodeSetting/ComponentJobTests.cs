/*
 * Drives the setting program's MainDialogViewModel through component jobs: refreshing what can be
 * selected, enabling and disabling components, and applying CAD values. SettingProgram supplies
 * the started view model, its folders and a Messages list the view model reports into;
 * DefinitionId comes from MainDialogViewModelTests through the static import. SelectFirst must run
 * before component calls, since those act on the selected node. Results are read from the node's
 * DataViews and, after Apply, from ServiceConfig.xml through Parser.
 */
using System.Data;
using System.IO;
using System.Linq;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode.ServiceConfig;
using Elysium.WorkerNodeSetting.ViewModel;
using Xunit;
using static Elysium.Tests.WorkerNodeSetting.MainDialogViewModelTests;

namespace Elysium.Tests.WorkerNodeSetting
{
	public class ComponentJobTests
	{
		/// <summary>
		/// Reads the display-name column of each row in view order, heading rows included.
		/// </summary>
		private static string[] Names(DataView view) => view.Cast<DataRowView>().Select(r => (string)r[ComponentListViewModel.ColumnNameDisplayName]).ToArray();

		private static WorkerNodeViewModel SelectFirst(MainDialogViewModel viewModel)
		{
			var node = viewModel.WorkerNodeList.First();
			// Selection is by Guid, and later component calls act on the selected node.
			viewModel.ChangeWorkerNodeSelection(node.Guid);
			return node;
		}

		[Fact]
		public void OnlyInstalledComponentsAndCustomOnesAreSelectableAfterUpdate()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				var node = SelectFirst(viewModel);
				Directory.CreateDirectory(Path.Combine(program.ModuleFolder, "adapter/nx/NX12/nx2enf"));
				File.WriteAllText(program.Settings.Root.File("custom/my_checker.cmp"), "");
				// Rescans with only the nx2enf folder and one .cmp file present, so only that
				// adapter family and the custom component stay listed.
				viewModel.UpdateSelectableComponents(true);
				var shown = Names(node.DisabledView);
				Assert.Contains(shown, n => n.StartsWith("NX"));
				Assert.DoesNotContain(shown, n => n.StartsWith("CATIA"));
				// The custom component's name is matched loosely, on both words and ignoring case.
				Assert.Contains(shown, n => n.ToLowerInvariant().Contains("my") && n.ToLowerInvariant().Contains("checker"));
				// Passing false shows hidden components again, so the uninstalled adapters return.
				viewModel.ToggleComponentVisibility(false);
				Assert.Contains(Names(node.DisabledView), n => n.StartsWith("CATIA"));
				Assert.DoesNotContain("module folder missing", program.Messages);

				// A module folder that does not exist makes the next rescan report "module folder
				// missing".
				viewModel.UpdateModuleFolder(program.Settings.Root.File("nowhere"));
				viewModel.UpdateSelectableComponents(true);
				Assert.Contains("module folder missing", program.Messages);
			}
		}

		[Fact]
		public void EnablingShowsHelpAndAsksForMissingCadInformationThenDisableUndoes()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				var node = SelectFirst(viewModel);
				// DefinitionId turns a display name into the id that EnableComponents takes.
				var catia = DefinitionId(node, Names(node.DisabledView).First(n => n.StartsWith("CATIA")));
				viewModel.EnableComponents(new[] { catia });
				// Enabling shows the help text and, with no saved install folder, a "cad info
				// missing" message. The row stays unconfigured, the edit button is offered, and
				// the dialog is marked edited.
				Assert.Contains("help: Set the folder where CATIA V5 is installed.", program.Messages);
				Assert.Contains(program.Messages, m => m.StartsWith("cad info missing: CATIA"));
				var row = node.EnabledView.Cast<DataRowView>().Single();
				Assert.False((bool)row[ComponentListViewModel.ColumnNameAllMandatoryConfigurationsConfigured]);
				Assert.True(viewModel.EditCadInfoButtonClickable(new[] { catia }));
				Assert.True(viewModel.Edited);

				viewModel.DisableComponent(new System.Collections.Generic.List<string> { catia });
				Assert.Empty(node.EnabledView.Cast<DataRowView>());
			}
		}

		[Fact]
		public void CadValuesFromTheSettingsFillTheComponentAndAreSaved()
		{
			using (var program = new SettingProgram())
			{
				// Tab-separated lines of CAD id, version, keyword and value; the optimizer line
				// has an empty version.
				File.WriteAllText(Path.Combine(program.Settings.Folder("Common"), "cad_settings.txt"),
					"114\tV5R28\tCadInstallDir\t/opt/catia\nsimplify\t\tElybatchConfig_optimizer_Simplify_Tolerance\t0.5\n");
				var viewModel = program.Start();
				var node = SelectFirst(viewModel);
				var names = Names(node.DisabledView);
				viewModel.EnableComponents(new[] { DefinitionId(node, names.First(n => n.Contains("V5-6R2018"))), DefinitionId(node, "Simplify") });
				Assert.DoesNotContain(program.Messages, m => m.StartsWith("cad info missing"));
				Assert.True(node.AreAllMandatoryConfigurationsConfigured);
				Assert.True(viewModel.OnClickApply());

				// The saved components carry the definition keyword Cad_Install_Dir, not the
				// settings keyword CadInstallDir.
				var saved = Parser.Parse(program.ServiceConfigPath).PerPortConfigurations.Single().Components.ToList();
				Assert.Contains(saved, c => c.ServiceId == "enf2catv5" && c.CadVersionId == "V5R28"
					&& c.ComponentConfigurations.Any(k => k.Keyword == "Cad_Install_Dir" && k.Value == "/opt/catia"));
				Assert.Contains(saved, c => c.ServiceId == "simplify" && c.ComponentConfigurations.Single().Value == "0.5");

				// Starting again reloads from the file, so both enabled components and their
				// values must have been saved.
				var again = SelectFirst(program.Start());
				Assert.Equal(2, again.EnabledView.Count);
				Assert.True(again.AreAllMandatoryConfigurationsConfigured);
			}
		}
	}
}
