/*
 * Reads the settings XML into CadInfo and ServiceDefinition lists, then attaches to each service
 * the config entries of every CadInfo whose Id equals the service's CadInfoId. A config's target
 * decides whether it goes to reader services, writer services or both. The constructor is private,
 * so Load is the only way to get an instance, and it always fills the lists before linking them.
 */
using System.Xml;
using System.Collections.Generic;

namespace Elysium.SlaveNode
{
    public class AsfalisConfigSetting
    {
        /// <summary>
        /// Labels for these values are kept in ComponentTypeToLabel.
        /// </summary>
        public enum ComponentType
        {
            Optimizer,
            Adapter,
            CustomComponent
        }
        public static readonly string XmlFileName = "AsfalisConfig_Setting.xml";

        public List<CadInfo> CadInfoList { get; private set; }
        public List<ServiceDefinition> ServiceList { get; private set; }
        public int Version { get; private set; }
        public int BuildVersion { get; private set; }
        public Dictionary<ComponentType, string> ComponentTypeToLabel { get; set; }

        public static AsfalisConfigSetting Load(string path, string langId)
        {
            var setting = new AsfalisConfigSetting();
            var doc = new XmlDocument();
            // With no resolver, the XmlDocument does not fetch external DTDs or entities
            // referenced by the file.
            doc.XmlResolver = null;
            doc.Load(path);

            // If the node or its attributes are missing, the constructor defaults stay (version 1,
            // build 0); a non-numeric value makes int.Parse throw.
            var versionNode= doc.SelectSingleNode("/ConfigSetting/Property/Version");
            if (versionNode != null)
            {
                var versionAttribute = versionNode.Attributes["version"];
                if (versionAttribute != null)
                {
                    setting.Version = int.Parse(versionAttribute.Value);
                }
                versionAttribute = versionNode.Attributes["build_version"];
                if (versionAttribute != null)
                {
                    setting.BuildVersion = int.Parse(versionAttribute.Value);
                }
            }

            var rootNode = doc.SelectSingleNode("/ConfigSetting");
            var cadInfoListNodes = rootNode.SelectNodes("CadInfoList/CadInfo");
            foreach (XmlNode cadInfoNode in cadInfoListNodes)
            {
                var cadInfo = CadInfo.Load(cadInfoNode);
                setting.CadInfoList.Add(cadInfo);
            }
            // One creator, built from the CadInfoIdMappingList node and the language id, loads
            // every service node.
            var serviceCreator = new ServiceDefinitionCreator(rootNode.SelectSingleNode("CadInfoIdMappingList"), langId);
            var serviceListNodes = rootNode.SelectNodes("ServiceList/Service");
            foreach (XmlNode serviceNode in serviceListNodes)
            {
                var service = serviceCreator.Load(serviceNode);
                setting.ServiceList.Add(service);
            }

            // Runs after both lists are complete. For each service and each CadInfo with a
            // matching Id: a config with no target is added; "reader" is added only to reader
            // services; "writer" only to writer services; any other target is never added. A
            // service flagged as both reader and writer takes both kinds.
            setting.ServiceList.ForEach(service => {
                setting.CadInfoList.ForEach(cadInfo => { 
                    if (cadInfo.Id == service.CadInfoId)
                    {
                        cadInfo.CadConfigList.ForEach(cadConfig =>
                        {
                            bool shouldAddConfig = false;

                            if (string.IsNullOrEmpty(cadConfig.Target))
                            {
                                shouldAddConfig = true;
                            }
                            else if (cadConfig.Target == "reader" && service.IsReader)
                            {
                                shouldAddConfig = true;
                            }
                            else if (cadConfig.Target == "writer" && service.IsWriter)
                            {
                                shouldAddConfig = true;
                            }

                            if (shouldAddConfig)
                            {
                                service.AddCadConfiguration(cadConfig);
                            }
                        });
                    }
                });
            });

            return setting;
        }

        private AsfalisConfigSetting()
        {
            CadInfoList = new List<CadInfo>();
            ServiceList = new List<ServiceDefinition>();
            ComponentTypeToLabel = new Dictionary<ComponentType, string>();
            Version = 1;
            BuildVersion = 0;
        }
    }
}
