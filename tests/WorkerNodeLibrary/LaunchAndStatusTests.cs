/*
 * Tests both launcher libraries and their status checkers against real processes and sockets. The
 * WorkerNode launcher reads nodes from the settings' service configuration and starts or stops
 * them by port. The SlaveNode launcher only runs WorkerLauncher.exe with mode and port arguments
 * and returns its exit code. The status checkers decide liveness by an HTTP or HTTPS ping. The
 * aliases keep the SlaveNode types apart from the WorkerNode types of the same name imported by
 * default.
 */
using System;
using System.IO;
using System.Threading;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode;
using Xunit;
using SlaveNodeCommunication = Elysium.SlaveNode.Communication;
using SlaveNodeStatusChecker = Elysium.SlaveNode.StatusChecker;
using SlaveNodeWorkerLauncher = Elysium.SlaveNode.WorkerLauncher;

namespace Elysium.Tests.WorkerNodeLibrary
{
	public class LaunchAndStatusTests
	{
		[Fact]
		public void WorkerLauncherStartsEveryNodeOfTheSettingsAndStopsThem()
		{
			using (var settings = new SettingsEnvironment())
			{
				int first = WorkerNodeStandIn.FreePort(), second = WorkerNodeStandIn.FreePort();
				settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", first, second);
				// Sends the WorkerNode log directory into the temporary root, so the per-port log
				// file can be checked.
				settings.Set("LogDirectory", settings.Root.File("logs"), "WorkerNode");
				// The install folder is the directory holding the stub executables, taken from the
				// stub path of an empty name.
				var launcher = Elysium.WorkerNode.WorkerLauncher.Create(Path.GetDirectoryName(WorkerNodeStandIn.Stub("")), Elysium.WorkerNode.SettingUtilityWrapper.Load());
				var firstStatus = new StatusChecker(new Communication("127.0.0.1", false, first));
				var secondStatus = new StatusChecker(new Communication("127.0.0.1", false, second));
				try
				{
					launcher.StartAll();
					Assert.True(Wait.For(() => firstStatus.RunAsync().Result && secondStatus.RunAsync().Result));
					// Stopping by port must leave the other node answering; the second node is
					// checked once rather than awaited.
					launcher.Stop(first);
					Assert.True(Wait.For(() => !firstStatus.RunAsync().Result));
					Assert.True(secondStatus.RunAsync().Result);
					Assert.True(File.Exists(settings.Root.File("logs/worker_node_" + second + ".log")));
					launcher.Start(first);
					Assert.True(Wait.For(() => firstStatus.RunAsync().Result));
				}
				finally
				{
					// StopAll takes the ports explicitly and runs in finally, so a failed
					// assertion does not leave nodes running.
					launcher.StopAll(new[] { first, second });
				}
				Assert.True(Wait.For(() => !firstStatus.RunAsync().Result && !secondStatus.RunAsync().Result));
			}
		}

		[Fact]
		public void WorkerLauncherWithoutTheStartScriptThrows()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new TempFolder())
			{
				var launcher = Elysium.WorkerNode.WorkerLauncher.Create(install.Path, Elysium.WorkerNode.SettingUtilityWrapper.Load());
				// With no start script in the install folder, StartAll throws; the exception is
				// compared by type name only.
				Assert.Equal("StartWorkerNodeBatNotFoundException", Assert.ThrowsAny<Exception>(() => launcher.StartAll()).GetType().Name);
			}
		}

		[Fact]
		public void SlaveNodeWorkerLauncherRunsWorkerLauncherExeWithModeAndPort()
		{
			using (var folder = new TempFolder())
			{
				// The script appends its arguments to arguments.txt beside itself and exits with
				// 3. Each call therefore returns 3, and the file gets one line per run, in call
				// order.
				folder.Script("WorkerLauncher.exe", "echo \"$@\" >> \"$(dirname \"$0\")/arguments.txt\"\nexit 3");
				var launcher = new SlaveNodeWorkerLauncher(folder.Path);
				Assert.Equal(3, launcher.StartAll());
				Assert.Equal(3, launcher.StopAll());
				// CreateStartProcess only builds the process. The test starts it and waits for it,
				// so its line is written last.
				var start = launcher.CreateStartProcess(43001);
				start.Start();
				start.WaitForExit();
				Assert.Equal(new[] { "/Mode=start", "/Mode=stop", "/Mode=start /ListenPort=43001" }, File.ReadAllLines(folder.File("arguments.txt")));
			}
		}

		[Fact]
		public void StatusCheckersPingTheNodeOverHttpAndHttps()
		{
			using (var temp = new TempFolder())
			using (var plain = new WorkerNodeStandIn())
			using (var tls = new WorkerNodeStandIn(WorkerNodeStandIn.CreateCertificate(temp)))
			{
				Assert.True(new StatusChecker(new Communication("0.0.0.0", false, plain.Port)).RunAsync().Result);
				Assert.True(new StatusChecker(new Communication(null, true, tls.Port)).RunAsync().Result);
				// Plain HTTP to the TLS port fails. Port 70000, above the 65535 maximum, yields
				// false rather than an exception.
				Assert.False(new StatusChecker(new Communication("127.0.0.1", false, tls.Port)).RunAsync().Result);
				Assert.False(new StatusChecker(new Communication("127.0.0.1", false, 70000)).RunAsync().Result);

				var checker = new SlaveNodeStatusChecker(new SlaveNodeCommunication("127.0.0.1", false, plain.Port));
				Assert.True(checker.RunAsync().Result);
				// Update swaps the connection of an existing checker, so one instance is pointed
				// in turn at plain, TLS and an unused port.
				checker.Update(new SlaveNodeCommunication("127.0.0.1", true, tls.Port));
				Assert.True(checker.RunAsync().Result);
				checker.Update(new SlaveNodeCommunication("127.0.0.1", true, WorkerNodeStandIn.FreePort()));
				Assert.False(checker.RunAsync().Result);
			}
		}

		[Fact]
		public void SlaveNodeStatusConnectsToTheListenPort()
		{
			// A null definition is enough here, since GetStatus uses only the listen port and the
			// protocol version.
			var node = new Elysium.SlaveNode.SlaveNode(null) { WorkerProtocolVersion = 1 };
			using (var standIn = new WorkerNodeStandIn())
			{
				node.ListenPort = standIn.Port;
				Assert.Equal(Elysium.SlaveNode.SlaveNode.RunStatus.Running, node.GetStatus());
			}
			// Once standIn is disposed, the same port reports Stopped, and so does the
			// out-of-range port 70000.
			Assert.Equal(Elysium.SlaveNode.SlaveNode.RunStatus.Stopped, node.GetStatus());
			node.ListenPort = 70000;
			Assert.Equal(Elysium.SlaveNode.SlaveNode.RunStatus.Stopped, node.GetStatus());

			// Port 0 lets the system choose a free IPv6 loopback port, which is read back from
			// LocalEndpoint.
			var ipv6 = new System.Net.Sockets.TcpListener(System.Net.IPAddress.IPv6Loopback, 0);
			ipv6.Start();
			// The listener is IPv6-only, so Running proves the variable switched GetStatus to
			// IPv6. The variable is process-wide, so finally clears it before other tests run.
			System.Environment.SetEnvironmentVariable("ELY_CANVAS_USE_IPV6", "1");
			try
			{
				node.ListenPort = ((System.Net.IPEndPoint)ipv6.LocalEndpoint).Port;
				Assert.Equal(Elysium.SlaveNode.SlaveNode.RunStatus.Running, node.GetStatus());
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("ELY_CANVAS_USE_IPV6", null);
				ipv6.Stop();
			}
		}
	}
}
