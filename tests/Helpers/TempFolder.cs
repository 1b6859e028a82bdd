using System;
using System.IO;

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
			System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
			return path;
		}

		public void Dispose()
		{
			try { Directory.Delete(Path, true); } catch (IOException) { }
		}
	}
}
