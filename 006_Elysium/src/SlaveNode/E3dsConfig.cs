/*
 * Represents one stored CAD or service setting and converts it to and from a four-string tuple of
 * id, CAD version, full keyword and value. Writer, reader and optimizer keywords are stored with
 * an ElybatchConfig_<type>_ prefix, while adapter keywords are stored bare. FromSettingUtility
 * splits the prefix back off. The stored id is either a numeric CAD id or a service id, told apart
 * by whether it is all digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Elysium.SlaveNode
{
    public enum E3dsConfigType
    {
        Writer,
        Reader,
        Adapter,
        Optimizer,
    }

    public class E3dsConfig
    {
        public string CadVersion { get; private set; }
        public E3dsConfigType Type { get; private set; }
        public string Keyword { get; private set; }
        public string Value { get; private set; }

        private readonly string _cadId;
        /// <summary>
        /// An all-digit id such as 123 appears as CadId with an empty ServiceId; any other id, such
        /// as enf2abc, appears as ServiceId with an empty CadId.
        /// </summary>
        public string CadId => (IsServiceId ? "" : _cadId);
        public string ServiceId => (IsServiceId ? _cadId : "");

        public string TypeKey
        {
            get
            {
                // Adapter has no type key, so it falls through to an empty string.
                switch (Type)
                {
                    case E3dsConfigType.Writer:
                        return "writer";

                    case E3dsConfigType.Reader:
                        return "reader";

                    case E3dsConfigType.Optimizer:
                        return "optimizer";

                    default:
                        break;
                }

                // とりあえず
                return "";
            }
        }

        public string FullKeyword
        {
            get
            {
                // A Writer with keyword Foo gives ElybatchConfig_writer_Foo, while an Adapter with
                // keyword Foo gives just Foo.
                switch (Type)
                {
                    case E3dsConfigType.Adapter:
                        return Keyword;

                    default:
                        return "ElybatchConfig_" + TypeKey + "_" + Keyword;
                }
            }
        }
        /// <summary>
        /// Anchored only at the start, so the keyword group takes everything after the type,
        /// including further underscores.
        /// </summary>
        private static readonly string fullKeywordPattern = "^ElybatchConfig_(?<type>writer|reader|optimizer)_(?<keyword>.+)";

        private static readonly string cadIdPattern = @"^\d+$";
        private bool IsServiceId => !Regex.Match(_cadId, cadIdPattern, RegexOptions.IgnoreCase).Success;

        public E3dsConfig(string cadId, string cadVersion, E3dsConfigType type, string keyword, string value)
        {
            _cadId = cadId;
            CadVersion = cadVersion;
            Type = type;
            Keyword = keyword;
            Value = value;
        }

        /// <summary>
        /// Two configs are the same when id, CAD version, type and keyword match. Value is ignored,
        /// so two entries for one setting with different values count as the same.
        /// </summary>
        public bool IsSameConfig(E3dsConfig target)
        {
            return _cadId == target._cadId &&
                CadVersion == target.CadVersion &&
                Type == target.Type &&
                Keyword == target.Keyword;
        }

        public override int GetHashCode()
        {
            // Built from the fields IsSameConfig compares, with TypeKey standing in for Type, so
            // configs that are the same always hash alike.
            return (_cadId + CadVersion + TypeKey + Keyword).GetHashCode();
        }

        /// <summary>
        /// Lets sets and Distinct treat configs for the same setting but with different values as
        /// duplicates.
        /// </summary>
        public class SameConfigComparer : IEqualityComparer<E3dsConfig>
        {
            public bool Equals(E3dsConfig conf1, E3dsConfig conf2)
            {
                return conf1.IsSameConfig(conf2);
            }

            public int GetHashCode(E3dsConfig conf)
            {
                return conf.GetHashCode();
            }
        }

        /// <summary>
        /// A writer or reader service also accepts Adapter configs, a plain adapter accepts only
        /// Adapter configs, and a non-adapter service accepts only Optimizer configs.
        /// </summary>
        public bool IsTypeMatched(ServiceDefinition service)
        {
            if (service.IsWriter)
            {
                return (Type == E3dsConfigType.Writer || Type == E3dsConfigType.Adapter);
            }

            if (service.IsReader)
            {
                return (Type == E3dsConfigType.Reader || Type == E3dsConfigType.Adapter);
            }

            if (service.IsAdapter)
            {
                return (Type == E3dsConfigType.Adapter);
            }

            return (Type == E3dsConfigType.Optimizer);
        }

        /// <summary>
        /// Writer is checked before Reader, so a service that is both maps to Writer.
        /// </summary>
        public static E3dsConfigType GetType(ServiceDefinition service)
        {
            if (!service.IsAdapter)
            {
                return E3dsConfigType.Optimizer;
            }

            if (service.IsWriter)
            {
                return E3dsConfigType.Writer;
            }

            if (service.IsReader)
            {
                return E3dsConfigType.Reader;
            }

            return E3dsConfigType.Adapter;
        }

        public Tuple<string, string, string, string> ToSettingUtility()
        {
            return new Tuple<string, string, string, string>(_cadId, CadVersion, FullKeyword, Value);
        }

        /// <summary>
        /// A keyword without the recognized prefix is taken unchanged as an Adapter keyword.
        /// </summary>
        public static E3dsConfig FromSettingUtility(Tuple<string, string, string, string> record)
        {
            string cadId = record.Item1;
            string cadVersion = record.Item2;
            string keyword = record.Item3;
            string value = record.Item4;

            // ElybatchConfig_(WRITER|READER|OPTIMIZER)_keyword がフォーマットだと思っている
            // ということにしておく
            E3dsConfigType type;
            string configKeyword;

            // The match is case-insensitive, and the branches below compare the captured type in
            // lower case, so "ElybatchConfig_READER_x" is a Reader as well.
            Regex regLmcKeyword = new Regex(fullKeywordPattern, RegexOptions.IgnoreCase);
            Match matchLmcKeyword = regLmcKeyword.Match(keyword);
            if (matchLmcKeyword.Success)
            {
                // typeとkeywordに分解する
                if (matchLmcKeyword.Groups["type"].Value.ToLowerInvariant() == "writer")
                {
                    type = E3dsConfigType.Writer;
                }
                else if (matchLmcKeyword.Groups["type"].Value.ToLowerInvariant() == "reader")
                {
                    type = E3dsConfigType.Reader;
                }
                else
                {
                    // optimizer
                    type = E3dsConfigType.Optimizer;
                }

                configKeyword = matchLmcKeyword.Groups["keyword"].Value;
            }
            else
            {
                // Adapter
                type = E3dsConfigType.Adapter;
                configKeyword = keyword;
            }

            return new E3dsConfig(cadId, cadVersion, type, configKeyword, value);
        }

        /// <summary>
        /// Returns a deferred sequence: records are parsed when it is enumerated, and parsed again
        /// on each enumeration.
        /// </summary>
        public static IEnumerable<E3dsConfig> FromSettingUtility(List<Tuple<string, string, string, string>> cadSettings)
        {
            return cadSettings.Select(x => FromSettingUtility(x));
        }

        /// <summary>
        /// Unlike the list-to-sequence conversion, this builds its list immediately.
        /// </summary>
        public static List<Tuple<string, string, string, string>> ToSettingUtility(IEnumerable<E3dsConfig> adpConfigs)
        {
            return adpConfigs.Select(x => x.ToSettingUtility()).ToList();
        }

    }
}
