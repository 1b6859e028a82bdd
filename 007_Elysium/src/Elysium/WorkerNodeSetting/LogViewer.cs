using Elysium.WorkerNodeSetting.Properties;
using System.Diagnostics;
using System.IO;

namespace Elysium.WorkerNodeSetting
{
	/// <summary>
	/// Opens log files in the configured viewer, falling back to the application default when the
	/// configured path no longer exists.
	/// </summary>
	class LogViewer : ILogViewer
	{
		private readonly Settings settings;

		internal LogViewer(Settings settings)
		{
			this.settings = settings;
		}

		public string Path
		{
			get => settings.LogViewer;
			set => settings.LogViewer = value;
		}

		public void Open(string logFilePath)
		{
			var psi = new ProcessStartInfo()
			{
				UseShellExecute = true,
			};

			// A stale or empty viewer path would make Process.Start fail, so only an existing file
			// is used; otherwise the shipped default viewer is.
			if (File.Exists(settings.LogViewer))
			{
				psi.FileName = settings.LogViewer;
			}
			else
			{
				psi.FileName = (string)settings.Properties["LogViewer"].DefaultValue;
			}

			// Quoted so a log path containing spaces reaches the viewer as one argument.
			psi.Arguments = "\"" + logFilePath + "\"";
			Process.Start(psi);
		}

		public void Save()
		{
			settings.Save();
		}
	}
}
