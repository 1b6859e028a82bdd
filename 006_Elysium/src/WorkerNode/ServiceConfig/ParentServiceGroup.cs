/*
 * Wraps one ServiceGroup element and reads its attributes on every access, substituting defaults
 * for missing values. It also lazily wraps the element's LocalData child and its nested
 * ServiceGroup child, caching each wrapper after first use.
 */
using System.Xml;

namespace Elysium.WorkerNode.ServiceConfig
{
	public class ParentServiceGroup
	{
		public ParentServiceGroup(XmlNode xmlNode)
		{
			this.xmlNode = xmlNode;
		}

		public int ListenPort
		{
			get {
				XmlAttribute listenPortAttr = xmlNode.Attributes["listen_port"];
				int port;
				// Gives 0 when listen_port is missing or not an integer, e.g. "80a".
				return listenPortAttr != null && int.TryParse(listenPortAttr.Value, out port) ? port : 0;
			}
		}

		public string Label
		{
			get {
				XmlAttribute label = xmlNode.Attributes["label"];
				return label != null && !string.IsNullOrEmpty(label.Value) ? label.Value : "";
			}
		}

		public string Guid
		{
			get
			{
				XmlAttribute guid = xmlNode.Attributes["guid"];
				return guid != null && !string.IsNullOrEmpty(guid.Value) ? guid.Value : "";
			}
		}

		public LocalData LocalData
		{
			get
			{
				if (_localData == null)
				{
					// A missing LocalData child makes LocalData.Load fail on the null node.
					_localData = ServiceConfig.LocalData.Load(xmlNode.SelectSingleNode("./LocalData"));
				}
				return _localData;
			}
		}

		public ChildServiceGroup ChildServiceGroup
		{
			get {
				if(_childServiceGroup == null)
				{
					// Wraps the nested ServiceGroup element, which may be null when absent.
					_childServiceGroup = new ChildServiceGroup(xmlNode.SelectSingleNode("./ServiceGroup"));
				}
				return _childServiceGroup;
			}
		}

		readonly XmlNode xmlNode;
		LocalData _localData;
		ChildServiceGroup _childServiceGroup;
	}
}
