/*
 * Loads one definition XML through two parsers, the node library's AsfalisConfigSetting and the
 * WorkerNodeDefinition alias. It checks that both pick labels by language and join each service to
 * its CAD information. DefinitionPath is the shared location of this file for the other test
 * classes.
 */
using System.IO;
using System.Linq;
using Elysium.SlaveNode;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode;
using Xunit;
using WorkerNodeDefinition = Elysium.WorkerNode.AsfalisConfigSetting.AsfalisConfigSetting;

namespace Elysium.Tests.WorkerNodeLibrary
{
	public class DefinitionTests
	{
		/// <summary>
		/// Resolved from the repository root, so these tests read the checked-in config file
		/// directly.
		/// </summary>
		public static string DefinitionPath => Path.Combine(WorkerNodeStandIn.RepositoryRoot, "006_Elysium", "config", "AsfalisConfig_Setting.xml");

		[Fact]
		public void SlaveNodeDefinitionLoadsLabelsPerLanguageAndMapsCadInfo()
		{
			var en = AsfalisConfigSetting.Load(DefinitionPath, "en");
			var ja = AsfalisConfigSetting.Load(DefinitionPath, "ja");
			Assert.Equal(new[] { "CATIA V5", "NX" }, en.CadInfoList.Select(c => c.Label));
			// Japanese labels come from the same file, here for the first CAD entry.
			Assert.Equal("CATIA V5 (カティア)", ja.CadInfoList[0].Label);
			var reader = en.ServiceList.Single(s => s.Id == "enf2catv5");
			Assert.Equal("ENF to CATIA V5", reader.Label);
			Assert.Equal("ENF から CATIA V5", ja.ServiceList.Single(s => s.Id == "enf2catv5").Label);
			Assert.True(reader.IsReader);
			// The id mapping catv5 -> catia joins the service to its CAD, and the writer-only config stays off the reader.
			Assert.Equal(new[] { "Cad_Install_Dir" }, reader.CadConfigurationList.Select(c => c.Key));
			Assert.Equal(new[] { "Cad_Install_Dir", "Startup_Env_File" }, en.ServiceList.Single(s => s.Id == "catv52enf").CadConfigurationList.Select(c => c.Key));
			var optimizer = en.ServiceList.Single(s => s.Id == "simplify");
			Assert.False(optimizer.IsAdapter);
			Assert.Equal("SIMP", optimizer.ElybatchScenarioProcessTag);
			// An optimizer's path ignores the CAD version, even null. An adapter's path embeds it:
			// V5R30 gives adapter/catv5/V5R30/enf2catv5.
			Assert.Equal("optimizer/simplify", optimizer.ComponentPath(null));
			Assert.Equal("adapter/catv5/V5R30/enf2catv5", reader.ComponentPath("V5R30"));
		}

		[Fact]
		public void WorkerNodeDefinitionLoadsLabelsPerLanguageAndMapsCadInfo()
		{
			var ja = WorkerNodeDefinition.Load(DefinitionPath, "ja");
			// The version property read from the file is 1.
			Assert.Equal(1, ja.VersionProperty.Version);
			Assert.Equal("NX (エヌエックス)", ja.CadInfoList[1].Label);
			var reader = ja.ServiceList.Single(s => s.Id == "enf2catv5");
			Assert.Equal("ENF から CATIA V5", reader.Label);
			Assert.Equal("catia", reader.CadInfoId);
			Assert.Equal(new[] { "Cad_Install_Dir" }, reader.CadConfigurationList.Select(c => c.Key));
			// The reader's install-dir entry is mandatory and typed Directory.
			Assert.True(reader.CadConfigurationList[0].Mandatory);
			Assert.Equal(ComponentConfigurationDefinitionType.Directory, reader.CadConfigurationList[0].ConfigType);
			var optimizer = ja.ServiceList.Single(s => s.Id == "simplify");
			// A service without a CAD has a null CadInfoId, and its single configuration is typed
			// Other.
			Assert.Null(optimizer.CadInfoId);
			Assert.Equal("簡略化", optimizer.Label);
			Assert.Equal(ComponentConfigurationDefinitionType.Other, optimizer.CadConfigurationList.Single().ConfigType);
			// Loading with fr still yields a non-empty English label for nx2enf.
			Assert.Equal("NX to ENF", WorkerNodeDefinition.Load(DefinitionPath, "fr").ServiceList.Single(s => s.Id == "nx2enf").Label);
		}
	}
}
