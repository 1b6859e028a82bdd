/*
 * Reads the XML settings file into lists of CadInfo and ServiceDefinition objects and then links
 * them. Load parses the version attributes and builds every CadInfo. It then builds every
 * ServiceDefinition through one ServiceDefinitionCreator, which holds the id mapping table.
 * Finally it copies each CadInfo's configs into the services whose CadInfoId equals that CadInfo's
 * Id. The private constructor leaves Load as the only way to get an instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Elysium.SlaveNode
{
    public class AsfalisConfigSetting
    {
        public static readonly string XmlFileName = "AsfalisConfig_Setting.xml";

        public List<CadInfo> CadInfoList { get; private set; }
        public List<ServiceDefinition> ServiceList { get; private set; }
        public int Version { get; private set; }
        public int BuildVersion { get; private set; }
        public Dictionary<ComponentType, string> ComponentTypeToLabel { get; set; }

        public enum ComponentType
        {
            Optimizer = 0,
            Adapter = 1,
            CustomComponent = 2,
        }

        public static AsfalisConfigSetting Load(string path, string langId)
        {
            AsfalisConfigSetting setting = new AsfalisConfigSetting();

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver means the loader does not fetch external DTDs or entities that the
            // file refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(path);

            // Version and BuildVersion keep the constructor defaults of 1 and 0 when the node or
            // an attribute is absent; a present but non-numeric attribute makes int.Parse throw
            // FormatException.
            XmlNode nodePropertyVersion = xmlDoc.SelectSingleNode("/ConfigSetting/Property/Version");
            if (!(nodePropertyVersion is null))
            {
                var attr = nodePropertyVersion.Attributes["version"];
                if (!(attr is null))
                {
                    setting.Version = int.Parse(attr.Value);
                }

                attr = nodePropertyVersion.Attributes["build_version"];
                if (!(attr is null))
                {
                    setting.BuildVersion = int.Parse(attr.Value);
                }
            }
            // The root element must be ConfigSetting and must contain a CadInfoIdMappingList,
            // because both nodes are used without a null check.
            XmlNode nodeConfigSetting = xmlDoc.SelectSingleNode("/ConfigSetting");
            foreach (XmlNode nodeCadInfo in nodeConfigSetting.SelectNodes("CadInfoList/CadInfo"))
            {
                setting.CadInfoList.Add(CadInfo.Load(nodeCadInfo, langId));
            }
            ServiceDefinitionCreator serviceCreator = new ServiceDefinitionCreator(
                nodeConfigSetting.SelectSingleNode("CadInfoIdMappingList"), langId);
            foreach (XmlNode nodeService in nodeConfigSetting.SelectNodes("ServiceList/Service"))
            {
                setting.ServiceList.Add(serviceCreator.Load(nodeService));
            }

            // ServiceDefinition に CADごとの個別オプションを登録する
            setting.ServiceList.ForEach(service =>
            {
                setting.CadInfoList.ForEach(cadInfo =>
                {
                    if (cadInfo.Id != service.CadInfoId)
                    {
                        return;
                    }

                    // この CaDInfo は service のものである
                    cadInfo.CadConfigList.ForEach(cadConfig =>
                    {
                        bool target = false;
                        if (string.IsNullOrEmpty(cadConfig.Target))
                        {
                            target = true;
                        }
                        else if (cadConfig.Target == "reader"
                            && service.IsReader)
                        {
                            target = true;
                        }
                        else if (cadConfig.Target == "writer"
                            && service.IsWriter)
                        {
                            target = true;
                        }

                        if (target)
                        {
                            service.AddCadConfiguration(cadConfig);
                        }
                    });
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
