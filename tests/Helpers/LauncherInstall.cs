using System;
using System.IO;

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
			folder.CopyPrograms("bin", "start-worker-node.bat", "start-worker.bat", "worker-node-standin.py");
			if (withDefinition)
			{
				Directory.CreateDirectory(folder.File("config"));
				File.Copy(WorkerNodeLibrary.DefinitionTests.DefinitionPath, folder.File("config/AsfalisConfig_Setting.xml"));
			}
		}

		public string Driver => folder.File("bin/LauncherDriver.exe");

		/// <summary>Runs LauncherViewModel with the arguments; returns ErrorCode and the messages.</summary>
		public int Run(string arguments, out string output) => ProgramRun.Run(Driver, arguments, out output);

		public void Dispose() => folder.Dispose();
	}
}
