/*
 * Checks how nodes built from the shared definition file list, enable and persist components. Each
 * test builds a fresh SlaveNode from the English definition and finds adapters by CAD version in
 * the component table. It then works on that node: enabling and disabling, filling mandatory
 * values, scanning module and custom folders, or saving CAD settings through
 * SettingUtilityConfigMapper and reading them back into a new node. The last test covers the
 * static conversions between settings tuples and configuration records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elysium.SlaveNode;
using Elysium.Tests.Helpers;
using Xunit;

namespace Elysium.Tests.WorkerNodeLibrary
{
	public class ComponentTests
	{
		/// <summary>
		/// Loads the definition again on each call, so no two nodes share component objects.
		/// </summary>
		private static SlaveNode.SlaveNode NewNode() => new SlaveNode.SlaveNode(AsfalisConfigSetting.Load(DefinitionTests.DefinitionPath, "en"));

		/// <summary>
		/// Rows keep their component object in the Component column. OfType drops rows of other
		/// kinds, such as the heading rows, and Single throws if a CAD version has no adapter or
		/// more than one.
		/// </summary>
		private static AdapterComponent Adapter(SlaveNode.SlaveNode node, string cadVersion) =>
			node.AsfalisSetting.ComponentTable.Rows.Cast<System.Data.DataRow>().Select(r => r["Component"]).OfType<AdapterComponent>().Single(c => c.CadVersionId == cadVersion);

		[Fact]
		public void NodeListsOptimizersAndOneAdapterPerCadVersionAndEnablesThem()
		{
			var node = NewNode();
			// The V5R30 adapter supports both directions; its writer and reader paths differ only
			// in the last segment.
			var catia = Adapter(node, "V5R30");
			Assert.Equal("CATIA V5 - V5-6R2020", catia.DisplayName);
			Assert.Equal("adapter/catv5/V5R30/catv52enf", catia.WriterComponentPath);
			Assert.Equal("adapter/catv5/V5R30/enf2catv5", catia.ReaderComponentPath);
			Assert.True(catia.HasHelpMessages);
			// The NX12 adapter has no reader.
			Assert.False(Adapter(node, "NX12").ReaderSupported);
			using (var temp = new TempFolder())
			{
				// A service without a CAD version, of a CAD listed with labelled versions.
				var path = temp.File("AsfalisConfig_Setting.xml");
				// Blanks the cad_version of the nx2enf service in a copy of the definition. The
				// adapter must still be found as NX12 and keep its labelled display name.
				File.WriteAllText(path, File.ReadAllText(DefinitionTests.DefinitionPath).Replace(@"cad_version=""NX12"" component_path=""adapter/nx/NX12/nx2enf""", @"cad_version="""" component_path=""adapter/nx/NX12/nx2enf"""));
				Assert.Equal("NX - NX 12", Adapter(new SlaveNode.SlaveNode(AsfalisConfigSetting.Load(path, "en")), "NX12").DisplayName);
			}

			// A new node starts with nothing enabled, and enabling registers the same instance
			// that was passed in.
			Assert.Empty(node.AsfalisSetting.EnabledComponents);
			node.EnableAsfalisComponent(catia);
			Assert.Same(catia, node.AsfalisSetting.EnabledComponents.Single());
			catia.UseWriter = true;
			// With the writer in use, the node counts as unconfigured until every Cad_Install_Dir
			// entry, across all of the adapter's services, has a value.
			Assert.False(node.AreAllMandatoryConfigurationsConfigured);
			foreach (var config in catia.ServiceToCadConfigurationList.Values.SelectMany(c => c).Where(c => c.Keyword == "Cad_Install_Dir"))
			{
				config.Value = "/opt/catia";
			}
			Assert.True(node.AreAllMandatoryConfigurationsConfigured);
			// Lookup needs the service id and the CAD version, and returns the enabled instance
			// itself.
			Assert.Same(catia, node.AsfalisSetting.FindEnabledComponentByServiceId("enf2catv5", new Elysium.Notification.Notifier(), "V5R30"));
			node.DisableAsfalisComponent(catia);
			Assert.Empty(node.AsfalisSetting.EnabledComponents);
		}

		[Fact]
		public void InstalledComponentsAreFoundUnderTheModuleFolderAndCustomOnesFromCmpFiles()
		{
			using (var modules = new TempFolder())
			using (var custom = new TempFolder())
			{
				// Only the nx2enf folder exists under the module folder, and one .cmp file exists
				// in the custom folder. The custom component is named from the file, so my_checker
				// becomes My Checker.
				Directory.CreateDirectory(modules.File("adapter/nx/NX12/nx2enf"));
				File.WriteAllText(custom.File("my_checker.cmp"), "");
				var node = NewNode();
				node.AsfalisSetting.ModuleFolder = modules.Path;
				node.AsfalisSetting.CustomFolder = custom.Path;
				Assert.True(node.UpdateInstalledStatus());
				node.HideNotInstalledComponents();
				var shown = node.AsfalisSetting.ComponentTable.DisabledView.ToTable().Rows.Cast<System.Data.DataRow>().Select(r => r["Component"].ToString()).ToList();
				// Hiding keeps the three heading rows plus the one installed adapter and the
				// custom component, in table order.
				Assert.Equal(new[] { "----- Optimizer -----", "----- Adapter -----", "NX - NX 12", "----- CustomComponent -----", "My Checker" }, shown);
				node.ShowHiddenComponents();
				// Showing hidden rows brings the view to 8 rows: the 5 listed above plus 3 that
				// were hidden.
				Assert.Equal(8, node.AsfalisSetting.ComponentTable.DisabledView.Count);
			}
		}

		[Fact]
		public void CadSettingsAreSavedFromNodesAndFillEmptyValues()
		{
			using (var settings = new SettingsEnvironment())
			{
				var definition = AsfalisConfigSetting.Load(DefinitionTests.DefinitionPath, "en");
				var wrapper = new SlaveNode.SettingUtilityWrapper(ProductInfo.Name(), ProductInfo.ExVersion());
				var mapper = new SettingUtilityConfigMapper(wrapper, definition);
				var node = new SlaveNode.SlaveNode(definition);
				var catia = Adapter(node, "V5R28");
				node.EnableAsfalisComponent(catia);
				foreach (var config in catia.ServiceToCadConfigurationList.Values.SelectMany(c => c))
				{
					config.Value = config.Keyword == "Cad_Install_Dir" ? "/opt/catia" : "/opt/catia/env.txt";
				}
				// Saving writes one tuple per value: CAD id, CAD version, settings keyword and
				// value. Cad_Install_Dir becomes CadInstallDir, and the writer's Startup_Env_File
				// gets the ElybatchConfig_writer_ prefix.
				Assert.True(mapper.SaveCadConfiguration(new List<SlaveNode.SlaveNode> { node }));
				var saved = new SlaveNode.SettingUtilityWrapper(ProductInfo.Name(), ProductInfo.ExVersion()).CadSettings;
				Assert.Contains(Tuple.Create("114", "V5R28", "CadInstallDir", "/opt/catia"), saved);
				Assert.Contains(Tuple.Create("114", "V5R28", "ElybatchConfig_writer_Startup_Env_File", "/opt/catia/env.txt"), saved);

				var fresh = new SlaveNode.SlaveNode(definition);
				var target = Adapter(fresh, "V5R28");
				// Override on a fresh node fills its values from the saved settings. Distinct
				// collapses a keyword that repeats across the adapter's services, which leaves two
				// pairs.
				new SettingUtilityConfigMapper(new SlaveNode.SettingUtilityWrapper(ProductInfo.Name(), ProductInfo.ExVersion()), definition).Override(target);
				var values = target.ServiceToCadConfigurationList.Values.SelectMany(c => c).Select(c => c.Keyword + "=" + c.Value).Distinct();
				Assert.Equal(new[] { "Cad_Install_Dir=/opt/catia", "Startup_Env_File=/opt/catia/env.txt" }, values.OrderBy(v => v));
			}
		}

		[Fact]
		public void CadKeywordsAndConfigRecordsConvert()
		{
			// Keyword matching ignores case, and only known CAD ids map: 114 maps, 999 does not,
			// and Path_Translator is not the install-dir keyword.
			Assert.True(CadInstallDirKeywordMapper.IsMappable("114", "cad_install_dir"));
			Assert.False(CadInstallDirKeywordMapper.IsMappable("114", "Path_Translator"));
			Assert.False(CadInstallDirKeywordMapper.IsMappable("999", "Cad_Install_Dir"));
			Assert.True(CadInstallDirKeywordMapper.IsLike("CADINSTALLDIR"));

			// The ElybatchConfig_reader_ prefix sets the Reader type and is stripped from the
			// keyword; ToSettingUtility puts it back.
			var reader = AdapterConfig.FromSettingUtility(Tuple.Create("145", "NX12", "ElybatchConfig_reader_Path", "/p"));
			Assert.Equal(CadConfigType.Reader, reader.Type);
			Assert.Equal("Path", reader.Keyword);
			Assert.Equal("ElybatchConfig_reader_Path", reader.ToSettingUtility().Item3);
			// CadInstallDir with no prefix applies to both directions.
			Assert.Equal(CadConfigType.Both, AdapterConfig.FromSettingUtility(Tuple.Create("145", "NX12", "CadInstallDir", "/p")).Type);

			// The optimizer prefix decides the type whatever the id column holds, and an empty CAD
			// version stays empty. READER on the next line shows that the prefix ignores case.
			var optimizer = E3dsConfig.FromSettingUtility(Tuple.Create("simplify", "", "ElybatchConfig_optimizer_Simplify_Tolerance", "0.1"));
			Assert.Equal(E3dsConfigType.Optimizer, optimizer.Type);
			Assert.Equal(E3dsConfigType.Reader, E3dsConfig.FromSettingUtility(Tuple.Create("145", "NX12", "ElybatchConfig_READER_Path", "/p")).Type);
			Assert.Equal("simplify", optimizer.ServiceId);
			Assert.Equal("", optimizer.CadId);
			// A bare CadInstallDir is typed Adapter and matches the enf2catv5 service; the
			// optimizer record matches simplify.
			var adapter = E3dsConfig.FromSettingUtility(Tuple.Create("114", "V5R28", "CadInstallDir", "/opt"));
			Assert.Equal(E3dsConfigType.Adapter, adapter.Type);
			Assert.Equal("114", adapter.CadId);
			var definition = AsfalisConfigSetting.Load(DefinitionTests.DefinitionPath, "en");
			Assert.True(adapter.IsTypeMatched(definition.ServiceList.Single(s => s.Id == "enf2catv5")));
			Assert.True(optimizer.IsTypeMatched(definition.ServiceList.Single(s => s.Id == "simplify")));
			// catv52enf is classified as a writer.
			Assert.Equal(E3dsConfigType.Writer, E3dsConfig.GetType(definition.ServiceList.Single(s => s.Id == "catv52enf")));
		}
	}
}
