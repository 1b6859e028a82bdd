/*
 * Wraps the /ConfigInfo root of a service configuration document and exposes its service groups
 * and worker settings on demand. Each property resolves its child nodes on first access and caches
 * the result. The service group list is cached as a deferred query, so each enumeration builds
 * fresh ParentServiceGroup objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Elysium.WorkerNode.ServiceConfig
{
	public class ConfigInfo
	{
		public static ConfigInfo Load(XmlDocument xmlDocument)
		{
			return new ConfigInfo(xmlDocument.SelectSingleNode("/ConfigInfo"));
		}

		public ConfigInfo(XmlNode xmlNode)
		{
			this.xmlNode = xmlNode;
		}

		public IEnumerable<ParentServiceGroup> ServiceGroupList
		{
			get
			{
				if (_serviceGroupList == null)
				{
					_serviceGroupList = xmlNode.SelectNodes("./ServiceGroupList/ServiceGroup").Cast<XmlNode>().Select(sg => new ParentServiceGroup(sg));
				}
				return _serviceGroupList;
			}
		}

		public WorkerConfiguration WorkerConfiguration
		{
			get
			{
				if (_workerConfiguration == null)
				{
					_workerConfiguration = new WorkerConfiguration(xmlNode.SelectSingleNode("./Property/WorkerConfiguration"));
				}
				return _workerConfiguration;

			}
		}


		readonly XmlNode xmlNode;

		IEnumerable<ParentServiceGroup> _serviceGroupList;
		WorkerConfiguration _workerConfiguration;
	}
}
