/*
 * Models one CAD entry from the settings XML. Load reads the id, label and optional cadId
 * attributes, then the child lists of versions, config definitions and two kinds of localized help
 * messages, with each nested type parsing its own node. The constructors of CadInfo and
 * HelpMessage are private, so those instances come from parsing.
 */
using System.Collections.Generic;
using System.Xml;

namespace Elysium.SlaveNode
{
    public class CadInfo
    {
        public string Id { get; private set; }
        public string Label { get; private set; }
        public string CadId { get; private set; }
        public List<CadVersion> CadVersionList { get; private set; }
        public List<CadConfig> CadConfigList { get; private set; }
        public List<HelpMessage> HelpMessageList { get; private set; }
        public List<HelpMessage> LegacyAdapterHelpMessageList { get; private set; }

        internal static CadInfo Load(XmlNode nodeCadInfo)
        {
            // A missing id or label attribute makes the indexer return null and throws here; cadId
            // is optional and stays null, and SettingUtilityConfigMapper skips a CadInfo without
            // one.
            var cadInfo = new CadInfo(nodeCadInfo.Attributes["id"].Value,
                                       nodeCadInfo.Attributes["label"].Value,
                                       nodeCadInfo.Attributes["cadId"]?.Value
                                       );
            // The XPath expressions are relative to this CadInfo node.
            var versionNodes = nodeCadInfo.SelectNodes("CadVersionList/CadVersion");
            foreach ( XmlNode node in versionNodes)
            {
                var id = node.Attributes["id"].Value;
                var label = node.Attributes["label"].Value;
                cadInfo.CadVersionList.Add(new CadVersion(id, label));
            }

            var configNodes = nodeCadInfo.SelectNodes("ConfigList/Config");
            foreach (XmlNode node in configNodes)
            {
                cadInfo.CadConfigList.Add(CadConfig.Load(node));
            }

            var helpMessageNodes = nodeCadInfo.SelectNodes("ConfigurationHelpMessageList/HelpMessage");
            foreach (XmlNode node in helpMessageNodes)
            {
                cadInfo.HelpMessageList.Add(HelpMessage.Load(node));
            }
            var legacyAdapterHelpMessageNodes = nodeCadInfo.SelectNodes("LegacyAdapterConfigurationHelpMessageList/HelpMessage");
            foreach (XmlNode node in legacyAdapterHelpMessageNodes)
            {
                cadInfo.LegacyAdapterHelpMessageList.Add(HelpMessage.Load(node));
            }
            return cadInfo;
        }

        private CadInfo(string id, string label, string cadId)
        {
            Id = id;
            Label = label;
            CadId = cadId;
            CadVersionList = new List<CadVersion>();
            CadConfigList = new List<CadConfig>();
            HelpMessageList = new List<HelpMessage>();
            LegacyAdapterHelpMessageList = new List<HelpMessage>();
        }

        public class CadVersion
        {
            public string Id { get; private set; }
            public string Label { get; private set; }

            public CadVersion(string id, string label)
            {
                Id = id;
                Label = label;
            }
        }

        public class HelpMessage
        {
            public Dictionary<string, string> Description { get; private set; }

            /// <summary>
            /// Each Locale child maps its lang attribute to its desc attribute; a repeated lang
            /// makes Dictionary.Add throw.
            /// </summary>
            internal static HelpMessage Load(XmlNode nodeHelpMessage)
            {
                var helpMessage = new HelpMessage();
                var localeNodes = nodeHelpMessage.SelectNodes("Locale");
                foreach ( XmlNode node in localeNodes)
                {
                    helpMessage.Description.Add(node.Attributes["lang"].Value, node.Attributes["desc"].Value);
                }
                return helpMessage;
            }
            private HelpMessage()
            {
                Description = new Dictionary<string, string>();
            }
        }

        public class CadConfig
        {
            public enum Type
            {
                Directory, File, Other
            }

            /// <summary>
            /// Settable within the assembly so the keyword constructor of CadConfiguration can set
            /// it.
            /// </summary>
            public string Key { get; internal set; }
            public Type ConfigType { get; private set; }
            public bool Mandatory { get; private set; }
            public Dictionary<string, string> Description { get; private set; }
            public string Target { get; private set; }

            /// <summary>
            /// The type attribute is required: "directory" and "file" map to their members, and any
            /// other value, case-sensitive, becomes Other. Only mode "m" marks the entry mandatory.
            /// Target stays null without the attribute, and AsfalisConfigSetting then applies the
            /// entry to every matching service.
            /// </summary>
            internal static CadConfig Load(XmlNode nodeConfig)
            {
                var config = new CadConfig();
                var key = nodeConfig.Attributes["key"].Value;
                config.Key = key;
                var type = nodeConfig.Attributes["type"].Value;
                switch (type)
                {
                    case "directory":
                        config.ConfigType = Type.Directory;
                        break;
                    case "file":
                        config.ConfigType = Type.File;
                        break;
                    default:
                        config.ConfigType = Type.Other;
                        break;
                }

                var modeAttribute = nodeConfig.Attributes["mode"];
                if (modeAttribute != null && modeAttribute.Value == "m")
                {
                    config.Mandatory = true;
                }
                else
                {
                    config.Mandatory = false;
                }

                var localeNodes = nodeConfig.SelectNodes("Locale");
                foreach (XmlNode node in localeNodes)
                {
                    config.Description.Add(node.Attributes["lang"].Value, node.Attributes["desc"].Value);
                }

                var targetAttribute = nodeConfig.Attributes["target"];
                if (targetAttribute != null)
                {
                    config.Target = targetAttribute.Value;
                }

                return config;
            }
            /// <summary>
            /// Only Key is set, so Mandatory is false, Description is empty and ConfigType keeps
            /// the enum's default value, Directory.
            /// </summary>
            public static CadConfig Create(string keyword)
            {
                return new CadConfig()
                {
                    Key = keyword,
                };
            }
            internal CadConfig()
            {
                Description = new Dictionary<string, string>();
            }

        }
    }
}
