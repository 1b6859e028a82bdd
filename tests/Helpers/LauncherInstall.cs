using System;
using System.IO;
using System.Linq;

namespace Elysium.Tests.Helpers
{
	/// <summary>
	/// An install folder for 009 as on Windows: bin/ holds WorkerLauncher.exe, its libraries, the
	/// LauncherDriver and the worker node's script stand-ins; config/ the definition file.
	/// </summary>
	public sealed class LauncherInstall : IDisposable
	{
		private readonly TempFolder folder = new TempFolder();

		public LauncherInstall(bool withDefinition = true)
		{
			var bin = Directory.CreateDirectory(folder.File("bin")).FullName;
			foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
			{
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
			}
			foreach (var script in new[] { "start-worker-node.bat", "start-worker.bat", "worker-node-standin.py" })
			{
				File.Copy(WorkerNodeStandIn.Stub(script), Path.Combine(bin, script));
				System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(bin, script) + "\"").WaitForExit();
			}
			if (withDefinition)
			{
				Directory.CreateDirectory(folder.File("config"));
				File.Copy(Path.Combine(WorkerNodeStandIn.RepositoryRoot, "006_Elysium", "config", "AsfalisConfig_Setting.xml"), folder.File("config/AsfalisConfig_Setting.xml"));
			}
		}

		public string Driver => folder.File("bin/LauncherDriver.exe");

		/// <summary>Runs LauncherViewModel with the arguments; returns ErrorCode and the messages.</summary>
		public int Run(string arguments, out string output)
		{
			var startInfo = new System.Diagnostics.ProcessStartInfo(Driver, arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			using (var process = System.Diagnostics.Process.Start(startInfo))
			{
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		public void Dispose() => folder.Dispose();
	}
}
