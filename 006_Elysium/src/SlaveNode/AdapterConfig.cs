/*
 * Holds one CAD setting (CAD id, CAD version, type, keyword, value) and converts it to and from
 * the four-string tuples the setting utility stores. Writer and reader entries are stored under a
 * prefixed full keyword. FullKeyword builds that keyword and FromSettingUtility splits it back
 * with a regex, while entries of type Both keep the bare keyword. IsTypeMatched and GetType relate
 * entries to a ServiceDefinition through its writer and reader flags. SameConfigComparer treats
 * two entries as one setting when every field except Value matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Elysium.SlaveNode
{
    public class AdapterConfig
    {
        /// <summary>
        /// Matched ignoring case. The greedy keyword group keeps everything after the second
        /// underscore, so "ElybatchConfig_reader_a_b" yields Reader with keyword "a_b".
        /// </summary>
        private static readonly string fullKeywordPattern = "^ElybatchConfig_(?<type>writer|reader)_(?<keyword>.+)";

        #region Interfaces

        /// <summary>
        /// CAD Id (e.g. 104, ...)
        /// </summary>
        public string CadId { get; private set; }
        /// <summary>
        /// CAD Version (e.g. 16, 20)
        /// </summary>
        public string CadVersion { get; private set; }
        /// <summary>
        /// CAD Config Type (全サービスで共通 / 書出し / 読込)
        /// </summary>
        public CadConfigType Type { get; private set; }
        /// <summary>
        /// Adapter Config Keyword（Writer/ReaderのプリフィックスのないKeyword）
        /// </summary>
        public string Keyword { get; private set; }
        /// <summary>
        /// Adapter Config Keywordに対する値
        /// </summary>
        public string Value { get; private set; }

        public string TypeKey
        {
            get
            {
                // Any type other than Writer or Reader, including Both, yields an empty key.
                switch (Type)
                {
                    case CadConfigType.Writer:
                        return "writer";
                    case CadConfigType.Reader:
                        return "reader";
                }
                return "";
            }
        }

        public string FullKeyword
        {
            get
            {
                // Inverse of the parsing in FromSettingUtility. A Both keyword that itself matches
                // the prefix pattern would be read back as Writer or Reader.
                if (Type == CadConfigType.Both)
                    return Keyword;
                else
                    return "ElybatchConfig_" + TypeKey + "_" + Keyword;
            }
        }

        #endregion // Interfaces

        #region Constructor

        public AdapterConfig(string cadId, string cadVersion, CadConfigType type, string keyword, string value)
        {
            CadId = cadId;
            CadVersion = cadVersion;
            Type = type;
            Keyword = keyword;
            Value = value;
        }

        #endregion // Constructor

        #region Methods

        public bool IsSameConfig(AdapterConfig target)
        {
            // Value is not compared, so the same setting holding a different value still counts as
            // the same config. A null target throws.
            return CadId == target.CadId && CadVersion == target.CadVersion && Type == target.Type && Keyword == target.Keyword;
        }

        public bool IsTypeMatched(ServiceDefinition service)
        {
            // The writer check comes before the reader check. A service that is neither accepts
            // only Both entries.
            if (service.IsWriter)
                return Type == CadConfigType.Writer || Type == CadConfigType.Both;
            if (service.IsReader)
                return Type == CadConfigType.Reader || Type == CadConfigType.Both;
            return Type == CadConfigType.Both;
        }

        public Tuple<string, string, string, string> ToSettingUtility()
        {
            // The tuple order (CadId, CadVersion, FullKeyword, Value) is the order
            // FromSettingUtility reads back.
            return Tuple.Create(
                    CadId,
                    CadVersion,
                    FullKeyword,
                    Value
                );
        }

        public static CadConfigType GetType(ServiceDefinition service)
        {
            // Non-adapter services, and adapters whose id fits neither the writer nor the reader
            // pattern, map to Both.
            if (service.IsAdapter)
            {
                if (service.IsWriter)
                    return CadConfigType.Writer;
                if (service.IsReader)
                    return CadConfigType.Reader;
            }
            return CadConfigType.Both;
        }

        public static AdapterConfig FromSettingUtility(Tuple<string, string, string, string> record)
        {
            var _CadId = record.Item1;
            var _CadVersion = record.Item2;
            var _FullKeyword = record.Item3;
            var _Value = record.Item4;

            CadConfigType _Type;
            string _Keyword;
            {
                var match = Regex.Match(_FullKeyword, fullKeywordPattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    // The pattern only allows writer or reader, so anything that is not "writer"
                    // after lowering is reader. The keyword keeps its stored case.
                    _Type = match.Groups["type"].Value.ToLowerInvariant() == "writer" ? CadConfigType.Writer : CadConfigType.Reader;
                    _Keyword = match.Groups["keyword"].Value;
                }
                else
                {
                    // With no prefix, a full keyword "Foo" becomes type Both with keyword "Foo".
                    _Type = CadConfigType.Both;
                    _Keyword = _FullKeyword;
                }
            }

            return new AdapterConfig(_CadId, _CadVersion, _Type, _Keyword, _Value);
        }

        public static List<AdapterConfig> FromSettingUtility(List<Tuple<string, string, string, string>> cadSettings)
        {
            // Converts each record in order. A record with a null full keyword makes Regex.Match
            // throw, which aborts the whole list.
            return cadSettings.Select(x => FromSettingUtility(x)).ToList();
        }

        public static List<Tuple<string, string, string, string>> ToSettingUtility(List<AdapterConfig> adpConfigs)
        {
            return adpConfigs.Select(x => x.ToSettingUtility()).ToList();
        }

        #endregion // Methods

        #region Nested classes

        public class SameConfigComparer : IEqualityComparer<AdapterConfig>
        {
            public bool Equals(AdapterConfig conf1, AdapterConfig conf2)
            {
                return conf1.IsSameConfig(conf2);
            }
            public int GetHashCode(AdapterConfig conf)
            {
                // Uses the same four fields as IsSameConfig, with TypeKey standing in for Type, so
                // configs that compare equal always hash alike.
                return (conf.CadId + conf.CadVersion + conf.TypeKey + conf.Keyword).GetHashCode();
            }
        }

        #endregion // Nested classes
    }
}
