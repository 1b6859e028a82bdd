/*
 * Reads an XML settings document into read-only lists of Cad entries and service definitions, plus
 * a version property. Load parses the /ConfigSetting root and builds the Cad entries first. It
 * then passes the services, the Cad entries and the id mappings to ServiceDefinitionCreator, which
 * pairs each service with the first Cad entry whose mapped id matches it. Labels pick the caller's
 * language and fall back to other texts when no locale entry exists. A missing required attribute
 * or node surfaces as an exception from the XML accessors; nothing is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Elysium.WorkerNode.AsfalisConfigSetting
{
	public class AsfalisConfigSetting
	{
		/// <summary>
		/// Default file name for these settings; Load takes a full path and does not read this
		/// value.
		/// </summary>
		public static readonly string XmlFileName = "AsfalisConfig_Setting.xml";

		public IReadOnlyList<CadInfo> CadInfoList { get; private set; }
		public IReadOnlyList<ServiceDefinition> ServiceList { get; private set; }
		public VersionProperty VersionProperty { get; private set; }

		/// <summary>
		/// langId is kept by every CadInfo and ServiceDefinition so their Label properties can
		/// choose a localized text. The root and its ServiceList, CadInfoIdMappingList and
		/// Property/Version children are expected to exist; a missing one yields a null node that
		/// throws on first use.
		/// </summary>
		public static AsfalisConfigSetting Load(string path, string langId)
		{
			var doc = new XmlDocument();
			doc.Load(path);
			var xmlNode = doc.SelectSingleNode("/ConfigSetting");
			// Materialized with ToList so the creator scans the same CadInfo objects for every
			// service.
			var cadInfoList = xmlNode.SelectNodes("./CadInfoList/CadInfo").Cast<XmlNode>()
				.Select(node => CadInfo.Load(node, langId)).ToList();
			var serviceDefinitionCreator = new ServiceDefinitionCreator(
				Service.LoadAll(xmlNode.SelectSingleNode("./ServiceList")),
				cadInfoList,
				CadInfoIdMapping.Load(xmlNode.SelectSingleNode("./CadInfoIdMappingList")),
				langId);

			return new AsfalisConfigSetting
			{
				CadInfoList = cadInfoList,
				ServiceList = serviceDefinitionCreator.Load(),
				VersionProperty = VersionProperty.Load(xmlNode.SelectSingleNode("./Property/Version"))

			};
		}

		/// <summary>
		/// Builds an instance with empty lists and the default version 1, build 0, without reading
		/// any file.
		/// </summary>
		public static AsfalisConfigSetting EmptyForTest()
		{
			return new AsfalisConfigSetting
			{
				CadInfoList = new List<CadInfo>(),
				ServiceList = new List<ServiceDefinition>(),
				VersionProperty = VersionProperty.CreateDefault()
			};
		}
	}

	/// <summary>
	/// One configuration entry of a Cad entry or a service; key and type are required attributes,
	/// while mode and target are optional.
	/// </summary>
	public class CadConfig : IComponentConfigurationDefinition
	{
		public string Key { get; private set; }
		public ComponentConfigurationDefinitionType ConfigType { get; private set; }
		public IReadOnlyDictionary<string, string> Description { get; private set; }
		/// <summary>
		/// Only the exact mode value "m" makes an entry mandatory; a missing mode attribute gives
		/// false.
		/// </summary>
		public bool Mandatory => mode == "m";
		/// <summary>
		/// Optional; ServiceDefinition keeps entries with no target for every service, and keeps
		/// "reader" or "writer" entries only for services in that role.
		/// </summary>
		internal string Target { get; private set; }
		readonly string mode;

		internal static CadConfig Load(XmlNode nodeConfig)
		{
			// Two Locale children with the same lang make ToDictionary throw.
			return new CadConfig(nodeConfig.Attributes["mode"]?.Value)
			{
				Key = nodeConfig.Attributes["key"].Value,
				ConfigType = FromStringToConfigType(nodeConfig.Attributes["type"].Value),
				Description = nodeConfig.SelectNodes("Locale").Cast<XmlNode>()
					.ToDictionary(n => n.Attributes["lang"].Value, n => n.Attributes["desc"].Value),
				Target = nodeConfig.Attributes["target"]?.Value
			};
		}

		/// <summary>
		/// Matching is exact, so unknown or differently cased strings fall back to Other, e.g.
		/// "Directory" maps to Other.
		/// </summary>
		private static ComponentConfigurationDefinitionType FromStringToConfigType(string type)
		{
			switch (type)
			{
				case "directory": return ComponentConfigurationDefinitionType.Directory;
				case "file": return ComponentConfigurationDefinitionType.File;
				default: return ComponentConfigurationDefinitionType.Other;
			}
		}

		private CadConfig(string mode)
		{
			this.mode = mode;
		}
	}

	public class CadInfo
	{
		public string Id { get; private set; }
		/// <summary>
		/// Returns the LocaleList text for the caller's langId when present, otherwise the label
		/// attribute; e.g. with langId "ja" and only an "en" locale, the label attribute is used.
		/// </summary>
		public string Label => labelI18n != null && labelI18n.ContainsKey(langId) ? labelI18n[langId] : label;
		public string CadId { get; private set; }

		public IReadOnlyList<CadVersion> CadVersionList { get; private set; }
		public IReadOnlyList<CadConfig> CadConfigList { get; private set; }
		public IReadOnlyList<HelpMessage> HelpMessageList { get; private set; }
		public IReadOnlyList<HelpMessage> LegacyAdapterHelpMessageList { get; private set; }


		private readonly string label;
		private readonly IReadOnlyDictionary<string, string> labelI18n;
		private readonly string langId;

		/// <summary>
		/// Id and label are required; cadId is optional. Each child list is empty, not null, when
		/// its container element is absent, because SelectNodes then finds no nodes.
		/// </summary>
		public static CadInfo Load(XmlNode nodeCadInfo, string langId)
		{
			return new CadInfo(
				id: nodeCadInfo.Attributes["id"].Value,
				label: nodeCadInfo.Attributes["label"].Value,
				cadId: nodeCadInfo.Attributes["cadId"]?.Value,
				langId: langId,
				labelI18: nodeCadInfo.SelectNodes("./LocaleList/Locale").Cast<XmlNode>()
					.ToDictionary(n => n.Attributes["lang"].Value, n => n.Attributes["desc"].Value),
				cadVersionList: nodeCadInfo.SelectNodes("./CadVersionList/CadVersion").Cast<XmlNode>()
					.Select(n => new CadVersion(id: n.Attributes["id"].Value, label: n.Attributes["label"].Value))
					.ToList(),
				cadConfigList: nodeCadInfo.SelectNodes("./ConfigList/Config").Cast<XmlNode>()
					.Select(n => CadConfig.Load(n)).ToList(),
				helpMessageList: nodeCadInfo.SelectNodes("./ConfigurationHelpMessageList/HelpMessage").Cast<XmlNode>()
					.Select(n => HelpMessage.Load(n)).ToList(),
				legacyAdapterHelpMessageList: nodeCadInfo.SelectNodes("./LegacyAdapterConfigurationHelpMessageList/HelpMessage").Cast<XmlNode>()
					.Select(n => HelpMessage.Load(n)).ToList()
				);
		}

		private CadInfo(string id, string label, string cadId, string langId, Dictionary<string, string> labelI18,  List<CadVersion> cadVersionList, List<CadConfig> cadConfigList, List<HelpMessage> helpMessageList, List<HelpMessage> legacyAdapterHelpMessageList)
		{
			Id = id;
			this.label = label;
			this.langId = langId;
			CadId = cadId;
			labelI18n = labelI18;
			CadVersionList = cadVersionList;
			CadConfigList = cadConfigList;
			HelpMessageList = helpMessageList;
			LegacyAdapterHelpMessageList = legacyAdapterHelpMessageList;
		}
	}

	public class CadInfoIdMapping
	{
		public string Id { get; private set; }
		public string CadInfoId { get; private set; }

		/// <summary>
		/// Returns a deferred query, so each enumeration re-reads the Mapping nodes and builds new
		/// objects; ServiceDefinitionCreator enumerates it once per id lookup.
		/// </summary>
		public static IEnumerable<CadInfoIdMapping> Load(XmlNode nodeCadInfoIdMappingList)
		{
			return nodeCadInfoIdMappingList.SelectNodes("./Mapping").Cast<XmlNode>().Select(node => new CadInfoIdMapping
			{
				Id = node.Attributes["id"].Value,
				CadInfoId = node.Attributes["cad_info_id"].Value
			});
		}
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
		/// Adds one entry per Locale child; a repeated lang value makes Dictionary.Add throw.
		/// </summary>
		internal static HelpMessage Load(XmlNode nodeHelpMessage)
		{
			var helpMessage = new HelpMessage();
			foreach (XmlNode n in nodeHelpMessage.SelectNodes("Locale"))
			{
				helpMessage.Description.Add(n.Attributes["lang"].Value, n.Attributes["desc"].Value);
			}
			return helpMessage;
		}
		
		private HelpMessage()
		{
			Description = new Dictionary<string, string>();
		}
	}

	public class Locale
	{
		public string Lang { get; private set; }
		public string Label { get; private set; }

		public static Locale Load(XmlNode nodeLocale)
		{
			return new Locale
			{
				Lang = nodeLocale.Attributes["lang"].Value,
				Label = nodeLocale.Attributes["label"].Value
			};
		}
	}

	public class Service
	{
		public string Id { get; private set; }
		public string Label { get; private set; }
		public string Type { get; private set; }
		public bool IsAdapter => Type == "adapter";
		public bool IsWriter => IsLegacyWriter || IsIncrementalWriter || IsCadFeatureWriter;
		public bool IsReader => IsLegacyReader || IsIncrementalReader || IsCadFeatureReader;

		/// <summary>
		/// Adapter roles come from fixed prefixes and suffixes of Id; a service whose type isn't
		/// "adapter" is neither reader nor writer.
		/// </summary>
		private bool IsLegacyWriter => IsAdapter && Id.EndsWith("2enf");
		private bool IsCadFeatureWriter => IsAdapter && Id.EndsWith("2epf");
		private bool IsIncrementalWriter => IsAdapter && Id.EndsWith("2fbt");
		private bool IsLegacyReader => IsAdapter && Id.StartsWith("enf2");
		private bool IsCadFeatureReader => IsAdapter && Id.StartsWith("epf2");
		private bool IsIncrementalReader => IsAdapter && Id.StartsWith("fbt2");

		/// <summary>
		/// Strips the four-character role marker from Id and compares the rest with cadInfoId,
		/// appending "cf" or prefixing "incremental" for the other kinds: "enf2abc" and "abc2enf"
		/// match "abc", "epf2abc" matches "abccf", "fbt2abc" matches "incrementalabc". Checks run
		/// in the order shown, so an Id fitting two roles uses the earlier one.
		/// </summary>
		public bool CadInfoIdMatch(string cadInfoId)
		{
			if (IsLegacyReader)
			{
				return cadInfoId == Id.Substring(4);
			}
			if (IsLegacyWriter)
			{
				return cadInfoId == Id.Substring(0, Id.Length - 4);
			}
			if (IsCadFeatureReader)
			{
				return cadInfoId == Id.Substring(4) + "cf";
			}
			if (IsCadFeatureWriter)
			{
				return cadInfoId == Id.Substring(0, Id.Length - 4) + "cf";
			}
			if (IsIncrementalReader)
			{
				return cadInfoId == "incremental" + Id.Substring(4);
			}
			return IsIncrementalWriter && cadInfoId == "incremental" + Id.Substring(0, Id.Length - 4);

		}
		public IReadOnlyList<ServiceCondition> ConditionList { get; private set; }
		public IReadOnlyList<CadConfig> CadConfigurationList { get; private set; }
		public IReadOnlyList<Locale> LocaleList { get; private set; }

		/// <summary>
		/// Id is required; a missing label becomes an empty string and a missing type leaves Type
		/// null, so the service is not an adapter.
		/// </summary>
		public static Service Load(XmlNode nodeService)
		{
			return new Service
			{
				Id = nodeService.Attributes["id"].Value,
				Label = nodeService.Attributes["label"]?.Value ?? "",
				Type = nodeService.Attributes["type"]?.Value,
				ConditionList = nodeService.SelectNodes("./ConditionList/Condition").Cast<XmlNode>()
					.Select(node => ServiceCondition.Load(node)).ToList(),
				CadConfigurationList = nodeService.SelectNodes("./ConfigList/Config").Cast<XmlNode>()
					.Select(node => CadConfig.Load(node)).ToList(),
				LocaleList = nodeService.SelectNodes("./LocaleList/Locale").Cast<XmlNode>()
					.Select(node => Locale.Load(node)).ToList()
			};
		}

		/// <summary>
		/// Deferred; ServiceDefinitionCreator.Load enumerates it once and materializes the result.
		/// </summary>
		public static IEnumerable<Service> LoadAll(XmlNode nodeServiceList)
		{
			return nodeServiceList.SelectNodes("./Service").Cast<XmlNode>()
				.Select(node => Service.Load(node));
		}
	}

	public class ServiceDefinitionCreator
	{
		public ServiceDefinitionCreator(
			IEnumerable<Service> services,
			IEnumerable<CadInfo> cadInfos,
			IEnumerable<CadInfoIdMapping> mappings,
			string langId
			)
		{
			this.services = services;
			this.cadInfos = cadInfos;
			this.mappings = mappings;
			this.langId = langId;
		}

		/// <summary>
		/// Builds one ServiceDefinition per service, in service order. Each CadInfo id is
		/// translated through the mappings and then tested with Service.CadInfoIdMatch; the first
		/// match is attached, or null if none. E.g. a mapping with id "abc" and cad_info_id
		/// "abc_v2" makes CadInfo "abc_v2" test as "abc", so it matches service "enf2abc".
		/// </summary>
		public IReadOnlyList<ServiceDefinition> Load()
		{
			return services.Select(s =>
			{
				var definition = new ServiceDefinition(s, langId);
				definition.AssignCadInfo(cadInfos.FirstOrDefault(c => s.CadInfoIdMatch(NormalizeCadInfoId(c.Id))));
				return definition;
			}).ToList();
		}

		/// <summary>
		/// Returns the id of the first mapping whose cad_info_id equals the given id; ids without a
		/// mapping pass through unchanged.
		/// </summary>
		string NormalizeCadInfoId(string cadInfoId)
		{
			var m = mappings.FirstOrDefault(mapping => mapping.CadInfoId == cadInfoId);
			return m != null ? m.Id : cadInfoId;
		}

		private readonly IEnumerable<Service> services;
		private readonly IEnumerable<CadInfo> cadInfos;
		private readonly IEnumerable<CadInfoIdMapping> mappings;
		private readonly string langId;
	}

	public class VersionProperty : IVersionProperty
	{
		public int Version { get; private set; }
		public int BuildVersion { get; private set; }

		/// <summary>
		/// Missing or non-integer attributes fall back independently, e.g. version="3" with
		/// build_version="x" gives 3 and 0. The node itself must not be null.
		/// </summary>
		public static VersionProperty Load(XmlNode xmlNode)
		{
			int version;
			if (!int.TryParse(xmlNode.Attributes["version"]?.Value, out version))
			{
				version = defaultVersion;
			}
			int buildVersion;
			if (!int.TryParse(xmlNode.Attributes["build_version"]?.Value, out buildVersion))
			{
				buildVersion = defaultBuildVersion;
			}
			return new VersionProperty(version, buildVersion);
		}

		public static VersionProperty CreateDefault()
		{
			return new VersionProperty(defaultVersion, defaultBuildVersion);
		}

		private VersionProperty(int version, int buildVersion)
		{
			Version = version;
			BuildVersion = buildVersion;
		}

		private static readonly int defaultVersion = 1;
		private static readonly int defaultBuildVersion = 0;
	}

	public class ServiceDefinition
	{
		public ServiceDefinition(Service service, string langId)
		{
			this.service = service;
			this.langId = langId;
		}

		/// <summary>
		/// Called by ServiceDefinitionCreator after construction; a null argument leaves the
		/// definition without Cad data, and CadInfoId then returns null.
		/// </summary>
		public void AssignCadInfo(CadInfo cadInfo)
		{
			this.cadInfo = cadInfo;
		}

		public string Id => service.Id;
		public IReadOnlyList<ServiceCondition> ConditionList => service.ConditionList;

		/// <summary>
		/// With an attached CadInfo, its configs are filtered by Target against this service's
		/// reader/writer role, so a service in neither role keeps only untargeted entries. Without
		/// one, the service's own ConfigList is returned unfiltered.
		/// </summary>
		public IReadOnlyList<CadConfig> CadConfigurationList
		{
			get
			{
				if (cadInfo != null)
				{
					return cadInfo.CadConfigList.Where(c =>
						string.IsNullOrEmpty(c.Target) || (c.Target == "reader" && IsReader) || (c.Target == "writer" && IsWriter)
					).ToList();
				}
				else if (service.CadConfigurationList != null)
				{
					return service.CadConfigurationList;
				}
				else
				{
					return new List<CadConfig>();
				}

			}
		}

		/// <summary>
		/// Tries the locale for langId, then "en", then the service's label attribute, which Load
		/// turns into an empty string when missing.
		/// </summary>
		public string Label
		{
			get
			{
				Locale defaultLocale = service.LocaleList.FirstOrDefault(l => l.Lang == langId);
				if (defaultLocale != null)
				{
					return defaultLocale.Label;
				}
				defaultLocale = service.LocaleList.FirstOrDefault(l => l.Lang == defaultLangId);
				if (defaultLocale != null)
				{
					return defaultLocale.Label;
				}
				return service.Label;
			}
		}

		public bool IsAdapter => service.IsAdapter;
		public bool IsWriter => service.IsWriter;
		public bool IsReader => service.IsReader;
		public string CadInfoId => cadInfo?.Id;

		/// <summary>
		/// A null cadVersion takes the first condition's path; otherwise the first condition with
		/// an exactly equal Cad version wins. Either way the result is null when nothing fits or
		/// the list is empty.
		/// </summary>
		public string ComponentPath(string cadVersion)
		{
			if (cadVersion == null)
			{
				if (ConditionList.Count > 0)
				{
					return ConditionList[0].ComponentPath;
				}
			}
			else
			{
				foreach (var condition in ConditionList)
				{
					if (condition.CadVersion == cadVersion)
					{
						return condition.ComponentPath;
					}
				}
			}
			return null;
		}

		readonly Service service;
		CadInfo cadInfo;
		readonly string langId;
		static readonly string defaultLangId = "en";
	}

	public class ServiceCondition
	{
		public string ComponentPath { get; private set; }
		public string CadVersion { get; private set; }

		/// <summary>
		/// Both component_path and cad_version attributes are required.
		/// </summary>
		internal static ServiceCondition Load(XmlNode nodeCondition)
		{
			return new ServiceCondition
			{
				ComponentPath = nodeCondition.Attributes["component_path"].Value,
				CadVersion = nodeCondition.Attributes["cad_version"].Value
			};
		}
	}
}
