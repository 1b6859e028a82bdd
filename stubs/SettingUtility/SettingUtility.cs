// Stand-in for the outside settings library Elysium.SettingUtility (V1 and V2), which can't be had
// here. It keeps the members that 006's SettingUtilityWrappers call and really stores the values,
// in plain files under the folder that the environment variable ELY_SETTING_UTILITY_DIR names:
//   <root>/<machine|user>/<app name or Common>/<version>/settings.ini   Key=Value lines
//   <root>/<machine|user>/<app name or Common>/<version>/cad_settings.txt   four tab-separated columns a line
// The folder <root>/<scope>/<app>/<version> is also the settings folder GetSettingsDirectory gives.
// Load throws when the variable is unset or its folder is missing. Every call returns 0 on
// success and 1 when the value is not there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Elysium.SettingUtility
{
	public static class V1
	{
		public interface ISettingUtility
		{
			int GetSettingsDirectory(out string directory, int scope, string appName, string appVersion);
			int ReadSettings(string key, out string value, int scope, string appName, string appVersion);
			int ReadAllCadSettings(out List<Tuple<string, string, string, string>> cadSettings, int scope, string appName, string appVersion);
			int WriteAllCadSettingsAtOnce(List<Tuple<string, string, string, string>> cadSettings, int scope, string appName, string appVersion);
		}

		public static ISettingUtility Load() => FileSettingUtility.Open();
	}

	public static class V2
	{
		public enum Scope
		{
			Machine,
			User,
			Auto,
		}

		public interface ISettingUtility : V1.ISettingUtility
		{
			int WriteSettings(string key, string value, int scope, string appName, string appVersion);
		}

		public static ISettingUtility Load() => FileSettingUtility.Open();
	}

	internal sealed class FileSettingUtility : V2.ISettingUtility
	{
		public const string RootVariable = "ELY_SETTING_UTILITY_DIR";
		private readonly string root;

		private FileSettingUtility(string root)
		{
			this.root = root;
		}

		internal static FileSettingUtility Open()
		{
			var root = Environment.GetEnvironmentVariable(RootVariable);
			if (string.IsNullOrEmpty(root))
			{
				throw new InvalidOperationException(RootVariable + " is not set");
			}
			if (!Directory.Exists(root))
			{
				throw new DirectoryNotFoundException(root);
			}
			return new FileSettingUtility(root);
		}

		private string Folder(V2.Scope scope, string appName, string appVersion)
		{
			var scopeName = scope == V2.Scope.User ? "user" : "machine";
			return Path.Combine(root, scopeName, appName ?? "Common", appVersion ?? "");
		}

		/// <summary>Auto reads the user scope first, then the machine scope; writes go to the user scope.</summary>
		private IEnumerable<string> ReadFolders(int scope, string appName, string appVersion)
		{
			if ((V2.Scope)scope == V2.Scope.Auto)
			{
				yield return Folder(V2.Scope.User, appName, appVersion);
				yield return Folder(V2.Scope.Machine, appName, appVersion);
			}
			else
			{
				yield return Folder((V2.Scope)scope, appName, appVersion);
			}
		}

		private string WriteFolder(int scope, string appName, string appVersion)
		{
			var folder = Folder((V2.Scope)scope == V2.Scope.Auto ? V2.Scope.User : (V2.Scope)scope, appName, appVersion);
			Directory.CreateDirectory(folder);
			return folder;
		}

		public int GetSettingsDirectory(out string directory, int scope, string appName, string appVersion)
		{
			directory = WriteFolder(scope, appName, appVersion);
			return 0;
		}

		private static Dictionary<string, string> ReadIni(string folder)
		{
			var path = Path.Combine(folder, "settings.ini");
			var values = new Dictionary<string, string>();
			if (File.Exists(path))
			{
				foreach (var line in File.ReadAllLines(path))
				{
					var at = line.IndexOf('=');
					if (at > 0)
					{
						values[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
					}
				}
			}
			return values;
		}

		public int ReadSettings(string key, out string value, int scope, string appName, string appVersion)
		{
			foreach (var folder in ReadFolders(scope, appName, appVersion))
			{
				if (ReadIni(folder).TryGetValue(key, out value))
				{
					return 0;
				}
			}
			value = null;
			return 1;
		}

		public int WriteSettings(string key, string value, int scope, string appName, string appVersion)
		{
			var folder = WriteFolder(scope, appName, appVersion);
			var values = ReadIni(folder);
			values[key] = value;
			File.WriteAllLines(Path.Combine(folder, "settings.ini"), values.Select(v => v.Key + "=" + v.Value));
			return 0;
		}

		public int ReadAllCadSettings(out List<Tuple<string, string, string, string>> cadSettings, int scope, string appName, string appVersion)
		{
			foreach (var folder in ReadFolders(scope, appName, appVersion))
			{
				var path = Path.Combine(folder, "cad_settings.txt");
				if (File.Exists(path))
				{
					cadSettings = File.ReadAllLines(path)
						.Select(line => line.Split('\t'))
						.Where(columns => columns.Length == 4)
						.Select(c => Tuple.Create(c[0], c[1], c[2], c[3]))
						.ToList();
					return 0;
				}
			}
			cadSettings = new List<Tuple<string, string, string, string>>();
			return 1;
		}

		public int WriteAllCadSettingsAtOnce(List<Tuple<string, string, string, string>> cadSettings, int scope, string appName, string appVersion)
		{
			var folder = WriteFolder(scope, appName, appVersion);
			File.WriteAllLines(Path.Combine(folder, "cad_settings.txt"),
				cadSettings.Select(t => string.Join("\t", t.Item1, t.Item2, t.Item3, t.Item4)));
			return 0;
		}
	}
}
