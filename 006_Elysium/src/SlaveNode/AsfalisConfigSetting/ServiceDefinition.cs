/*
 * Builds service definitions from Service elements and derives, from the service id, which CadInfo
 * each adapter belongs to. ServiceDefinitionCreator reads the CadInfoIdMappingList once and passes
 * the same rename table to every ServiceDefinition.Load call. An adapter id carries a direction
 * marker: prefix enf2, epf2 or fbt2 for readers, suffix 2enf, 2epf or 2fbt for writers. CadInfoId
 * strips that marker and maps the rest through the table, while ServiceCadInfoId puts it back.
 * ServiceCondition supplies the per-CAD-version component paths that ComponentPath chooses from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Elysium.SlaveNode
{
    public class ServiceDefinitionCreator
    {
        Dictionary<string, string> IdToCadInfoId { get; set; }
        string LangId { get; set; }

        /// <summary>
        /// Each Mapping element needs both id and cad_info_id attributes, and a repeated id makes
        /// Dictionary.Add throw. A null list node makes SelectNodes throw, so the mapping list
        /// element must exist.
        /// </summary>
        internal ServiceDefinitionCreator(XmlNode nodeCadInfoIdMappingList, string langId)
        {
            // かあどばーじょん -> きゃでぃあいんふぉ
            LangId = langId;
            IdToCadInfoId = new Dictionary<string, string>();
            var nodeMappingList = nodeCadInfoIdMappingList.SelectNodes("Mapping");
            foreach(XmlNode node in nodeMappingList)
            {
                IdToCadInfoId.Add(node.Attributes["id"].Value, node.Attributes["cad_info_id"].Value);
            }
        }

        internal ServiceDefinition Load(XmlNode node)
        {
            return ServiceDefinition.Load(node, IdToCadInfoId, LangId);
        }
    }

    public class ServiceDefinition
    {
        public string Id { get; private set; }
        public string Label { get; private set; }
        public string ProductCode { get; private set; }
        public string ParameterSection { get; set; }
        public string DefaultOutputExtension { get; set; }
        public string ElybatchScenarioProcessTag { get; private set; }
        public string DefaultAdapterType { get; set; }
        Dictionary<string, string> IdToCadInfoId { get; set; }

        public List<ServiceCondition> ConditionList { get; private set; }
        public List<CadInfo.CadConfig> CadConfigurationList { get; private set; }

        public bool IsAdapter { get; private set; }
        /// <summary>
        /// Every direction check requires IsAdapter, so a non-adapter service is neither reader nor
        /// writer whatever its id looks like.
        /// </summary>
        public bool IsWriter { get => (IsLegacyWriter || IsIncrementalWriter || IsCadFeatureWriter); }
        public bool IsLegacyWriter { get { return (IsAdapter && Id.EndsWith("2enf")); } }
        public bool IsCadFeatureWriter { get { return (IsAdapter && Id.EndsWith("2epf")); } }
        public bool IsIncrementalWriter { get { return (IsAdapter && Id.EndsWith("2fbt")); } }
        public bool IsReader { get => (IsLegacyReader || IsIncrementalReader || IsCadFeatureReader); }
        public bool IsLegacyReader { get { return (IsAdapter && Id.StartsWith("enf2")); } }
        public bool IsCadFeatureReader { get { return (IsAdapter && Id.StartsWith("epf2")); } }
        public bool IsIncrementalReader { get { return(IsAdapter && Id.StartsWith("fbt2")); }}
        public bool IsIncremental { get { return (IsIncrementalReader || IsIncrementalWriter); } }

        // serviceに対してひもづくCadInfoのId
        internal string CadInfoId
        {
            // Strips the four-character marker and normalizes the rest; feature services add "cf"
            // and incremental services get an "incremental" prefix. For example, epf2xyz with
            // mapping xyz to abc gives abccf, and fbt2xyz without a mapping gives incrementalxyz.
            // Non-adapters get an empty string.
            get
            {
                if (IsLegacyReader)
                {
                    // 頭についてる enf2 を除去する
                    return NormarizeCadInfo(Id.Substring(4));
                }

                if (IsLegacyWriter)
                {
                    // 末尾に ついてる 2enf を除去する
                    return NormarizeCadInfo(Id.Substring(0, Id.Length - 4));
                }

                if (IsCadFeatureReader)
                {
                    // 頭についてる epf2 を除去する
                    return NormarizeCadInfo(Id.Substring(4)) + "cf";
                }

                if (IsCadFeatureWriter)
                {
                    // 末尾についてる 2epf を除去する
                    return NormarizeCadInfo(Id.Substring(0, Id.Length - 4)) + "cf";
                }

                if (IsIncrementalReader)
                {
                    // 頭についてる fbt2 を除去して "incremental" を付ける
                    return "incremental" + NormarizeCadInfo(Id.Substring(4));
                }

                if (IsIncrementalWriter)
                {
                    // 末尾についてる 2fbt を除去して "incremental" を付ける
                    return "incremental" + NormarizeCadInfo(Id.Substring(0, Id.Length - 4));
                }

                return "";
            }
        }

        // CadInfoからこのdefinitionを特定する用のサービス名
        internal string ServiceCadInfoId
        {
            // Rebuilds a service name from CadInfoId, so a renamed part comes back under its
            // mapped name: enf2xyz with mapping xyz to abc gives enf2abc. For incremental services
            // every "incremental" substring is removed before the marker is added back. Feature
            // services keep the "cf" suffix. Non-adapters return Id unchanged.
            get
            {
                if (IsLegacyWriter)
                {
                    return (CadInfoId + "2enf");
                }

                if (IsLegacyReader)
                {
                    return ("enf2" + CadInfoId);
                }

                if (IsCadFeatureWriter)
                {
                    return (CadInfoId + "2epf");
                }

                if (IsCadFeatureReader)
                {
                    return ("epf2" + CadInfoId);
                }

                if (IsIncrementalWriter)
                {
                    return (CadInfoId.Replace("incremental", "") + "2fbt");
                }

                if (IsIncrementalReader)
                {
                    return ("fbt2" + CadInfoId.Replace("incremental", ""));
                }

                return Id;
            }
        }

        internal string CadLabel
        {
            // Extracts the CAD name from a label of the form "ENF to Foo" or "Foo to ENF", giving
            // "Foo" in both cases; any other label yields an empty string. The first form is
            // checked first.
            get
            {
                if (Label.StartsWith("ENF to "))
                {
                    return Label.Substring(7);
                }

                if (Label.Contains(" to ENF"))
                {
                    return Label.Replace(" to ENF", "");
                }

                return "";
            }
        }

        /// <summary>
        /// ConditionList is not created here; Load is what assigns it.
        /// </summary>
        public ServiceDefinition(string id, string label)
        {
            Id = id;
            Label = label;
            CadConfigurationList = new List<CadInfo.CadConfig>();
        }

        internal void AddCadConfiguration(CadInfo.CadConfig cadConfig)
        {
            CadConfigurationList.Add(cadConfig);
        }

        /// <summary>
        /// With no version given, the first condition's path is returned, or null when there are
        /// none. Otherwise the first condition whose CadVersion equals the argument exactly is
        /// used, and null is returned when none matches.
        /// </summary>
        public string ComponentPath(string cadVersion)
        {
            // cad-version が指定されていなければ最初を返しておく
            if (cadVersion == null)
            {
                if (ConditionList.Count > 0)
                {
                    return ConditionList[0].ComponentPath;
                }
            }
            else
            {
                foreach (ServiceCondition condition in ConditionList)
                {
                    if (condition.CadVersion == cadVersion)
                    {
                        return condition.ComponentPath;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Language used when the requested one has no Locale entry in a service's LocaleList.
        /// </summary>
        private static string DefaultLangId => "en";

        internal static ServiceDefinition Load(XmlNode node, Dictionary<string, string> idToCadInfoId, string langId)
        {
            // The id attribute is required. Label starts empty and is replaced below only when a
            // label attribute is found.
            ServiceDefinition service = new ServiceDefinition(node.Attributes["id"].Value, "")
            {
                IdToCadInfoId = idToCadInfoId,
                IsAdapter = false,
            };

            XmlAttribute attrType = node.Attributes["type"];
            if (attrType != null)
            {
                // Only the exact value "adapter" marks an adapter; any other type value leaves
                // IsAdapter false.
                if (attrType.Value == "adapter")
                {
                    service.IsAdapter = true;
                }
            }

            XmlAttribute attrParameterSection = node.Attributes["parameter_section"];
            if (attrParameterSection != null)
            {
                service.ParameterSection = attrParameterSection.Value;
            }

            XmlAttribute attrExtension = node.Attributes["default_output_extension"];
            if (attrExtension != null)
            {
                service.DefaultOutputExtension = attrExtension.Value;
            }

            // An explicit process_tag wins; otherwise five known service ids get a fixed tag, and
            // any other id leaves ElybatchScenarioProcessTag null.
            XmlAttribute attrProcessTag = node.Attributes["process_tag"];
            if (attrProcessTag != null)
            {
                service.ElybatchScenarioProcessTag = attrProcessTag.Value;
            }
            else
            {
                // わからないので特別処理
                if (service.Id == "dek")
                {
                    service.ElybatchScenarioProcessTag = "DEK";
                }

                if (service.Id == "geomdiff")
                {
                    service.ElybatchScenarioProcessTag = "GEOMDIFF";
                }

                if (service.Id == "simplify")
                {
                    service.ElybatchScenarioProcessTag = "SIMP";
                }

                if (service.Id == "intrcheck")
                {
                    service.ElybatchScenarioProcessTag = "INTRCHK";
                }

                if (service.Id == "polygon")
                {
                    service.ElybatchScenarioProcessTag = "POLYGON";
                }
            }

            XmlAttribute attrProductCode = node.Attributes["product_code"];
            if (attrProductCode != null)
            {
                service.ProductCode = attrProductCode.Value;
            }

            // LocaleListにあるなら langId のものを採用しておく
            XmlNode nodeLocale = node.SelectSingleNode("LocaleList/Locale[@lang='" + langId + "']");
            // The label lookup order is the Locale for langId, then the en Locale, then the
            // service's own label attribute. A Locale that exists but has no label attribute stops
            // the search, leaving Label empty.
            if (nodeLocale is null)
            {
                // なかったら en を採用しておこう
                nodeLocale = node.SelectSingleNode("LocaleList/Locale[@lang='" + DefaultLangId + "']");
            }

            if (!(nodeLocale is null))
            {
                XmlAttribute attrLabel = nodeLocale.Attributes["label"];
                if (!(attrLabel is null))
                {
                    service.Label = attrLabel.Value;
                }
            }
            else
            {
                // それもなければ オリジナルにしておこう
                XmlAttribute attrLabel = node.Attributes["label"];
                if (!(attrLabel is null))
                {
                    service.Label = attrLabel.Value;
                }
            }

            // The list is created fresh here, so a service with no Condition elements gets an
            // empty list and ComponentPath returns null for it.
            service.ConditionList = new List<ServiceCondition>();
            XmlNodeList nodeCondition = node.SelectNodes("ConditionList/Condition");
            foreach (XmlNode cond in nodeCondition)
            {
                service.ConditionList.Add(ServiceCondition.Load(cond));
            }

            XmlAttribute attrDefaultAdapterType = node.Attributes["default_adapter_type"];
            if (!(attrDefaultAdapterType is null))
            {
                service.DefaultAdapterType = attrDefaultAdapterType.Value;
            }

            // Configs declared on the service itself are added now, ahead of the CadInfo configs
            // the settings loader appends later.
            XmlNodeList nodeConfigList = node.SelectNodes("ConfigList/Config");
            foreach (XmlNode nodeConfig in nodeConfigList)
            {
                var config = CadInfo.CadConfig.Load(nodeConfig);
                service.AddCadConfiguration(config);
            }

            return service;
        }

        /// <summary>
        /// cadinfo_idが単純にリネームされてるものを正規化する。
        /// </summary>
        private string NormarizeCadInfo(string cadInfo)
        {
            // The table is null only for instances made with the public constructor, because Load
            // always sets it. An id with no mapping entry is returned unchanged, so xyz stays xyz
            // unless the table maps it.
            if (IdToCadInfoId is null)
            {
                return "";
            }

            if (IdToCadInfoId.ContainsKey(cadInfo))
            {
                return IdToCadInfoId[cadInfo];
            }

            return cadInfo;
        }
    }

    public class ServiceCondition
    {
        public string ComponentPath { get; private set; }
        public string CadVersion { get; private set; }

        /// <summary>
        /// Both component_path and cad_version are required; ComponentPath compares cad_version
        /// exactly.
        /// </summary>
        internal static ServiceCondition Load(XmlNode nodeCondition)
        {
            return new ServiceCondition
            {
                ComponentPath = nodeCondition.Attributes["component_path"].Value,
                CadVersion = nodeCondition.Attributes["cad_version"].Value,
            };
        }
    }
}
