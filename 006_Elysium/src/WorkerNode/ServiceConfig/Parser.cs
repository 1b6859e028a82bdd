/*
 * Reads and writes the ServiceConfig.xml layout. Parser loads the file into a ConfigInfo and hands
 * out lazily built views: a drive mount adapter and communication settings over the worker
 * configuration, and one PerPortConfiguration per service group. Each PerPortConfiguration's
 * Components join every service of the nested group with the settings stored under that service's
 * CadInfoId in the outer group's LocalData. Builder goes the other way, turning the same
 * interfaces into a fresh XmlDocument whose keys and item types match the lookups these views
 * make.
 */
using System.Xml;
using System.Collections.Generic;
using System.Linq;

namespace Elysium.WorkerNode.ServiceConfig
{
    /// <summary>
    /// Combines a parsed Service with the LocalData map item found for it, which may be null.
    /// </summary>
    public class Component : IComponent
    {
        private readonly Service service;
        private readonly LocalData.Item parentItem;
        private IEnumerable<IComponentConfiguration> _componentConfigurations = null;

        public Component(Service service, LocalData.Item parentItem)
        {
            this.service = service;
            this.parentItem = parentItem;
        }

        public string ServiceId => service.Id;
        public string CadInfoId => service.CadInfoId;
        public string CadVersionId => service.CadVersionId;
        public string Label => service.Label;
        /// <summary>
        /// Only the exact service type string CustomComponent counts as custom; Builder writes it
        /// back the same way.
        /// </summary>
        public bool IsCustom => service.ServiceType == "CustomComponent";
        public bool Enabled => service.Enabled;
        public IEnumerable<IComponentConfiguration> ComponentConfigurations
        {
            get
            {
                // Materialised once into a list; a missing map item, or one with no child items,
                // yields an empty list instead of null, so callers can always enumerate the
                // result.
                _componentConfigurations ??= parentItem?.ChildItems?.Select(i => new ComponentConfiguration(i))?.ToList();
                if (_componentConfigurations == null)
                {
                    _componentConfigurations = new List<IComponentConfiguration>();
                }
                return _componentConfigurations;
            }
        }
    }

    public class Parser
    {
        public static readonly string XmlFileName = "ServiceConfig.xml";

        private readonly ConfigInfo configInfo;
        private DriveMountSettingAdapter driveMount;
        private IEnumerable<IPerPortConfiguration> _perPortConfigurations;
        private CommunicationBase commBase;

        /// <summary>
        /// Loads the whole file; XmlDocument.Load throws on a missing or malformed file, and the
        /// exception reaches the caller.
        /// </summary>
        public static Parser Parse(string xmlPath)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlPath);
            return new Parser(ConfigInfo.Load(xmlDoc));

        }

        /// <summary>
        /// A quick probe: the file counts only if it parses and its last top-level node is named
        /// ConfigInfo. Any load error yields false rather than an exception.
        /// </summary>
        public static bool IsServiceConfigXml(string path)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                if (xmlDoc.LastChild.Name == "ConfigInfo")
                {
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public Parser(ConfigInfo configInfo)
        {
            this.configInfo = configInfo;
        }

        public IWorkerConfiguration WorkerConfiguration => configInfo.WorkerConfiguration;

        public IDriveMountSetting DriveMountSetting
        {
            get
            {
                if (driveMount == null)
                {
                    // The worker configuration serves as the drive mount source here and as the
                    // communication source below.
                    driveMount = new DriveMountSettingAdapter(configInfo.WorkerConfiguration);
                }
                return driveMount;
            }
        }

        public IEnumerable<IPerPortConfiguration> PerPortConfigurations
        {
            get
            {
                // Only the deferred query is cached, not its results: each enumeration creates new
                // PerPortConfiguration objects, so their own cached components and variables last
                // for that enumeration only.
                _perPortConfigurations ??= configInfo.ServiceGroupList.Select(sg => new PerPortConfiguration(sg));

                return _perPortConfigurations;
            }
        }

        public ICommunicationBase CommunicationBase
        {
            get
            {
                if (commBase == null)
                {
                    // Fully qualified because this property's name hides the CommunicationBase
                    // type inside Parser.
                    commBase = WorkerNode.CommunicationBase.Create(configInfo.WorkerConfiguration);
                }
                return commBase;
            }
        }

    }

    /// <summary>
    /// Views one outer service group: port, label and guid come from the group itself, while
    /// folders, log level and environment variables come from the LocalData of its nested child
    /// group.
    /// </summary>
    public class PerPortConfiguration : IPerPortConfiguration
    {
        private readonly ParentServiceGroup serviceGroup;
        private IEnumerable<IComponent> _components = null;
        private Dictionary<string, string> _environmentVariables = null;

        public PerPortConfiguration(ParentServiceGroup serviceGroup)
        {
            this.serviceGroup = serviceGroup;
        }
        public int ListenPort => serviceGroup.ListenPort;
        public string Label => serviceGroup.Label;
        public string Guid => serviceGroup.Guid;

        public IEnumerable<IComponent> Components
        {
            get
            {
                if (_components == null)
                {
                    var serviceList = this.serviceGroup.ChildServiceGroup.Services;
                    // ToList fixes the set on first access, so Builder, which enumerates
                    // Components twice per port, sees the same Component objects both times.
                    _components = serviceList.Select(s =>
                    {
                        // Component settings live in the outer group's LocalData, keyed by the
                        // service's CadInfoId; when the lookup yields no LocalData.Item the
                        // component gets null and then has no settings.
                        var pItem = serviceGroup.LocalData.FindByKey(s.CadInfoId);
                        return new Component(s, pItem as LocalData.Item);
                    }).ToList();
                }
                return _components;
            }
        }

        /// <summary>
        /// InstallDir and CustomDir are looked up in the nested group's LocalData, the same keys
        /// Builder writes in BuildPerPortLocalData.
        /// </summary>
        public string ModuleFolder => PerPortData.FindByKey("InstallDir").Value;
        public string CustomComponentFolder => PerPortData.FindByKey("CustomDir").Value;
        public string LogLevel
        {
            get
            {
                // A missing LogLevel item and an empty value both give an empty string, never
                // null.
                var level = PerPortData.FindByKey("LogLevel")?.Value;
                return string.IsNullOrEmpty(level) ? "" : level;
            }
        }
        private LocalData PerPortData => serviceGroup.ChildServiceGroup.LocalData;

        public IReadOnlyDictionary<string, string> EnvironmentVariables
        {
            get
            {
                // Only items typed environment_variable are kept, inserted in key order. Two items
                // with the same key make ToDictionary throw ArgumentException. The dictionary is
                // built once and reused.
                _environmentVariables ??= PerPortData.Items
                    .Where(i => i.Type == "environment_variable")
                    .OrderBy(i => i.Key)
                    .ToDictionary(i => i.Key, i => i.Value);

                return _environmentVariables;
            }
        }
    }

    /// <summary>
    /// Serialises per-port configurations, worker settings and version info into a new XmlDocument.
    /// Build may be called only once per Builder: the document is created in the constructor, and a
    /// second call would add a second declaration and root element, which XmlDocument does not
    /// allow.
    /// </summary>
    public class Builder
    {
        private readonly IEnumerable<IPerPortConfiguration> perPortConfigs;
        private readonly IWorkerConfiguration workerConfiguration;
        private readonly Elysium.WorkerNode.AsfalisConfigSetting.IVersionProperty versionProperty;
        private readonly XmlDocument xmlDoc;

        public Builder(IEnumerable<IPerPortConfiguration> wnList, IWorkerConfiguration wc, Elysium.WorkerNode.AsfalisConfigSetting.IVersionProperty versionProperty)
        {
            perPortConfigs = wnList;
            workerConfiguration = wc;
            this.versionProperty = versionProperty;
            xmlDoc = new XmlDocument();
        }

        public XmlDocument Build()
        {
            // The declaration has to be appended before the root element.
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            xmlDoc.AppendChild(this.BuildConfigInfo());
            return xmlDoc;
        }

        private XmlElement BuildConfigInfo()
        {
            XmlElement xmlEle = xmlDoc.CreateElement("ConfigInfo");
            xmlEle.AppendChild(this.BuildProperty());
            xmlEle.AppendChild(this.BuildServiceGroupList());
            return xmlEle;
        }

        private XmlElement BuildProperty()
        {
            XmlElement xmlEle = xmlDoc.CreateElement("Property");
            xmlEle.AppendChild(this.BuildVersion());
            xmlEle.AppendChild(this.BuildWorkerConfiguration());
            return xmlEle;
        }

        private XmlElement BuildVersion()
        {
            XmlElement xmlEle = xmlDoc.CreateElement("Version");
            xmlEle.SetAttribute("version", versionProperty.Version.ToString());
            xmlEle.SetAttribute("build_version", versionProperty.BuildVersion.ToString());
            return xmlEle;
        }

        private XmlElement BuildWorkerConfiguration()
        {
            // Every worker setting becomes an attribute of one element. The mapped user password
            // is written together with its key and IV exactly as given, the same three-part form
            // DriveMountSettingAdapter consumes.
            XmlElement xmlEle = xmlDoc.CreateElement("WorkerConfiguration");
            xmlEle.SetAttribute("license_file", workerConfiguration.LicenseFile);
            xmlEle.SetAttribute("bind_address", workerConfiguration.BindAddress);
            xmlEle.SetAttribute("tls_certificate_path", workerConfiguration.TlsCertificatePath);
            xmlEle.SetAttribute("tls_private_key_path", workerConfiguration.TlsPrivateKeyPath);
            xmlEle.SetAttribute("local_work_folder_path", workerConfiguration.LocalWorkFolderPath);
            xmlEle.SetAttribute("work_folder_min_life_time", workerConfiguration.WorkFolderMinLifeTime);
            xmlEle.SetAttribute("mapped_drive", workerConfiguration.MappedDriveLetter);
            xmlEle.SetAttribute("mapped_drive_unc", workerConfiguration.MappedDriveUncPath);
            xmlEle.SetAttribute("mapped_username", workerConfiguration.MappedUserName);
            xmlEle.SetAttribute("mapped_user_password", workerConfiguration.MappedUserPassword);
            xmlEle.SetAttribute("mapped_user_password_key", workerConfiguration.MappedUserPasswordKey);
            xmlEle.SetAttribute("mapped_user_password_iv", workerConfiguration.MappedUserPasswordIv);
            return xmlEle;
        }

        private XmlElement BuildServiceGroupList()
        {
            XmlElement xmlEle = xmlDoc.CreateElement("ServiceGroupList");
            foreach (var wnc in perPortConfigs)
            {
                xmlEle.AppendChild(this.BuildParentServiceGroup(wnc));
            }
            return xmlEle;
        }

        /// <summary>
        /// The outer group gets a fixed id, the same text ProductInfo.ProductFamilyInternalName
        /// returns, plus the label, port and guid. Its LocalData holds one map item per component,
        /// and the nested group follows.
        /// </summary>
        private XmlElement BuildParentServiceGroup(IPerPortConfiguration perPort)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("ServiceGroup");
            xmlEle.SetAttribute("id", "3DxSUITE");
            xmlEle.SetAttribute("label", perPort.Label);
            xmlEle.SetAttribute("listen_port", perPort.ListenPort.ToString());
            xmlEle.SetAttribute("guid", perPort.Guid);
            xmlEle.AppendChild(this.BuildLocalData(perPort.Components));
            xmlEle.AppendChild(this.BuildChildServiceGroup(perPort));
            return xmlEle;
        }

        private XmlElement BuildLocalData(IEnumerable<IComponent> components)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("LocalData");
            foreach (var component in components)
            {
                xmlEle.AppendChild(this.BuildItem(component));
            }
            return xmlEle;
        }

        /// <summary>
        /// Writes a component's settings as a map item keyed by CadInfoId whose children carry only
        /// key and value. For CadInfoId A with one setting mode=fast this gives Item key=A type=map
        /// value="" containing Item key=mode value=fast.
        /// </summary>
        private XmlElement BuildItem(IComponent component)
        {
            XmlElement xmlType = xmlDoc.CreateElement("Item");
            xmlType.SetAttribute("key", component.CadInfoId);
            xmlType.SetAttribute("type", "map");
            xmlType.SetAttribute("value", "");
            foreach (var element in component.ComponentConfigurations)
            {
                XmlElement xmlEle = xmlDoc.CreateElement("Item");
                xmlEle.SetAttribute("key", element.Keyword);
                xmlEle.SetAttribute("value", element.Value);
                xmlType.AppendChild(xmlEle);
            }
            return xmlType;
        }

        /// <summary>
        /// The nested group uses the port label as both id and label. Its LocalData comes first,
        /// then a ServiceList with one Service per component, in the same order as the outer map
        /// items.
        /// </summary>
        private XmlElement BuildChildServiceGroup(IPerPortConfiguration perPort)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("ServiceGroup");

            xmlEle.SetAttribute("id", perPort.Label);
            xmlEle.SetAttribute("label", perPort.Label);
            xmlEle.AppendChild(this.BuildPerPortLocalData(perPort));

            XmlElement xmlType = xmlDoc.CreateElement("ServiceList");
            foreach (var component in perPort.Components)
            {
                xmlType.AppendChild(this.BuildService(component));
            }
            xmlEle.AppendChild(xmlType);

            return xmlEle;
        }

        /// <summary>
        /// Items are written in a fixed order: InstallDir, CustomDir, each environment variable,
        /// then LogLevel, which alone carries no type attribute.
        /// </summary>
        private XmlElement BuildPerPortLocalData(IPerPortConfiguration perPort)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("LocalData");
            xmlEle.AppendChild(this.BuildInstallDir(perPort.ModuleFolder));
            xmlEle.AppendChild(this.BuildCustomDir(perPort.CustomComponentFolder));
            foreach (var variable in perPort.EnvironmentVariables)
            {
                xmlEle.AppendChild(this.BuildEnvironmentVariable(variable));
            }
            xmlEle.AppendChild(this.BuildLogLevel(perPort.LogLevel));
            return xmlEle;
        }

        private XmlElement BuildInstallDir(string installDir)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("Item");
            xmlEle.SetAttribute("key", "InstallDir");
            xmlEle.SetAttribute("type", "directory");
            xmlEle.SetAttribute("value", installDir);
            return xmlEle;
        }

        private XmlElement BuildCustomDir(string customDir)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("Item");
            xmlEle.SetAttribute("key", "CustomDir");
            xmlEle.SetAttribute("type", "directory");
            xmlEle.SetAttribute("value", customDir);
            return xmlEle;
        }

        private XmlElement BuildEnvironmentVariable(KeyValuePair<string, string> pair)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("Item");
            xmlEle.SetAttribute("key", pair.Key);
            xmlEle.SetAttribute("type", "environment_variable");
            xmlEle.SetAttribute("value", pair.Value);
            return xmlEle;
        }

        private XmlElement BuildLogLevel(string level)
        {
            XmlElement xmlEle = xmlDoc.CreateElement("Item");
            xmlEle.SetAttribute("key", "LogLevel");
            xmlEle.SetAttribute("value", level);
            return xmlEle;
        }

        /// <summary>
        /// Optional attributes appear only when they differ from the default: service_type for
        /// custom components and enabled="false" for disabled ones.
        /// </summary>
        private XmlElement BuildService(IComponent component)
        {
            XmlElement xmlType = xmlDoc.CreateElement("Service");
            xmlType.SetAttribute("id", component.ServiceId);
            xmlType.SetAttribute("label", component.Label);
            if (component.IsCustom)
            {
                xmlType.SetAttribute("service_type", "CustomComponent");
            }
            if (!component.Enabled)
            {
                xmlType.SetAttribute("enabled", "false");
            }
            // A component without a CadVersionId gets neither a cad_info LocalData nor a
            // ServiceModifier, so its service element has no children.
            if (!string.IsNullOrEmpty(component.CadVersionId))
            {
                xmlType.AppendChild(this.BuildLocalData(component));
                xmlType.AppendChild(this.BuildServiceModifier(component));
            }
            return xmlType;
        }

        /// <summary>
        /// This overload is picked by argument type: it writes the per-service cad_info item, while
        /// the IEnumerable overload writes the outer group's map items.
        /// </summary>
        private XmlElement BuildLocalData(IComponent component)
        {
            XmlElement local = xmlDoc.CreateElement("LocalData");
            XmlElement xmlEle = xmlDoc.CreateElement("Item");
            xmlEle.SetAttribute("key", "cad_info");
            xmlEle.SetAttribute("type", "string");
            xmlEle.SetAttribute("value", component.CadInfoId);
            local.AppendChild(xmlEle);
            return local;
        }

        private XmlElement BuildServiceModifier(IComponent component)
        {
            XmlElement xmlType = xmlDoc.CreateElement("ServiceModifier");
            // The version id goes into the modifier's id, and its label is always empty.
            xmlType.SetAttribute("id", component.CadVersionId);
            xmlType.SetAttribute("label", "");
            return xmlType;
        }
    }
}
