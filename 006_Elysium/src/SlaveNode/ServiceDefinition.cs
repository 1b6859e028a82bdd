/*
 * Describes one service read from an XML node: its id, label, process tag, CAD configs, and the
 * conditions that tie CAD versions to component paths. Adapter services are classified into
 * legacy, CAD feature and incremental readers and writers purely by fixed prefixes and suffixes of
 * the id. CadInfoId strips that affix and renames the rest through the id-to-cad_info_id table
 * handed in by ServiceDefinitionCreator. ServiceCadInfoId then rebuilds a service-style id around
 * the result.
 */
using Elysium.SlaveNode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Elysium.SlaveNode
{
    public class ServiceDefinition
    {
        public string Id { get; private set; }
        public string Label { get; private set; }
        public string ProductCode { get; private set; }
        public string ParameterSection { get; set; }
        public string DefaultOutputExtension { get; set; }

        public List<ServiceCondition> ConditionList { get; private set; }
        
        public string ElybatchScenarioProcessTag { get; private set; }
        public string DefaultAdapterType { get; set; }

        public List<CadInfo.CadConfig> CadConfigurationList { get; private set; }

        /// <summary>
        /// Set only by Load. When it is null, NormarizeCadInfo returns an empty string, so
        /// CadInfoId reduces to its added affix, or to an empty string for legacy ids.
        /// </summary>
        private Dictionary<string, string> IdToCadInfoId { get; set; }

        /// <summary>
        /// A service built here is not an adapter, and its ConditionList stays null until Load
        /// fills it.
        /// </summary>
        public ServiceDefinition(string id, string label)
        {
            this.Id = id;
            this.Label = label;
            this.CadConfigurationList = new List<CadInfo.CadConfig>();
        }

        internal void AddCadConfiguration(CadInfo.CadConfig cadConfig)
        {
            this.CadConfigurationList.Add(cadConfig);
        }

        private static string DefaultLangId
        {
            get { return "en"; }
        }

        internal static ServiceDefinition Load(XmlNode node, Dictionary<string, string> idToCadInfoId, string langId)
        {
            // The id attribute is required. Label starts empty and stays empty if neither a label
            // attribute nor a usable locale entry is found.
            var services = new ServiceDefinition(node.Attributes["id"].Value, "")
                {
                    IdToCadInfoId = idToCadInfoId,
                    //NOTE: - default 'type' is unknown
                    IsAdapter = false,
                };

            {
                var attrType = node.Attributes["type"];
                // Only the exact, case-sensitive value "adapter" marks an adapter, and every
                // reader and writer property depends on this flag.
                if (attrType != null && attrType.Value == "adapter")
                    services.IsAdapter = true;
            }

            {
                var attr = node.Attributes["parameter_section"];
                if (attr != null)
                    services.ParameterSection = attr.Value;
            }
            {
                var attr = node.Attributes["default_output_extension"];
                if (attr != null)
                    services.DefaultOutputExtension = attr.Value;
            }

            {
                var attr = node.Attributes["process_tag"];
                if (attr != null)
                {
                    services.ElybatchScenarioProcessTag = attr.Value;
                }
                else
                {
                    // Without a process_tag attribute, five known ids get fixed tags and any other
                    // id keeps a null tag.
                    if (services.Id == "dek")
                        services.ElybatchScenarioProcessTag = "DEK";
                    if (services.Id == "geomdiff")
                        services.ElybatchScenarioProcessTag = "GEOMDIFF";
                    if (services.Id == "simplify")
                        services.ElybatchScenarioProcessTag = "SIMP";
                    if (services.Id == "intrcheck")
                        services.ElybatchScenarioProcessTag = "INTRCHK";
                    if (services.Id == "polygon")
                        services.ElybatchScenarioProcessTag = "POLYGON";
                }
            }

            {
                var attr = node.Attributes["label"];
                if (attr != null)
                {
                    services.Label = attr.Value;
                    // product_code might exist if label exists
                    var attrProductCode = node.Attributes["product_code"];
                    if (attrProductCode != null)
                        services.ProductCode = attrProductCode.Value;
                }
                else
                {
                    // The fallback to the default language happens only when no Locale element for
                    // langId exists. A matching Locale without a label attribute leaves Label
                    // empty.
                    XmlNode nodeLocale = node.SelectSingleNode("LocaleList/Locale[@lang='" + langId + "']");
                    if(nodeLocale != null)
                    {
                        attr = nodeLocale.Attributes["label"];
                        if (attr != null)
                            services.Label = attr.Value;
                    }
                    else
                    {
                        nodeLocale = node.SelectSingleNode("LocaleList/Locale[@lang='" + DefaultLangId + "']");
                        if (nodeLocale != null)
                        {
                            attr = nodeLocale.Attributes["label"];
                            if (attr != null)
                                services.Label = attr.Value;
                        }
                    }
                }
            }

            services.ConditionList = new List<ServiceCondition>();
            // Conditions keep document order, which matters because ComponentPath without a
            // version uses the first one.
            foreach (XmlNode nodeCondition in node.SelectNodes("ConditionList/Condition"))
            {
                services.ConditionList.Add(ServiceCondition.Load(nodeCondition));
            }

            {
                var attr = node.Attributes["default_adapter_type"];
                if (attr != null)
                    services.DefaultAdapterType = attr.Value;
            }

            // Each ConfigList/Config child is parsed by CadInfo.CadConfig.Load and appended in
            // document order.
            foreach (XmlNode nodeConfig in node.SelectNodes("ConfigList/Config"))
            {
                var config = CadInfo.CadConfig.Load(nodeConfig);
                services.AddCadConfiguration(config);
            }

            return services;
        }

        public bool IsAdapter { get; private set; }

        public bool IsWriter
        {
            // An id like "xyz2enf" on an adapter counts as a writer. The same id on a non-adapter
            // service is neither a writer nor a reader.
            get { return IsLegacyWriter || IsIncrementalWriter || IsCadFeatureWriter; }
        }

        public bool IsLegacyWriter
        {
            get { return IsAdapter && Id.EndsWith("2enf"); }
        }

        public bool IsCadFeatureWriter
        {
            get { return IsAdapter && Id.EndsWith("2epf"); }
        }

        public bool IsIncrementalWriter
        {
            get { return IsAdapter && Id.EndsWith("2fbt"); }
        }

        public bool IsReader
        {
            get { return IsLegacyReader || IsIncrementalReader || IsCadFeatureReader; }
        }

        public bool IsLegacyReader
        {
            // Readers are recognised by a four-character prefix and writers by a four-character
            // suffix, which is why CadInfoId removes exactly four characters.
            get { return IsAdapter && Id.StartsWith("enf2"); }
        }

        public bool IsCadFeatureReader
        {
            get { return IsAdapter && Id.StartsWith("epf2"); }
        }

        public bool IsIncrementalReader
        {
            get { return IsAdapter && Id.StartsWith("fbt2"); }
        }

        public bool IsIncremental
        {
            get { return IsIncrementalReader || IsIncrementalWriter; }
        }

        internal string CadInfoId
        {
            get
            {
                // Legacy ids are tested first, then CAD feature, then incremental, with the reader
                // before the writer in each pair. With no mapping entries, "enf2xyz" gives "xyz",
                // "xyz2epf" gives "xyzcf" and "fbt2xyz" gives "incrementalxyz". A non-adapter
                // gives an empty string.
                if (IsLegacyReader)
                    return NormarizeCadInfo(Id.Substring(4));
                if (IsLegacyWriter)
                    return NormarizeCadInfo(Id.Substring(0, Id.Length - 4));
                if (IsCadFeatureReader)
                    return NormarizeCadInfo(Id.Substring(4)) + "cf";
                if (IsCadFeatureWriter)
                    return NormarizeCadInfo(Id.Substring(0, Id.Length - 4)) + "cf";
                if (IsIncrementalReader)
                    return "incremental" + NormarizeCadInfo(Id.Substring(4));
                if (IsIncrementalWriter)
                    return "incremental" + NormarizeCadInfo(Id.Substring(0, Id.Length - 4));
                return "";
            }
        }

        internal string ServiceCadInfoId
        {
            // For example, "xyz2epf" with xyz mapped to abc gives CadInfoId "abccf" and so
            // "abccf2epf". Incremental ids drop every "incremental" from CadInfoId before adding
            // the affix, including one inside the mapped name.
            get
            {
                // ex. CatiaV5Writer will be provided by cad_info_id="catiav5cf2epf" in setting_cn.xml
                if (IsLegacyWriter) return CadInfoId + "2enf";
                if (IsLegacyReader) return "enf2" + CadInfoId;
                if (IsCadFeatureWriter) return CadInfoId + "2epf";
                if (IsCadFeatureReader) return "epf2" + CadInfoId;
                if (IsIncrementalWriter) return CadInfoId.Replace("incremental", "") + "2fbt";
                if (IsIncrementalReader) return "fbt2" + CadInfoId.Replace("incremental", "");

                // scenario "gateway" exists
                return Id;
            }
        }

        internal string CadLabel
        {
            get
            {
                // Matching is case-sensitive. "ENF to X" gives "X", and "X to ENF" gives "X" with
                // every occurrence of " to ENF" removed; any other label gives an empty string.
                if (Label.StartsWith("ENF to "))
                    return Label.Substring(7);
                if (Label.Contains(" to ENF"))
                    return Label.Replace(" to ENF", "");
                return "";
            }
        }

        /// <summary>
        /// 指定したCADバージョンのコンポーネントパスを返します。
        /// CADバージョンが指定されていない場合ConditionListの先頭に該当するパスを返します。
        /// 未定義バージョンの場合はnullを返します。
        /// </summary>
        public string ComponentPath(string cadVersion)
        {
            // Versions are compared as exact, case-sensitive strings, and the first matching
            // condition wins. A null version with an empty list also gives null.
            if (cadVersion == null)
            {
                if (this.ConditionList.Count > 0)
                    return ConditionList[0].ComponentPath;
            }
            else
            {
                foreach (var condition in ConditionList)
                {
                    if (condition.CadVersion == cadVersion)
                        return condition.ComponentPath;
                }
            }
            return null;
        }

        private string NormarizeCadInfo(string cadInfo)
        {
            if(IdToCadInfoId == null)
                return "";
            // Ids without a mapping entry pass through unchanged, so "xyz" stays "xyz" unless the
            // table maps it.
            if (IdToCadInfoId.ContainsKey(cadInfo))
                return IdToCadInfoId[cadInfo];
            return cadInfo;
        }
    }
}
