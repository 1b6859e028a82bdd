/*
 * Pairs a CAD config definition with a value held per instance; Keyword and Description read
 * through to the definition, and the keyword constructor builds a bare definition that is not
 * mandatory.
 */
using System.Collections.Generic;

namespace Elysium.SlaveNode
{
    public class CadConfiguration
    {
        public string Value { get; set; }
        public CadInfo.CadConfig CadConfig { get; private set; }
        public string Keyword { get => CadConfig.Key; }
        public Dictionary<string,string> Description { get =>CadConfig.Description; }

        public CadConfiguration(CadInfo.CadConfig cadConfig)
        {
            CadConfig = cadConfig;
        }
        public CadConfiguration(string keyword, string value)
        {
            CadConfig = new CadInfo.CadConfig();
            CadConfig.Key = keyword;
            Value = value;
        }
    }
}
