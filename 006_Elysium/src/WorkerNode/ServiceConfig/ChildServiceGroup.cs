/*
 * Wraps one nested ServiceGroup XML node and parses its LocalData and ServiceList children on
 * first access, caching each result for later reads.
 */
using System.Collections.Generic;
using System.Xml;

namespace Elysium.WorkerNode.ServiceConfig
{
    public class ChildServiceGroup
    {
        private readonly XmlNode xmlNode;
        private LocalData _localData = null;
        private IEnumerable<Service> _services = null;

        public ChildServiceGroup(XmlNode xmlNode)
        {
            this.xmlNode = xmlNode;
        }

        public LocalData LocalData
        {
            get
            {
                if (_localData == null)
                {
                    // The path is relative to this node, so only a direct LocalData child is read,
                    // not one deeper in the tree.
                    _localData = LocalData.Load(xmlNode.SelectSingleNode("./LocalData"));
                }
                return _localData;
            }
        }

        public IEnumerable<Service> Services
        {
            get
            {
                if (_services == null)
                {
                    _services = Service.CreateAll(xmlNode.SelectSingleNode("./ServiceList"));
                }
                return _services;
            }
        }

    }
}
