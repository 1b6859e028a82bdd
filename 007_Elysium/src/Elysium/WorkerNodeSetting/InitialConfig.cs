/*
 * Resolves the folders and files the setting tool works with, taking each path from the setting
 * utility and falling back to a folder under the install root, which is the parent of the
 * executable's folder. The log folder is resolved and created once, in the constructor. The config
 * folder is created on every read. The definition, module and custom component folders only fall
 * back and are never created here.
 */
using Elysium.WorkerNode;
using System.IO;
using System.Windows.Forms;

namespace Elysium.WorkerNodeSetting
{
	public class InitialConfig
	{
		private readonly ISettingUtility settingUtil;

		internal readonly string LogFolder;

		public InitialConfig(ISettingUtility settingUtility)
		{
			settingUtil = settingUtility;
			var logFolder = settingUtil.LogDirectory;
			if (string.IsNullOrEmpty(logFolder))
			{
				// With the executable in <root>\bin, this gives <root>\log.
				logFolder = Path.Combine(InstallFolder, "log");
			}
			if (!Directory.Exists(logFolder))
			{
				Directory.CreateDirectory(logFolder);
			}
			LogFolder = logFolder;
		}

		/// <summary>
		/// GetFullPath collapses the "..", so an executable in &lt;root&gt;\bin resolves to
		/// &lt;root&gt;.
		/// </summary>
		internal string InstallFolder => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), ".."));

		public string DefinitionFolder
		{
			get
			{
				var folder = settingUtil.DefinitionDirectory;
				// Unlike the module and custom component folders, a configured definition folder
				// that does not exist on disk also falls back to <root>\config.
				if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
				{
					return folder;
				}
				return Path.Combine(InstallFolder, "config");
			}
		}

		internal string ConfigFolder
		{
			get
			{
				var folder = settingUtil.SettingsDirectory;
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				return folder;
			}
		}

		internal string ModuleFolder
		{
			get
			{
				var folder = settingUtil.ComponentModuleDirectory;
				if (string.IsNullOrEmpty(folder))
				{
					return Path.Combine(InstallFolder, "module");
				}
				return folder;
			}
		}

		internal string CustomComponentFolder
		{
			get
			{
				var folder = settingUtil.CustomComponentDirectory;
				if (string.IsNullOrEmpty(folder))
				{
					return Path.Combine(InstallFolder, "data", "custom");
				}
				return folder;
			}
		}

		internal string LicenseFile => settingUtil.LicenseFile;

		internal string ThirdPartyNoticesPath => settingUtil.ThirdPartyNoticesPath;
	}
}
