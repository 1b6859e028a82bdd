/*
 * Round-trips ServiceConfig.xml through two reader/writer pairs: the node library's ServiceConfig,
 * which needs the definition file, and the WorkerNode Parser and Builder, which do not. Each test
 * writes a generated configuration, reads node, component and drive settings from it, writes a
 * copy, and parses the copy to confirm the values survive. The last test checks the recognisers on
 * a wrong root element, an unclosed document and a missing file.
 */
using System.IO;
using System.Linq;
using Elysium.SlaveNode;
using Elysium.Tests.Helpers;
using Elysium.WorkerNode.ServiceConfig;
using Xunit;
using WorkerNodeDefinition = Elysium.WorkerNode.AsfalisConfigSetting.AsfalisConfigSetting;

namespace Elysium.Tests.WorkerNodeLibrary
{
	public class ServiceConfigTests
	{
		/// <summary>
		/// Shared node attributes: loopback binding plus a mapped drive letter and UNC path, which
		/// surface as a net use command.
		/// </summary>
		private const string Drive = @"bind_address=""127.0.0.1"" mapped_drive=""Z:"" mapped_drive_unc=""\\server\share""";

		[Fact]
		public void SlaveNodeServiceConfigReadsNodesAndWritesThemBack()
		{
			using (var temp = new TempFolder())
			{
				var path = temp.File("ServiceConfig.xml");
				File.WriteAllText(path, SettingsEnvironment.ServiceConfigXml(Drive, 43001, 43002));
				var definition = AsfalisConfigSetting.Load(DefinitionTests.DefinitionPath, "en");

				var config = ServiceConfig.LoadServiceConfigXml(path, definition);
				Assert.True(ServiceConfig.IsServiceConfigXml(path));
				// Listen ports come back in file order.
				Assert.Equal(new[] { 43001, 43002 }, ServiceConfig.LoadAllListenPorts(path));
				Assert.Equal(@"net use Z: \\server\share", ServiceConfig.LoadDriveMountSetting(path).MountCommand());
				var node = config.SlaveNodeList[0];
				Assert.Equal("node43001", node.Label);
				Assert.Equal("/opt/modules", node.AsfalisSetting.ModuleFolder);
				Assert.Equal("C", node.AsfalisSetting.EnvironmentVariableDic["LANG"]);
				// A disabled service still enables its component.
				Assert.Equal(2, node.AsfalisSetting.EnabledComponents.Count);
				// The one enabled adapter is found by type; its writer is in use and its single
				// CAD value is /opt/nx.
				var nx = node.AsfalisSetting.EnabledComponents.OfType<AdapterComponent>().Single();
				Assert.Equal("NX - NX 12", nx.DisplayName);
				Assert.True(nx.UseWriter);
				Assert.Equal("/opt/nx", nx.ServiceToCadConfigurationList.Values.Single().Single().Value);

				var copy = temp.File("copy.xml");
				// Writing the same path twice must replace the file, since the reload still finds
				// exactly two nodes.
				config.WriteXml(copy);
				config.WriteXml(copy);
				var again = ServiceConfig.LoadServiceConfigXml(copy, definition);
				Assert.Equal(2, again.SlaveNodeList.Count);
				Assert.Equal("guid-43002", again.SlaveNodeList[1].Guid);
				Assert.Equal("/opt/nx", again.SlaveNodeList[0].AsfalisSetting.EnabledComponents.OfType<AdapterComponent>().Single().ServiceToCadConfigurationList.Values.Single().Single().Value);
				// The UNC path survives the copy; the earlier mount command had no user part
				// because none is set.
				Assert.Equal(@"\\server\share", ServiceConfig.LoadDriveMountSetting(copy).UncPath);
			}
		}

		[Fact]
		public void WorkerNodeParserReadsNodesAndBuilderWritesThemBack()
		{
			using (var temp = new TempFolder())
			{
				var path = temp.File("ServiceConfig.xml");
				// Adding certificate and key paths is what makes CommunicationBase report UseTls.
				File.WriteAllText(path, SettingsEnvironment.ServiceConfigXml(Drive + @" tls_certificate_path=""/etc/node.crt"" tls_private_key_path=""/etc/node.key""", 43001));
				var parser = Parser.Parse(path);
				Assert.Equal("127.0.0.1", parser.WorkerConfiguration.BindAddress);
				Assert.True(parser.CommunicationBase.UseTls);
				Assert.True(parser.DriveMountSetting.Mountable);
				var node = parser.PerPortConfigurations.Single();
				Assert.Equal(43001, node.ListenPort);
				Assert.Equal("debug", node.LogLevel);
				Assert.Equal("C", node.EnvironmentVariables["LANG"]);
				var nx = node.Components.First();
				Assert.Equal("NX12", nx.CadVersionId);
				Assert.True(nx.Enabled);
				Assert.Equal("/opt/nx", nx.ComponentConfigurations.Single().Value);
				var simplify = node.Components.Last();
				Assert.False(simplify.Enabled);
				// The optimizer, which has no CAD, gets the CadInfoId cad_info_simplify_ from this
				// parser, where the definition gives null.
				Assert.Equal("cad_info_simplify_", simplify.CadInfoId);

				var copy = temp.File("copy.xml");
				// Builder needs a version property, which an empty test definition supplies; Save
				// writes the built document to the copy.
				new Builder(parser.PerPortConfigurations, parser.WorkerConfiguration, WorkerNodeDefinition.EmptyForTest().VersionProperty).Build().Save(copy);
				var again = Parser.Parse(copy);
				Assert.Equal("/etc/node.key", again.WorkerConfiguration.TlsPrivateKeyPath);
				Assert.Equal("guid-43001", again.PerPortConfigurations.Single().Guid);
				Assert.Equal("/opt/nx", again.PerPortConfigurations.Single().Components.First().ComponentConfigurations.Single().Value);
				// The disabled flag of the last component survives the round trip, as do the key
				// path and guid.
				Assert.False(again.PerPortConfigurations.Single().Components.Last().Enabled);
			}
		}

		[Fact]
		public void NotAServiceConfigIsRecognised()
		{
			using (var temp = new TempFolder())
			{
				File.WriteAllText(temp.File("other.xml"), "<ConfigSetting />");
				File.WriteAllText(temp.File("broken.xml"), "<ConfigInfo>");
				// A different root element or an unclosed document is not taken for a
				// configuration, and a missing file yields false rather than an exception.
				Assert.False(Parser.IsServiceConfigXml(temp.File("other.xml")));
				Assert.False(ServiceConfig.IsServiceConfigXml(temp.File("broken.xml")));
				Assert.False(Parser.IsServiceConfigXml(temp.File("missing.xml")));
			}
		}
	}
}
