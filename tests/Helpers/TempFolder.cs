using System;
using System.IO;
using System.Linq;

namespace Elysium.Tests.Helpers
{
	/// <summary>A fresh folder under the temp folder, removed on dispose.</summary>
	public sealed class TempFolder : IDisposable
	{
		public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "elysium-tests-" + Guid.NewGuid().ToString("N"));

		public TempFolder()
		{
			Directory.CreateDirectory(Path);
		}

		public string File(string name) => System.IO.Path.Combine(Path, name);

		/// <summary>Writes an executable shell script with the given body; returns its path.</summary>
		public string Script(string name, string body)
		{
			var path = File(name);
			System.IO.File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
			MakeExecutable(path);
			return path;
		}

		/// <summary>
		/// Copies the programs built beside the tests, and the named stubs/bin stand-ins (kept
		/// executable), into the subfolder; returns the subfolder.
		/// </summary>
		public string CopyPrograms(string subfolder, params string[] stubs)
		{
			var target = Directory.CreateDirectory(File(subfolder)).FullName;
			foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
			{
				System.IO.File.Copy(file, System.IO.Path.Combine(target, System.IO.Path.GetFileName(file)));
			}
			foreach (var stub in stubs)
			{
				var path = System.IO.Path.Combine(target, stub);
				System.IO.File.Copy(WorkerNodeStandIn.Stub(stub), path);
				MakeExecutable(path);
			}
			return target;
		}

		private static void MakeExecutable(string path) =>
			System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();

		public void Dispose()
		{
			try { Directory.Delete(Path, true); } catch (IOException) { }
		}
	}
}
