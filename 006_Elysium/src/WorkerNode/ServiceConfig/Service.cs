/*
 * Reads one Service element of a service configuration, optionally with a Cad info key taken from
 * its LocalData. Load looks for a LocalData child. When one is present, the value of its cad_info
 * item is split by the nested CadInfo into an id, a Cad version id and an internal name. All other
 * properties read their attribute on each access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Elysium.WorkerNode.ServiceConfig
{
	public class Service
	{
		public static Service Load(XmlNode xmlNode)
		{
			XmlNode localDataNode = xmlNode.SelectSingleNode("./LocalData");
			if (localDataNode == null)
			{
				return new Service(xmlNode);
			}
			var localData = LocalData.Load(localDataNode);
			// When LocalData exists, a cad_info item is required; FindByKey returns null otherwise
			// and reading Value throws.
			var cadInfo = localData.FindByKey("cad_info").Value;
			return new Service(xmlNode, new CadInfo(cadInfo));
		}

		private Service(XmlNode xmlNode)
		{
			this.xmlNode = xmlNode;
			this.cadInfo = null;
		}

		private Service(XmlNode xmlNode, CadInfo cadInfo)
		{
			this.xmlNode = xmlNode;
			this.cadInfo = cadInfo;
		}

		public string Id => xmlNode.Attributes["id"].Value;
		public string Label => xmlNode.Attributes["label"].Value;
		public string ServiceType => xmlNode.Attributes["service_type"]?.Value?.ToString();
		public bool Enabled
		{
			get {
				XmlAttribute en = xmlNode.Attributes["enabled"];
				// Only the exact text "false" disables; a missing attribute or "False" counts as
				// enabled.
				return en == null || en.Value != "false"; 
			}
		}

		public string CadVersionId => cadInfo?.CadVersionId;
		public string CadInfoId
		{
			get
			{
				if (ServiceType == "CustomComponent")
				{
					return null;
				}
				else
				{
					// Without Cad info the id is synthesized, e.g. Id "svc1" gives
					// "cad_info_svc1_".
					return cadInfo != null ? cadInfo.Id : "cad_info_" + Id +"_";
				}
			}
		}

		public static IEnumerable<Service> CreateAll(XmlNode serviceListNode)
		{
			return serviceListNode.SelectNodes("./Service").Cast<XmlNode>().Select(node => Load(node));
		}

		public class CadInfo
		{
			public string CadVersionId { get; }
			public string InternalName { get; }
			public string Id { get; }

			public CadInfo(string cadInfoKey)
			{
				Id = cadInfoKey;
				string[] cards = cadInfoKey.Split('_');
				CadVersionId = cards.Last();
				// Splitting "abc_def_v1" gives version "v1" and internal name "def", the last part
				// that differs from the version; a key with no such part, such as "v1", makes Last
				// throw.
				InternalName = cards.Last(str => str != CadVersionId);
			}
		}

		readonly XmlNode xmlNode;
		readonly CadInfo cadInfo;
	}
}
