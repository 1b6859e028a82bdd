/*
 * Tests for the application-base layer: view models and their commands, user interaction in
 * headless mode, the notifier, registry settings, tracking logs, ChaosMonkey's environment switch
 * and resource lookup. Each test builds its objects directly and checks them with assertions, and
 * no window is shown. The registry and tracking tests write real keys and files under unique names
 * and remove them in finally blocks, so a failed assertion still cleans up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elysium.ApplicationBase;
using Elysium.ApplicationBase.Model;
using Elysium.ApplicationBase.ViewModel;
using Microsoft.Win32;
using Xunit;

namespace Elysium.Tests.ApplicationBase
{
	public class ApplicationBaseTests
	{
		[Fact]
		public void AboutProductOkCommandRequestsClose()
		{
			var about = new AboutProductViewModel { ProductDisplayName = "Worker Node" };
			var closed = 0;
			about.RequestClose += (_, __) => closed++;
			Assert.Equal("OK", about.OkCommandViewModel.DisplayName);
			// Both reads must return one instance, or the execution below could run a different
			// view model's command than the one checked here.
			Assert.Same(about.OkCommandViewModel, about.OkCommandViewModel);
			about.OkCommandViewModel.Command.Execute(null);
			about.CloseCommand.Execute(null);
			// The OK command and CloseCommand each raise RequestClose once, so the counter reaches
			// 2.
			Assert.Equal(2, closed);
		}

		[Fact]
		public void RelayCommandRunsAndAsksItsPredicate()
		{
			object received = null;
			// The predicate casts to int, so 1 can execute and 0 can't.
			var command = new RelayCommand(p => received = p, p => (int)p > 0);
			Assert.True(command.CanExecute(1));
			Assert.False(command.CanExecute(0));
			command.Execute(5);
			Assert.Equal(5, received);
			// With no predicate given, CanExecute is expected to answer true even for a null
			// parameter.
			Assert.True(new RelayCommand(_ => { }).CanExecute(null));
			// A null execute action is expected to be refused when the command is built.
			Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
		}

		[Fact]
		public void DirectorySelectionInHeadlessModeSetsTheTargetAndNotifiesOnce()
		{
			// In headless mode the selection takes ModificationTargetPath instead of opening a
			// dialog.
			var folder = "/old";
			var interaction = new UserInteraction { HeadlessMode = true, ModificationTargetPath = "/new" };
			var viewModel = new DirectorySelectionCommandViewModel("Work folder", interaction, () => folder, f => folder = f);
			var changes = new List<string>();
			viewModel.PropertyChanged += (_, e) => changes.Add(e.PropertyName);
			viewModel.Command.Execute(null);
			// The second run selects "/new" again, which is already the folder, so TargetDirectory
			// is expected to be announced only once.
			viewModel.Command.Execute(null);
			Assert.Equal("/new", folder);
			Assert.Equal(new[] { "TargetDirectory" }, changes);
		}

		[Fact]
		public void DirectorySelectionFuncReplacesTheDialogAndItsCancelKeepsTheFolder()
		{
			// IsOk is true only when the message is "pick", so one function can model both an
			// accepted and a cancelled dialog.
			var interaction = new UserInteraction
			{
				DirectorySelectionFunc = (current, message) => new UserInteraction.DirectorySelectionResult { IsOk = message == "pick", SelectedPath = current + "/sub" },
			};
			string chosen = null;
			Assert.True(interaction.SelectDirectory("/base", p => chosen = p, "pick"));
			Assert.Equal("/base/sub", chosen);
			// On cancel SelectDirectory returns false and does not call the setter, so chosen
			// keeps "/base/sub".
			Assert.False(interaction.SelectDirectory("/base", p => chosen = p, "cancel"));
			Assert.Equal("/base/sub", chosen);
		}

		[Fact]
		public void FileSelectionInHeadlessModeHonoursCancelAndPassesTheExtensionIndex()
		{
			string path = null;
			var index = -1;
			var interaction = new UserInteraction { HeadlessMode = true, ModificationTargetPath = "/a/b.xml" };
			var open = new FileSelectionCommandViewModel("Open", interaction, () => path, (p, i) => { path = p; index = i; });
			open.Command.Execute(null);
			Assert.True(open.IsOk);
			Assert.Equal("/a/b.xml", path);

			// With CancelOnHeadlessMode set, headless selection behaves like a cancelled dialog
			// and IsOk is false.
			interaction.CancelOnHeadlessMode = true;
			var save = new FileSelectionCommandViewModel("Save", interaction, () => path, (p, i) => path = p, true) { SelectedExtensionIndex = 3 };
			save.Command.Execute(null);
			Assert.False(save.IsOk);
			interaction.CancelOnHeadlessMode = false;
			interaction.ModificationTargetPath = "/c.xml";
			save.Command.Execute(null);
			Assert.True(save.IsOk);
			// The preset index 3 is expected to be reset to 0 after a successful headless
			// selection.
			Assert.Equal(0, save.SelectedExtensionIndex);
			// This setter ignores its index, so the 0 checked here was stored by the open
			// command's setter at the first Execute.
			Assert.Equal(0, index);
		}

		[Fact]
		public void UserInteractionMessagesGoToTheNotifierUnlessHeadless()
		{
			var seen = new List<string>();
			var notifier = new Notifier { NotifyInfoAction = (m, c) => seen.Add("info " + m + " " + c) };
			var interaction = new UserInteraction { Notifier = notifier };
			// Only NotifyInfoAction is set at this point, so the error is expected to fall back to
			// it, caption included, giving "info broken Title".
			interaction.NotifyError("broken", "Title");
			notifier.NotifyErrorAction = (m, c) => seen.Add("error " + m);
			interaction.NotifyError("again", "Title");
			interaction.HeadlessMode = true;
			interaction.NotifyInfo("hidden", "Title");
			// In headless mode nothing reaches the notifier; Confirm returns the given function's
			// answer, or true when none is given.
			Assert.False(interaction.Confirm("sure?", "Title", () => false));
			Assert.True(interaction.Confirm("sure?", "Title"));
			Assert.Equal(new[] { "info broken Title", "error again" }, seen);
		}

		[Fact]
		public void RegistryHandlerReadsUserBeforeMachineAndMachineWriteRemovesTheUserValue()
		{
			// A unique product name keeps the keys under SOFTWARE\Elysium apart from real settings
			// and from other runs.
			var product = "Test" + Guid.NewGuid().ToString("N");
			var handler = new RegistryHandler(product);
			try
			{
				Assert.Null(handler.GetValueString("Language", "Settings"));
				Assert.True(handler.SetValue("Language", "ja", true, "Settings"));
				Assert.Equal("ja", handler.GetValueString("Language", "Settings"));
				// The false write goes to the machine hive and is expected to remove the user
				// value, which the next two assertions check.
				Assert.True(handler.SetValue("Language", "en", false, "Settings"));
				Assert.Equal("en", handler.GetValueString("Language", "Settings"));
				Assert.Null(handler.OpenCurrentUserSubKey("Settings", false).GetValue("Language"));
				// Writing null is expected to delete the value and still report success.
				Assert.True(handler.SetValue("Language", null, false, "Settings"));
				Assert.Null(handler.GetValueString("Language", "Settings"));
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Elysium\" + product, false);
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Elysium\" + product, false);
			}
		}

		[Fact]
		public void TrackingWritesStartAndFinishWithTheSessionPrefix()
		{
			var factory = new Tracking.Factory("TrackingTest" + Guid.NewGuid().ToString("N"));
			try
			{
				// Creating the tracking writes the Starting line, and disposing it writes
				// Finished; Warn formats its arguments, so "port {0} busy" with 43001 becomes
				// "port 43001 busy".
				using (var tracking = factory.Create("Save"))
				{
					tracking.Warn("port {0} busy", 43001);
					tracking.Error(new Exception("lost"));
				}
				var lines = File.ReadAllLines(factory.LogPath);
				Assert.Contains("[I] : Starting Save", lines[0]);
				Assert.Contains("[W] : port 43001 busy", lines[1]);
				Assert.Contains("[E] : lost", lines[2]);
				Assert.Contains(lines, l => l.Contains("[I] : Finished Save"));
			}
			finally
			{
				// LogDirectory's parent folder is removed, taking the log and its folders with it.
				Directory.Delete(Path.GetDirectoryName(factory.LogDirectory), true);
			}
		}

		[Fact]
		public void ChaosMonkeyFiresOnlyWhenEnabled()
		{
			// With the variable unset ChaosMonkey never fires, as the first assertion checks.
			Environment.SetEnvironmentVariable("ELY_CHAOS_MONKEY_ENABLED", null);
			Assert.False(new ChaosMonkey().Fired());
			Environment.SetEnvironmentVariable("ELY_CHAOS_MONKEY_ENABLED", "1");
			try
			{
				var monkey = new ChaosMonkey();
				var fired = 0;
				for (var i = 0; i < 200; i++)
				{
					fired += monkey.Fired() ? 1 : 0;
				}
				// Firing is random, so 200 calls are expected to fire at least once and fail to
				// fire at least once.
				Assert.InRange(fired, 1, 199);
			}
			finally
			{
				Environment.SetEnvironmentVariable("ELY_CHAOS_MONKEY_ENABLED", null);
			}
		}

		[Fact]
		public void ResourceHelperFindsTheCompiledWindow()
		{
			var assembly = typeof(AboutProductViewModel).Assembly;
			// WPF windows are compiled into the assembly as .baml resources, so the lookup uses
			// the compiled name.
			Assert.True(ResourceHelper.ResourceExists(assembly, "View/AboutProductWindow.baml"));
			Assert.False(ResourceHelper.ResourceExists(assembly, "View/Missing.baml"));
		}
	}
}
