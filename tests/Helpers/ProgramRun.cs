using System;
using System.Diagnostics;
using System.IO;

namespace Elysium.Tests.Helpers
{
	/// <summary>Runs one of the built programs (copied beside the tests) as its own process.</summary>
	public static class ProgramRun
	{
		public static string Path(string exe) => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);

		/// <summary>Runs the program with the arguments; returns its exit code, and its output in output.</summary>
		public static int Run(string exe, string arguments, out string output)
		{
			var startInfo = new ProcessStartInfo(Path(exe), arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (var process = Process.Start(startInfo))
			{
				var error = process.StandardError.ReadToEndAsync();
				output = process.StandardOutput.ReadToEnd() + error.Result;
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
