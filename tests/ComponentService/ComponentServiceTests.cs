using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Elysium.Component.Service;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode;
using Xunit;

namespace Elysium.Tests.ComponentService
{
	/// <summary>Runs 003's service under mono-service from a folder laid out as the README's start command does.</summary>
	public class ComponentServiceTests
	{
		/// <summary>
		/// Passed to mono-service as a bare name; it resolves because Start sets the working
		/// directory to the folder where CopyPrograms put the build output.
		/// </summary>
		private const string ServiceExe = "Elysium_3DxSUITE_WorkerNode_Service.exe";
		/// <summary>
		/// Raw attributes for the WorkerConfiguration element; the mapped drive Z: is what the
		/// tests look for at the start of Mounts.
		/// </summary>
		private const string Drive = @"bind_address=""127.0.0.1"" mapped_drive=""Z:"" mapped_drive_unc=""\\server\share""";

		private sealed class ServiceFolder : IDisposable
		{
			public TempFolder Folder { get; } = new TempFolder();
			private Process process;

			public ServiceFolder(string workerLauncher = null)
			{
				Folder.CopyPrograms("", "cmd", "net", "check-worker-node-status.bat");
				if (workerLauncher != null)
				{
					// The copied launcher is swapped for a shell script with the given body, so
					// the script runs wherever the service starts the launcher.
					File.Delete(Folder.File("WorkerLauncher.exe"));
					Folder.Script("WorkerLauncher.exe", workerLauncher);
				}
			}

			public void Start()
			{
				// With --no-daemon, mono-service stays in the foreground, so this process is the
				// service and its exit code is the service's; -l names the lock file whose pid
				// Stop reads.
				var startInfo = new ProcessStartInfo("mono-service", $"--no-daemon -l:\"{Folder.File("lock")}\" {ServiceExe}")
				{
					UseShellExecute = false,
					WorkingDirectory = Folder.Path,
				};
				startInfo.EnvironmentVariables["ComSpec"] = Folder.File("cmd");
				startInfo.EnvironmentVariables["ELY_NET_USE_STATE"] = Folder.File("net-use.txt");
				startInfo.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Folder.File("events");
				startInfo.EnvironmentVariables["ELY_SN_SERVICE_START_PROCESS_TIMEOUT"] = "60";
				process = Process.Start(startInfo);
			}

			public int WaitForExit()
			{
				// The 90 s bound is longer than the 60 s start-process timeout given to the
				// service, so a slow start still ends inside the wait.
				Assert.True(process.WaitForExit(90000));
				return process.ExitCode;
			}

			/// <summary>
			/// Sends SIGTERM to the pid that mono-service wrote in the lock file; the node test
			/// then expects exit code 0.
			/// </summary>
			public void Stop() => Process.Start("kill", "-TERM " + File.ReadAllText(Folder.File("lock")).Trim()).WaitForExit();

			/// <summary>
			/// Joins every .log file at any depth under events; it yields an empty string before
			/// the folder exists, so the Contains checks fail instead of throwing.
			/// </summary>
			public string Events => Directory.Exists(Folder.File("events"))
				? string.Concat(Directory.GetFiles(Folder.File("events"), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText))
				: "";

			public string Mounts => File.Exists(Folder.File("net-use.txt")) ? File.ReadAllText(Folder.File("net-use.txt")) : "";

			/// <summary>
			/// A service still running is killed before the folder is deleted under it.
			/// </summary>
			public void Dispose()
			{
				if (process != null && !process.HasExited)
				{
					process.Kill();
				}
				Folder.Dispose();
			}
		}

		/// <summary>
		/// Blocks on the checker's task and reports whether a node answers on the loopback port.
		/// </summary>
		private static bool Running(int port) => new StatusChecker(new Communication("127.0.0.1", false, port)).RunAsync().Result;

		[Fact]
		public void StartWithoutSettingsLogsAndExitsOne()
		{
			// Without the settings directory variable, the setting utility cannot load, which is
			// the failure this test expects.
			Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", null);
			using (var service = new ServiceFolder())
			{
				service.Start();
				Assert.Equal(1, service.WaitForExit());
				Assert.Contains("Could not load Setting Utility. Application cannot run.", service.Events);
				Assert.Contains("Source: Elysium 3D-SUITE EX8.2 WorkerNode Service", service.Events);
			}
		}

		[Fact]
		public void StartWithoutAMappedDriveAsksForTheWorkFolder()
		{
			using (var settings = new SettingsEnvironment())
			using (var service = new ServiceFolder())
			{
				// Only bind_address is given, with no mapped drive attributes, so the service has
				// no work folder.
				settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", 43001);
				service.Start();
				Assert.Equal(1, service.WaitForExit());
				Assert.Contains("Please specify the work folder", service.Events);
			}
		}

		[Fact]
		public void StartMountsTheDriveThenEndsWithTheLaunchersExitCode()
		{
			using (var settings = new SettingsEnvironment())
			using (var service = new ServiceFolder("echo \"$@\" > \"$(dirname \"$0\")/launcher-arguments.txt\"\nexit 3"))
			{
				settings.WriteServiceConfig(Drive, 43001);
				service.Start();
				Assert.Equal(3, service.WaitForExit());
				Assert.StartsWith("Z: ", service.Mounts);
				Assert.Equal("", File.ReadAllText(service.Folder.File("launcher-arguments.txt")).Trim());
			}
		}

		[Fact]
		public void ServiceStartsTheNodesThroughTheLauncherWaitsForThemAndStopsThem()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new LauncherInstall())
			using (var service = new ServiceFolder($"exec mono \"{install.Driver}\" \"$@\""))
			{
				// Each port becomes its own service group in ServiceConfig.xml, so two nodes are
				// started.
				int first = WorkerNodeStandIn.FreePort(), second = WorkerNodeStandIn.FreePort();
				settings.WriteServiceConfig(Drive, first, second);
				service.Start();
				Assert.True(Wait.For(() => Running(first) && Running(second)));
				// OnStart checks the nodes every 5 s; give it one round to see them running.
				Thread.Sleep(6000);
				Assert.StartsWith("Z: ", service.Mounts);
				service.Stop();
				Assert.Equal(0, service.WaitForExit());
				Assert.False(Running(first) || Running(second));
				Assert.Equal("", service.Mounts);
			}
		}

		[Fact]
		public void InstallerRegistersTheServiceUnderItsNameAsLocalSystem()
		{
			var installer = new ProjectInstaller();
			var serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();
			Assert.Equal("Elysium 3D-SUITE EX8.2 WorkerNode Service", serviceInstaller.ServiceName);
			Assert.Equal(ServiceStartMode.Automatic, serviceInstaller.StartType);
			// No parameters are passed to the context, so the username check sees the value given
			// when none is set.
			installer.Context = new InstallContext(null, new string[0]);
			Assert.Equal("", installer.GetContextParameter("username"));
		}
	}
}
