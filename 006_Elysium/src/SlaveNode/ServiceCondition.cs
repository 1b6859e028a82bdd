/*
 * Reads a Condition element's component_path and cad_version attributes. Both are required: a
 * missing one leaves the attribute lookup null, and reading Value then throws.
 */
using System.Xml;

namespace Elysium.SlaveNode
{
    public class ServiceCondition
    {
        public string ComponentPath { get; private set; }
        public string CadVersion { get; private set; }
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
