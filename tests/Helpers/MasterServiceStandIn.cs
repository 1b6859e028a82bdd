using System;
using System.Diagnostics;
using System.Threading;
using RabbitMQ.Client;

namespace Elysium.Tests.Helpers
{
	/// <summary>
	/// Runs stubs/MasterService on the local broker for a worker group of its own, until dispose.
	/// </summary>
	public sealed class MasterServiceStandIn : IDisposable
	{
		public string WorkerGroup { get; } = "test" + Guid.NewGuid().ToString("N").Substring(0, 8);
		private readonly Process process;

		public MasterServiceStandIn(string enabledServices = "")
		{
			process = Process.Start(new ProcessStartInfo(ProgramRun.Path("MasterServiceStandIn.exe"), $"localhost {WorkerGroup} {enabledServices}")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
			});
			// The stand-in prints its queue once it consumes.
			var line = process.StandardOutput.ReadLine();
			if (line == null || !line.StartsWith("master service stand-in"))
			{
				throw new InvalidOperationException("master service stand-in did not start: " + line);
			}
			new Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
		}

		public static IConnection Connect() => new ConnectionFactory { HostName = "localhost" }.CreateConnection();

		public void Dispose()
		{
			try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
		}
	}
}
