/*
 * Runs StatusChecker.exe as its own process and checks its exit codes: 0 for a node that answers
 * on the /Port port, 1 for a node that does not answer or settings that cannot load, and the
 * failure code for help or bad arguments. Settings come from SettingsEnvironment through the
 * inherited ELY_SETTING_UTILITY_DIR.
 */
using System;
using Elysium.Tests.Helpers;
using Xunit;

namespace Elysium.Tests.StatusCheckerProgram
{
	public class StatusCheckerProgramTests
	{
		// 9999 as a Linux parent sees it.
		private const int FailedToCheck = 9999 % 256;

		[Fact]
		public void PortOfARunningNodeAnswersZeroAndOfAStoppedOneOne()
		{
			using (var settings = new SettingsEnvironment())
			{
				string output;
				using (var node = new WorkerNodeStandIn())
				{
					settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", node.Port);
					// Both /Port and /port are accepted, so the option name does not depend on
					// case.
					Assert.Equal(0, ProgramRun.Run("StatusChecker.exe", "/Port=" + node.Port, out output));
					Assert.Equal(0, ProgramRun.Run("StatusChecker.exe", "/port=" + node.Port, out output));
				}
				Assert.Equal(1, ProgramRun.Run("StatusChecker.exe", "/Port=" + WorkerNodeStandIn.FreePort(), out output));
			}
		}

		[Fact]
		public void TlsSettingsMakeTheCheckGoOverHttps()
		{
			using (var settings = new SettingsEnvironment())
			using (var node = new WorkerNodeStandIn(WorkerNodeStandIn.CreateCertificate(settings.Root)))
			{
				string output;
				settings.WriteServiceConfig(@"bind_address=""127.0.0.1""", node.Port);
				// Without TLS paths in the settings, the checker uses plain HTTP, which the TLS
				// node does not answer; once the certificate and key paths are written, the same
				// check goes over HTTPS and answers 0.
				Assert.Equal(1, ProgramRun.Run("StatusChecker.exe", "/Port=" + node.Port, out output));
				settings.WriteServiceConfig($@"bind_address=""127.0.0.1"" tls_certificate_path=""{settings.Root.File("node.crt")}"" tls_private_key_path=""{settings.Root.File("node.key")}""", node.Port);
				Assert.Equal(0, ProgramRun.Run("StatusChecker.exe", "/Port=" + node.Port, out output));
			}
		}

		[Fact]
		public void SettingsThatCannotLoadCountAsStopped()
		{
			// With no settings directory, the checker counts the node as stopped (1) instead of
			// returning the failure code.
			Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", null);
			string output;
			Assert.Equal(1, ProgramRun.Run("StatusChecker.exe", "/Port=43001", out output));
		}

		[Fact]
		public void MissingPortOrHelpShowsTheHelpAndFails()
		{
			string output;
			// Exit status 9999 is seen here as 9999 % 256 = 15; "/?" prints the usage text first.
			Assert.Equal(FailedToCheck, ProgramRun.Run("StatusChecker.exe", "/?", out output));
			Assert.StartsWith("Usage : StatusChecker.exe [/Port] [/?]", output);
			Assert.Equal(FailedToCheck, ProgramRun.Run("StatusChecker.exe", "", out output));
			Assert.Contains("9999 : Failed to check WorkerNode", output);
			// A zero port, a port that is not a number and an unknown option all give the failure
			// code.
			Assert.Equal(FailedToCheck, ProgramRun.Run("StatusChecker.exe", "/Port=0", out output));
			Assert.Equal(FailedToCheck, ProgramRun.Run("StatusChecker.exe", "/Port=abc", out output));
			Assert.Equal(FailedToCheck, ProgramRun.Run("StatusChecker.exe", "/Unknown=1", out output));
		}
	}
}
