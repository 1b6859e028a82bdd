/*
 * Tests for starting and stopping worker nodes, the Windows service menu, the common configuration
 * dialog and the About dialog. The nested ServiceController implements IWindowsServiceController
 * with public flags that each test sets and a Calls list that logs every action, so the service
 * checks follow the test's choices. Other tests build a temporary settings folder through
 * SettingsEnvironment or SettingProgram. They poll asynchronous effects with Wait.For, and they
 * use shell scripts created with Root.Script to see which program was launched and with what
 * arguments.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode;
using Elysium.WorkerNode.ServiceConfig;
using Elysium.WorkerNodeSetting;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.ViewModel;
using Xunit;

namespace Elysium.Tests.WorkerNodeSetting
{
	public class NodeServiceAndCommonTests
	{
		/// <summary>Answers the service checks as a test sets them and records the calls.</summary>
		private class ServiceController : IWindowsServiceController
		{
			public bool Registered, Running, RegisterResult = true, DeleteResult = true;
			public List<string> Calls { get; } = new List<string>();
			/// <summary>
			/// This property can only be set; each assignment is logged as "log dir &lt;path&gt;",
			/// so a test can check which folder was passed.
			/// </summary>
			public string InstallLogDir { set => Calls.Add("log dir " + value); }
			public bool Register(string username, string password) { Calls.Add("register " + username + "/" + password); return RegisterResult; }
			public bool Delete() { Calls.Add("delete"); return DeleteResult; }
			public bool Exists() => Registered;
			public bool IsRunning() => Running;
			public bool HasStopped() => !Running;
			public bool Start() { Calls.Add("start"); Running = true; return true; }
			public bool Stop() { Calls.Add("stop"); Running = false; return true; }
		}

		[Fact]
		public void ControllerStartsAndStopsANodeAndTheStatusFollows()
		{
			using (var settings = new SettingsEnvironment())
			{
				var port = WorkerNodeStandIn.FreePort();
				settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", port);
				settings.Set("LogDirectory", settings.Root.File("logs"), "WorkerNode");
				var statusBar = new StatusBarViewModel();
				var errors = new List<string>();
				// The launcher gets the folder that holds the stub script, and errors are
				// collected in a list instead of being shown.
				var controller = new WorkerNodeController(statusBar,
					Elysium.WorkerNode.WorkerLauncher.Create(Path.GetDirectoryName(WorkerNodeStandIn.Stub("")), SettingUtilityWrapper.Load()), errors.Add);
				var status = WorkerNodeStatus.Create(new Communication("127.0.0.1", false, port));
				// StartStatusCheck begins watching the port so IsRunning can change; the finally
				// block stops it even when an assert fails.
				status.StartStatusCheck();
				try
				{
					controller.StartAsync(status);
					Assert.True(Wait.For(() => status.IsRunning));
					Assert.True(Wait.For(() => statusBar.Text == "WorkerNode has started successfully."));
					// The status is created for an unused port and then Reset to the running
					// node's port; IsRunning turning true shows that Reset switches the endpoint
					// being watched.
					var moved = WorkerNodeStatus.Create(new Communication("127.0.0.1", false, WorkerNodeStandIn.FreePort()));
					moved.Reset(new Communication("127.0.0.1", false, port));
					Assert.True(Wait.For(() => moved.IsRunning));
					moved.StopStatusCheck();
					controller.StopAsync(status);
					Assert.True(Wait.For(() => status.IsStopped));
					Assert.True(Wait.For(() => statusBar.Text == "WorkerNode has stopped successfully."));
					Assert.Empty(errors);
				}
				finally
				{
					status.StopStatusCheck();
				}

				// The settings root holds no launch scripts, so the start fails: one error naming
				// the port, progress back to 0, and the status bar left on "Starting WorkerNode
				// <port>".
				var noScripts = new WorkerNodeController(statusBar,
					Elysium.WorkerNode.WorkerLauncher.Create(settings.Root.Path, SettingUtilityWrapper.Load()), errors.Add);
				noScripts.StartAsync(status);
				Assert.True(Wait.For(() => errors.Count == 1 && statusBar.Progress == 0));
				Assert.StartsWith("Failed to start WorkerNode " + port, errors[0]);
				Assert.Equal("Starting WorkerNode " + port, statusBar.Text);
			}
		}

		[Fact]
		public void StartAllSavesEditedSettingsFirstAndOpenLogUsesTheViewerSetting()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				var node = viewModel.WorkerNodeList.Single();
				viewModel.ChangeWorkerNodeSelection(node.Guid);
				// AddNewNode marks the dialog as edited; StartAll saves first, so Edited is false
				// afterwards and the file holds both nodes.
				viewModel.AddNewNode();
				viewModel.OnClickStartAll();
				Assert.False(viewModel.Edited);
				Assert.Equal(2, Parser.Parse(program.ServiceConfigPath).PerPortConfigurations.Count());

				File.WriteAllText(program.Settings.Root.File("logs/worker_node_43001.log"), "log");
				// The script writes its arguments into viewed.txt beside itself, which shows the
				// exact path OpenSelectedWorkerNodeLog passed to it.
				var viewer = program.Settings.Root.Script("viewer", "echo \"$@\" > \"$(dirname \"$0\")/viewed.txt\"");
				// ConfigureCommon runs on the common dialog's view model when
				// OnClickCommonConfiguration opens it; here it sets the viewer and confirms with
				// Ok.
				program.ConfigureCommon = common => { common.LogViewerPath = viewer; common.OkCommandViewModel.Command.Execute(null); };
				viewModel.OnClickCommonConfiguration();
				viewModel.OpenSelectedWorkerNodeLog();
				Assert.True(Wait.For(() => File.Exists(program.Settings.Root.File("viewed.txt"))));
				Assert.Equal(program.Settings.Root.File("logs/worker_node_43001.log"), File.ReadAllText(program.Settings.Root.File("viewed.txt")).Trim());

				// With the viewer gone, the shipped default (Notepad.exe, here a script on PATH) opens the log.
				File.Delete(viewer);
				Directory.CreateDirectory(program.Settings.Root.File("default"));
				program.Settings.Root.Script("default/Notepad.exe", "echo \"$@\" > \"$(dirname \"$0\")/viewed.txt\"");
				var path = System.Environment.GetEnvironmentVariable("PATH");
				// The folder is put first on PATH with the ':' separator, and the finally block
				// restores the old PATH for later tests.
				System.Environment.SetEnvironmentVariable("PATH", program.Settings.Root.File("default") + ":" + path);
				try
				{
					viewModel.OpenSelectedWorkerNodeLog();
					Assert.True(Wait.For(() => File.Exists(program.Settings.Root.File("default/viewed.txt"))));
				}
				finally
				{
					System.Environment.SetEnvironmentVariable("PATH", path);
				}
			}
		}

		[Fact]
		public void ServiceMenuChecksTheServiceTheNodesAndTheDrive()
		{
			using (var program = new SettingProgram())
			{
				var service = new ServiceController();
				program.ServiceController = service;
				var viewModel = program.Start();
				// While Registered is false, both Delete and Run report that the service is not
				// registered, giving the count of 2.
				viewModel.DeleteAsService();
				viewModel.RunAsService();
				Assert.Equal(2, program.Messages.Count(m => m == "error: The service has not been registered."));

				LogonUserSettingViewModel logon = null;
				// RegisterAsService hands its LogonUserSettingViewModel to this delegate; keeping
				// it lets the test call ValidateAndRegister directly.
				program.RegisterAsService = setting => logon = setting;
				viewModel.RegisterAsService();
				// The log folder is given to the controller when registration is opened, before
				// any password is checked.
				Assert.Contains("log dir " + program.Settings.Root.File("logs"), service.Calls);
				logon.LogonUser = "svc";
				// Passwords that differ are rejected with an error, an empty pair is also refused,
				// and a matching pair registers as "svc/pw".
				Assert.False(logon.ValidateAndRegister("a", "b"));
				Assert.Contains("error: The passwords of the drive mapping do not match.", program.Messages);
				Assert.False(logon.ValidateAndRegister("", ""));
				Assert.True(logon.ValidateAndRegister("pw", "pw"));
				Assert.Contains("register svc/pw", service.Calls);
				Assert.Contains("info: Succeeded to register WorkerNode service.", program.Messages);

				service.Registered = true;
				viewModel.RegisterAsService();
				Assert.Contains("error: The service has already been registered.", program.Messages);
				// Once registered, Run still refuses while no file server is configured.
				viewModel.RunAsService();
				Assert.Contains("error: File Server is not configured.", program.Messages);
				// A running service blocks Delete; after Running is cleared, Delete succeeds.
				service.Running = true;
				viewModel.DeleteAsService();
				Assert.Contains("error: The service is running.", program.Messages);
				service.Running = false;
				viewModel.DeleteAsService();
				Assert.Contains("info: Succeeded to delete WorkerNode service.", program.Messages);
			}
		}

		[Fact]
		public void CommonConfigurationIsEditedEncryptedSavedAndReadBack()
		{
			using (var program = new SettingProgram())
			{
				var viewModel = program.Start();
				program.ConfigureCommon = common =>
				{
					common.LicenseFile = "/opt/license.lic";
					common.BindAddress = "127.0.0.1";
					common.TlsCertificatePath = "/etc/node.crt";
					common.TlsPrivateKeyPath = "/etc/node.key";
					common.LocalWorkFolderPath = "/srv/work";
					common.WorkFolderMinLifeTime = "x";
					// The indexer returns the validation error for a property: "x" gives "Input
					// Valid Integer", and "48" clears it to null.
					Assert.Equal("Input Valid Integer", common["WorkFolderMinLifeTime"]);
					common.WorkFolderMinLifeTime = "48";
					Assert.Null(common["WorkFolderMinLifeTime"]);
					common.MappedDriveLetter = "Z:";
					common.MappedDriveUncPath = @"\\server\share";
					common.MappedUserName = "bob";
					// Encrypt stores only the encrypted password. The saved value differs from the
					// plain text, but AesPassword decrypts it back when given the saved key and
					// IV.
					common.Encrypt("s3cret");
					common.OkCommandViewModel.Command.Execute(null);
				};
				viewModel.OnClickCommonConfiguration();
				Assert.True(viewModel.Edited);
				Assert.True(viewModel.OnClickApply());

				var saved = Parser.Parse(program.ServiceConfigPath).WorkerConfiguration;
				Assert.Equal("/opt/license.lic", saved.LicenseFile);
				Assert.Equal("48", saved.WorkFolderMinLifeTime);
				Assert.NotEqual("s3cret", saved.MappedUserPassword);
				Assert.Equal("s3cret", new Elysium.JalsatoRemoteWindowsService.AesPassword { EncryptedPassword = saved.MappedUserPassword, Key = saved.MappedUserPasswordKey, IV = saved.MappedUserPasswordIv }.decrypt());

				WorkerConfigurationViewModel reread = null;
				program.ConfigureCommon = common => reread = common;
				// A fresh Start reads the saved values back unchanged, including the encrypted
				// password, and the lifetime option is on once a value has been saved.
				program.Start().OnClickCommonConfiguration();
				Assert.Equal("/etc/node.key", reread.TlsPrivateKeyPath);
				Assert.Equal("bob", reread.MappedUserName);
				Assert.Equal(saved.MappedUserPassword, reread.MappedUserPassword);
				Assert.True(reread.EnableWorkFolderMinLifeTime);

				// Leaving the dialog with Cancel does not mark the main dialog as edited.
				program.ConfigureCommon = common => common.CancelCommandViewModel.Command.Execute(null);
				var again = program.Start();
				again.OnClickCommonConfiguration();
				Assert.False(again.Edited);
			}
		}

		[Fact]
		public void AboutShowsTheProductAndOpensTheNoticesOrReportsTheFailure()
		{
			using (var temp = new TempFolder())
			{
				var failures = 0;
				// BuildText puts "Build: " before the build string. The notices file does not
				// exist, so opening it calls the failure callback once.
				var about = new AboutDialogViewModel("Elysium 3D-SUITE WorkerNode EX8.2", "8.2.0.0", ProductInfo.CopyrightText(), temp.File("missing.txt"), () => failures++);
				Assert.Equal("Build: 8.2.0.0", about.BuildText);
				about.OnClickLicenseNotation.Execute(null);
				Assert.Equal(1, failures);
				// An existing script used as the notices file is run when opened, and touch
				// creates "opened"; the failure count stays at 1.
				var notices = temp.Script("notices", "touch \"$(dirname \"$0\")/opened\"");
				new AboutDialogViewModel("p", "b", "c", notices, () => failures++).OnClickLicenseNotation.Execute(null);
				Assert.True(Wait.For(() => File.Exists(temp.File("opened"))));
				Assert.Equal(1, failures);
			}
		}
	}
}
