/*
 * Reads the id-to-cad_info_id mapping once from the Mapping children of the given node, then hands
 * the same table and language id to every ServiceDefinition it loads.
 */
using System.Xml;
using System.Collections.Generic;

namespace Elysium.SlaveNode
{
    public class ServiceDefinitionCreator
    {
        private Dictionary<string, string> IdToCadInfoId { get; set; }
        private string LangId { get; set; }

        internal ServiceDefinitionCreator(XmlNode nodeCadInfoIdMappingList, string langId)
        {
            LangId = langId;

            IdToCadInfoId = new Dictionary<string, string>();
            foreach (XmlNode node in nodeCadInfoIdMappingList.SelectNodes("Mapping"))
            {
                // Both attributes are required, and a repeated id makes Dictionary.Add throw.
                IdToCadInfoId.Add(node.Attributes["id"].Value, node.Attributes["cad_info_id"].Value);
            }
        }

        internal ServiceDefinition Load(XmlNode node)
        {
            return ServiceDefinition.Load(node, IdToCadInfoId, LangId);
        }
    }
}
