/*
 * Runs the launcher executable end to end through LauncherInstall.Run, which returns an exit code
 * and hands back the captured output, against a ServiceConfig.xml that SettingsEnvironment writes.
 * Each test writes the configuration first and then runs start, stop, enable or disable modes. It
 * then checks exit codes, output text and whether nodes answer a status ping. Running is the
 * liveness probe, and Wait.For retries it because a node comes up or goes down some time after the
 * launcher returns. Services reads the written XML back to see what enable and disable changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode;
using Xunit;

namespace Elysium.Tests.WorkerLauncher
{
	public class LauncherViewModelTests
	{
		/// <summary>
		/// Blocks on the asynchronous ping with .Result. The false second argument is the
		/// plain-HTTP choice, since the status tests show that true reaches only the TLS node.
		/// </summary>
		private static bool Running(int port) => new StatusChecker(new Communication("127.0.0.1", false, port)).RunAsync().Result;

		[Fact]
		public void StartAndStopAllNodesOrOneByPort()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new LauncherInstall())
			{
				// Two free ports give two nodes in one configuration, so stopping one by port can
				// be checked against the other.
				int first = WorkerNodeStandIn.FreePort(), second = WorkerNodeStandIn.FreePort();
				settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", first, second);
				string output;
				try
				{
					// A successful run reports the window as closed; the missing-configuration run
					// in UnknownPortAndMissingServiceConfigFail leaves it open instead.
					Assert.Equal(0, install.Run("/Mode=start /WorkerNum=2", out output));
					Assert.Contains("[window closed]", output);
					Assert.True(Wait.For(() => Running(first) && Running(second)));
					// Stopping by /ListenPort must affect only that node. The first node is
					// awaited until it is down, while the second is checked once without waiting
					// because it should never stop.
					Assert.Equal(0, install.Run("/Mode=stop /ListenPort=" + first, out output));
					Assert.True(Wait.For(() => !Running(first)));
					Assert.True(Running(second));
					Assert.Equal(0, install.Run("/Mode=start /ListenPort=" + first, out output));
					Assert.True(Wait.For(() => Running(first)));
					// The node restarted by port logs under the settings folder's log directory,
					// in a file named by its port, e.g. worker_node_43001.log for port 43001.
					Assert.True(File.Exists(Path.Combine(settings.Folder(), "log", "worker_node_" + first + ".log")));
				}
				finally
				{
					// A stop with no port runs in finally so that nodes do not outlive a failed
					// assertion; the wait after the block then confirms both nodes are down.
					Assert.Equal(0, install.Run("/Mode=stop", out output));
				}
				Assert.True(Wait.For(() => !Running(first) && !Running(second)));
			}
		}

		[Fact]
		public void WorkerProtocolOneRunsStartWorker()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new LauncherInstall())
			{
				var port = WorkerNodeStandIn.FreePort();
				var path = settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", port);
				// Inserts worker_protocol_version="1" just before the node's guid attribute, which
				// is located by its guid- prefix; a version-1 node is expected to start through
				// start-worker.bat.
				File.WriteAllText(path, File.ReadAllText(path).Replace(@"guid=""guid-", @"worker_protocol_version=""1"" guid=""guid-"));
				string output;
				Assert.Equal(0, install.Run("/Mode=start", out output));
				Assert.Contains("/bin/start-worker.bat", output);
				Assert.True(Wait.For(() => Running(port)));
				Assert.Equal(0, install.Run("/Mode=stop", out output));
				Assert.True(Wait.For(() => !Running(port)));
			}
		}

		[Fact]
		public void UnknownPortAndMissingServiceConfigFail()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new LauncherInstall())
			{
				string output;
				// With no ServiceConfig.xml, start exits with 1 and leaves the window open so the
				// message stays visible.
				Assert.Equal(1, install.Run("/Mode=start", out output));
				Assert.Contains("Failed to find ServiceConfig.xml", output);
				Assert.Contains("[window open]", output);
				settings.WriteServiceConfig("", 43001);
				// A port absent from the configuration gives exit code 2 for both start and stop;
				// only the stop output is checked for the message.
				Assert.Equal(2, install.Run("/Mode=start /ListenPort=43999", out output));
				Assert.Equal(2, install.Run("/Mode=stop /ListenPort=43999", out output));
				Assert.Contains("Failed to find slave node with listen port 43999", output);
			}
		}

		[Fact]
		public void EnableAndDisableRewriteServiceConfig()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new LauncherInstall())
			{
				var path = settings.WriteServiceConfig("", 43001, 43002);
				string output;
				// Enable with a port touches only that node, so the service appears under 43002
				// and not under 43001.
				Assert.Equal(0, install.Run("/Mode=enable /ListenPort=43002 /ServiceId=enf2catv5", out output));
				var services = Services(path);
				Assert.Contains("43002:enf2catv5", services);
				Assert.DoesNotContain("43001:enf2catv5", services);
				// Disable without a port acts on every node. No entry may contain :nx2enf, with or
				// without the :disabled suffix, so no Service element with that id may remain.
				Assert.Equal(0, install.Run("/Mode=disable /ServiceId=nx2enf", out output));
				Assert.DoesNotContain(Services(path), s => s.Contains(":nx2enf"));
			}
		}

		[Fact]
		public void EnableWithoutTheDefinitionFileFails()
		{
			using (var settings = new SettingsEnvironment())
			using (var install = new LauncherInstall(withDefinition: false))
			{
				settings.WriteServiceConfig("", 43001);
				string output;
				// The code is 999 reduced to the 8 bits a process exit status carries: 999 % 256 =
				// 231.
				Assert.Equal(999 % 256, install.Run("/Mode=enable /ServiceId=enf2catv5", out output));
			}
		}

		[Fact]
		public void HelpBadArgumentsAndMissingSettings()
		{
			using (var install = new LauncherInstall())
			{
				string output;
				using (new SettingsEnvironment())
				{
					// Both /? and an unparseable /ListenPort exit with 0 after printing their
					// text.
					Assert.Equal(0, install.Run("/?", out output));
					Assert.Contains("Usage : WorkerLauncher.exe [/Mode] [/ListenPort] [/NoWindow] [/ServiceId] [/?]", output);
					Assert.Equal(0, install.Run("/ListenPort=abc", out output));
					Assert.Contains("Bad value for /ListenPort", output);
					// /NoWindow closes the window even when the mode is unknown, and that run
					// exits with 231.
					Assert.Equal(999 % 256, install.Run("/Mode={restart} /NoWindow", out output));
					Assert.Contains("Unknow mode : {restart}", output);
					Assert.Contains("[window closed]", output);
				}
				// After the settings environment is disposed, start fails with 1, the same code as
				// the missing-configuration case.
				Assert.Equal(1, install.Run("/Mode=start", out output));
			}
		}

		private static string[] Services(string path)
		{
			var doc = new XmlDocument();
			doc.Load(path);
			// Flattens every service of every group into listen_port:id, adding :disabled when
			// enabled is "false", e.g. 43002:enf2catv5 or 43001:nx2enf:disabled. The inner path is
			// relative to each group, so it reads a nested ServiceGroup element.
			return doc.SelectNodes("/ConfigInfo/ServiceGroupList/ServiceGroup").Cast<XmlElement>()
				.SelectMany(g => g.SelectNodes("ServiceGroup/ServiceList/Service").Cast<XmlElement>()
					.Select(s => g.GetAttribute("listen_port") + ":" + s.GetAttribute("id") + (s.GetAttribute("enabled") == "false" ? ":disabled" : "")))
				.ToArray();
		}
	}
}
