/*
 * Models one CadInfo element of the settings file: an id, a label with per-language overrides, an
 * optional CAD id, and lists of CAD versions, configuration keys and help messages. The static
 * Load reads each child list from fixed XPath paths. It hands Config and HelpMessage nodes to the
 * nested types' own Load methods. The language id is fixed at load time and decides which label
 * Label returns.
 */
using System.Collections.Generic;
using System.Xml;

namespace Elysium.SlaveNode
{
    public class CadInfo
    {
        public string Id { get; private set; }
        /// <summary>
        /// Returns the override for the language given at load time, for example labelI18n["ja"]
        /// when langId is "ja", and falls back to the label attribute when no override exists.
        /// </summary>
        public string Label
        {
            get
            {
                if (labelI18n != null && labelI18n.ContainsKey(langId))
                {
                    return labelI18n[langId];
                }
                else
                {
                    return label;
                }
            }
        }
        public string CadId { get; private set; }
        public List<CadVersion> CadVersionList { get; private set; }
        public List<CadConfig> CadConfigList { get; private set; }
        public List<HelpMessage> HelpMessageList { get; private set; }
        public List<HelpMessage> LegacyAdapterHelpMessageList { get; private set; }

        private readonly string label;
        private readonly Dictionary<string, string> labelI18n;
        private readonly string langId;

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

        /// <summary>
        /// One help message, stored as lang-to-desc pairs read from its Locale children; a repeated
        /// lang makes Dictionary.Add throw, and both attributes are required.
        /// </summary>
        public class HelpMessage
        {
            public Dictionary<string, string> Description { get; private set; }

            internal static HelpMessage Load(XmlNode nodeHelpMessage)
            {
                HelpMessage helpMessage = new HelpMessage();

                foreach (XmlNode nodeLocale in nodeHelpMessage.SelectNodes("Locale"))
                {
                    helpMessage.Description.Add(nodeLocale.Attributes["lang"].Value, nodeLocale.Attributes["desc"].Value);
                }

                return helpMessage;
            }

            private HelpMessage()
            {
                Description = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// One configuration key a CAD needs. Target is null when the XML has no target attribute.
        /// The settings loader treats that like an empty target, so the key applies to readers and
        /// writers alike.
        /// </summary>
        public class CadConfig
        {
            public string Key { get; internal set; }
            public Type ConfigType { get; private set; }
            public bool Mandatory { get; private set; }
            public Dictionary<string, string> Description { get; private set; }
            public string Target { get; private set; }

            public enum Type
            {
                Directory, File, Other,
            }

            internal static CadConfig Load(XmlNode nodeConfig)
            {
                CadConfig config = new CadConfig();

                string key = nodeConfig.Attributes["key"].Value;
                config.Key = key;

                string type = nodeConfig.Attributes["type"].Value;
                // The comparison is case-sensitive, so "Directory" or any other unknown value
                // becomes Other.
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

                XmlAttribute attrMode = nodeConfig.Attributes["mode"];
                // Only the exact mode value "m" marks the key mandatory; a missing attribute or
                // any other value means optional.
                if (attrMode != null && attrMode.Value == "m")
                {
                    config.Mandatory = true;
                }
                else
                {
                    config.Mandatory = false;
                }

                foreach (XmlNode nodeLocale in nodeConfig.SelectNodes("Locale"))
                {
                    config.Description.Add(nodeLocale.Attributes["lang"].Value, nodeLocale.Attributes["desc"].Value);
                }

                XmlAttribute attrTarget = nodeConfig.Attributes["target"];
                if (!(attrTarget is null))
                {
                    config.Target = attrTarget.Value;
                }

                return config;
            }

            /// <summary>
            /// Builds a config with only Key set: ConfigType is Directory (the enum's zero value),
            /// Mandatory is false, Target is null and Description is empty.
            /// </summary>
            public static CadConfig Create(string keyword)
            {
                return new CadConfig() { Key = keyword };
            }

            internal CadConfig()
            {
                Description = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The id and label attributes are required, since .Value is read without a null check;
        /// cadId is optional and becomes null when absent.
        /// </summary>
        internal static CadInfo Load(XmlNode nodeCadInfo, string langId)
        {
            CadInfo cadInfo = new CadInfo(nodeCadInfo.Attributes["id"].Value,
                                          nodeCadInfo.Attributes["label"].Value,
                                          nodeCadInfo.Attributes["cadId"]?.Value,
                                          langId);

            // locale
            XmlNodeList nodeLocaleList = nodeCadInfo.SelectNodes("LocaleList/Locale");
            // A repeated lang in LocaleList makes Add throw, so each language may appear once.
            foreach (XmlNode nodeLocale in nodeLocaleList)
            {
                cadInfo.labelI18n.Add(nodeLocale.Attributes["lang"].Value, nodeLocale.Attributes["desc"].Value);
            }

            // version
            XmlNodeList nodeVersionList = nodeCadInfo.SelectNodes("CadVersionList/CadVersion");
            foreach (XmlNode nodeVersion in nodeVersionList)
            {
                string id = nodeVersion.Attributes["id"].Value;
                string label = nodeVersion.Attributes["label"].Value;

                cadInfo.CadVersionList.Add(new CadVersion(id, label));
            }

            // config
            XmlNodeList nodeConfigList = nodeCadInfo.SelectNodes("ConfigList/Config");
            // Configs keep document order, which is also the order in which the settings loader
            // appends them to services.
            foreach (XmlNode nodeConfig in nodeConfigList)
            {
                cadInfo.CadConfigList.Add(CadConfig.Load(nodeConfig));
            }

            // help message
            XmlNodeList nodeHelpMessageList = nodeCadInfo.SelectNodes("ConfigurationHelpMessageList/HelpMessage");
            foreach (XmlNode nodeHelpMessage in nodeHelpMessageList)
            {
                cadInfo.HelpMessageList.Add(HelpMessage.Load(nodeHelpMessage));
            }

            // legacy adapter help message
            XmlNodeList nodeLegacyAdapterHelpMessageList = nodeCadInfo.SelectNodes("LegacyAdapterConfigurationHelpMessageList/HelpMessage");
            // Legacy adapter help messages are kept in their own list even though they use the
            // same HelpMessage format.
            foreach (XmlNode nodeLegacyAdapterHelpMessage in nodeLegacyAdapterHelpMessageList)
            {
                cadInfo.LegacyAdapterHelpMessageList.Add(HelpMessage.Load(nodeLegacyAdapterHelpMessage));
            }

            return cadInfo;
        }

        /// <summary>
        /// All lists start empty, so a CadInfo element without a given child list still yields an
        /// empty list, never null.
        /// </summary>
        private CadInfo(string id, string label, string cadId, string langId)
        {
            this.Id = id;
            this.label = label;
            this.langId = langId;
            this.CadId = cadId;
            labelI18n = new Dictionary<string, string>();
            CadVersionList = new List<CadVersion>();
            CadConfigList = new List<CadConfig>();
            HelpMessageList = new List<HelpMessage>();
            LegacyAdapterHelpMessageList = new List<HelpMessage>();
        }
    }
}
