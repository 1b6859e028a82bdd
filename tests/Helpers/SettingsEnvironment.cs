/*
 * Gives each test its own settings tree under a temporary folder and points
 * ELY_SETTING_UTILITY_DIR at it in this process, so code run here and any child process started
 * afterwards find it. Settings go as key=value lines into settings.ini files under scope, app and
 * version folders. ServiceConfig.xml is built with one service group per port. Dispose clears the
 * variable, then deletes the tree.
 */
using System;
using System.IO;
using System.Linq;

namespace Elysium.Tests.Helpers
{
	/// <summary>
	/// A filled settings stand-in (stubs/SettingUtility) for one test: ELY_SETTING_UTILITY_DIR
	/// points at a fresh folder until dispose.
	/// </summary>
	public sealed class SettingsEnvironment : IDisposable
	{
		public const string Version = "EX8.2";
		public TempFolder Root { get; } = new TempFolder();

		public SettingsEnvironment()
		{
			Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", Root.Path);
		}

		/// <summary>
		/// Creates the folder on demand; Folder() gives Root/machine/WorkerNode/EX8.2.
		/// </summary>
		public string Folder(string app = "WorkerNode", string scope = "machine")
		{
			var folder = Path.Combine(Root.Path, scope, app, Version);
			Directory.CreateDirectory(folder);
			return folder;
		}

		public void Set(string key, string value, string app = "Common", string scope = "machine")
		{
			// Appends lines, so setting a key twice leaves both lines in the file.
			File.AppendAllText(Path.Combine(Folder(app, scope), "settings.ini"), key + "=" + value + Environment.NewLine);
		}

		/// <summary>Writes ServiceConfig.xml into the WorkerNode settings folder; returns its path.</summary>
		public string WriteServiceConfig(string workerConfigurationAttributes, params int[] ports)
		{
			// Overwrites any earlier file, so a test can rewrite the configuration between runs.
			var path = Path.Combine(Folder(), "ServiceConfig.xml");
			File.WriteAllText(path, ServiceConfigXml(workerConfigurationAttributes, ports));
			return path;
		}

		public static string ServiceConfigXml(string workerConfigurationAttributes, params int[] ports)
		{
			// Each port adds an outer group whose label, listen_port and guid come from the port,
			// holding one node with an enabled service and a disabled one; with no ports,
			// ServiceGroupList is left empty.
			var groups = string.Concat(ports.Select(port => $@"
    <ServiceGroup id=""3DxSUITE"" label=""node{port}"" listen_port=""{port}"" guid=""guid-{port}"">
      <LocalData>
        <Item key=""cad_info_nx2enf_NX12"" type=""map"" value=""""><Item key=""Cad_Install_Dir"" value=""/opt/nx"" /></Item>
      </LocalData>
      <ServiceGroup id=""node{port}"" label=""node{port}"">
        <LocalData>
          <Item key=""InstallDir"" type=""directory"" value=""/opt/modules"" />
          <Item key=""CustomDir"" type=""directory"" value=""/opt/custom"" />
          <Item key=""LANG"" type=""environment_variable"" value=""C"" />
          <Item key=""LogLevel"" value=""debug"" />
        </LocalData>
        <ServiceList>
          <Service id=""nx2enf"" label=""NX to ENF"">
            <LocalData><Item key=""cad_info"" type=""string"" value=""cad_info_nx2enf_NX12"" /></LocalData>
            <ServiceModifier id=""NX12"" label="""" />
          </Service>
          <Service id=""simplify"" label=""Simplify"" enabled=""false"" />
        </ServiceList>
      </ServiceGroup>
    </ServiceGroup>"));
			// The attribute string is inserted unchanged, so callers must pass well-formed, quoted
			// XML attributes.
			return $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<ConfigInfo>
  <Property>
    <Version version=""1"" build_version=""0"" />
    <WorkerConfiguration {workerConfigurationAttributes} />
  </Property>
  <ServiceGroupList>{groups}
  </ServiceGroupList>
</ConfigInfo>";
		}

		public void Dispose()
		{
			// Cleared before deleting, so no later test in this process sees a path to a removed
			// folder.
			Environment.SetEnvironmentVariable("ELY_SETTING_UTILITY_DIR", null);
			Root.Dispose();
		}
	}
}
