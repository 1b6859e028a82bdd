/*
 * Represents one stored setting record, a tuple of CAD id, CAD version, full keyword and value,
 * split into a type and a bare keyword. FromSettingUtility parses records by their keyword prefix
 * and ToSettingUtility rebuilds them, putting the prefix back for writer, reader and optimizer
 * entries. The first tuple field holds either a numeric CAD id or a service id, and CadId and
 * ServiceId each expose it only when it is of their kind. IsSameConfig and SameConfigComparer
 * compare every field except the value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AsfalisSD = Elysium.WorkerNode.AsfalisConfigSetting.ServiceDefinition;

namespace Elysium.WorkerNodeSetting.Model
{
    public class E3dsConfig
    {
        private readonly string _cadId;
        /// <summary>
        /// The prefix marks writer, reader and optimizer settings; a keyword without it is an
        /// adapter setting and is kept whole.
        /// </summary>
        private static readonly string fullKeywordPattern = @"^ElybatchConfig_(?<type>writer|reader|optimizer)_(?<keyword>.+)";
        /// <summary>
        /// A first field made only of digits is a CAD id; anything else is treated as a service id.
        /// </summary>
        private static readonly string cadIdPattern = @"^\d+$";

        public string CadVersion { get; private set; }
        public E3dsConfigType Type { get; private set; }
        public string Keyword { get; private set; }
        public string Value { get; private set; }
        /// <summary>
        /// For example, a first field of "12" gives CadId "12" and ServiceId "", while "myservice"
        /// gives the reverse.
        /// </summary>
        public string CadId { get { return IsServiceId ? "" : _cadId; } }
        public string ServiceId { get { return IsServiceId ? _cadId : ""; } }
        public string TypeKey
        {
            get
            {
                switch (Type)
                {
                    case E3dsConfigType.Writer: return "writer";
                    case E3dsConfigType.Reader: return "reader";
                    case E3dsConfigType.Optimizer: return "optimizer";
                    default: return "";
                }
            }
        }
        public string FullKeyword
        {
            get
            {
                // Adapter keywords are stored without a prefix; the other types get it back, so
                // Reader with keyword "Path" gives "ElybatchConfig_reader_Path".
                if (this.Type == E3dsConfigType.Adapter)
                {
                    return Keyword;
                }
                return $"ElybatchConfig_{TypeKey}_{Keyword}";
            }
        }

        public E3dsConfig(string cadId, string cadVersion, E3dsConfigType type, string keyword, string value)
        {
            _cadId = cadId;
            CadVersion = cadVersion;
            Type = type;
            Keyword = keyword;
            Value = value;
        }

        public bool IsSameConfig(E3dsConfig target)
        {
            // The value is not compared, so two records for the same setting with different values
            // count as the same config.
            return _cadId == target._cadId && CadVersion == target.CadVersion && Type == target.Type && Keyword == target.Keyword;
        }

        public override int GetHashCode()
        {
            // Built from the same fields IsSameConfig compares, so configs it treats as equal
            // always get equal hash codes.
            return (_cadId + CadVersion + TypeKey + Keyword).GetHashCode();
        }

        /// <summary>
        /// Determine if this E3dsConfig should be converted to AsfalisServiceDefinition
        /// </summary>
        /// <param name="service">An AsfalisServiceDefinition</param>
        /// <returns>Determination result</returns>
        public bool IsTypeMatched(AsfalisSD service)
        {
            // Writer and reader services also accept adapter-wide settings. The checks run in
            // order, so a service flagged as both writer and reader is handled as a writer.
            if (service.IsWriter)
            {
                return Type == E3dsConfigType.Writer || Type == E3dsConfigType.Adapter;
            }
            else if (service.IsReader)
            {
                return Type == E3dsConfigType.Reader || Type == E3dsConfigType.Adapter;
            }
            else if (service.IsAdapter)
            {
                return Type == E3dsConfigType.Adapter;
            }
            else
            {
                return Type == E3dsConfigType.Optimizer;
            }
        }

        private bool IsServiceId { get { return !Regex.Match(_cadId, cadIdPattern, RegexOptions.IgnoreCase).Success; } }

        public System.Tuple<string, string, string, string> ToSettingUtility()
        {
            return new System.Tuple<string, string, string, string>(_cadId, CadVersion, FullKeyword, Value);
        }

        public static E3dsConfigType GetType(AsfalisSD service)
        {
            // Non-adapters map to Optimizer. For adapters, writer is checked before reader, and an
            // adapter that is neither maps to Adapter.
            return !service.IsAdapter ? E3dsConfigType.Optimizer : (service.IsWriter ? E3dsConfigType.Writer : (service.IsReader ? E3dsConfigType.Reader : E3dsConfigType.Adapter));
        }

        public static E3dsConfig FromSettingUtility(System.Tuple<string, string, string, string> record)
        {
            var cadId = record.Item1;
            var cadVersion = record.Item2;
            var fullKeyword = record.Item3;
            var value = record.Item4;
            E3dsConfigType type;
            string keyword;
            // A match splits the prefix off, so "ElybatchConfig_writer_Port" becomes type Writer
            // with keyword "Port".
            var match = Regex.Match(fullKeyword, fullKeywordPattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // A captured "writer" gives Writer, "reader" gives Reader, and any other capture
                // gives Optimizer.
                type = !match.Groups["type"].Value.Equals("writer") ? (match.Groups["type"].Value.Equals("reader") ? E3dsConfigType.Reader : E3dsConfigType.Optimizer) : E3dsConfigType.Writer;
                keyword = match.Groups["keyword"].Value;
            }
            else
            {
                // Without the prefix, the record is an adapter-wide setting and its stored keyword
                // is kept exactly as it is.
                type = E3dsConfigType.Adapter;
                keyword = fullKeyword;
            }
            return new E3dsConfig(cadId, cadVersion, type, keyword, value);
        }

        public static IEnumerable<E3dsConfig> FromSettingUtility(List<System.Tuple<string, string, string, string>> cadSettings)
        {
            // The result is lazy, so the records are parsed again each time it is enumerated.
            return cadSettings.Select(x => FromSettingUtility(x));
        }

        public static List<System.Tuple<string, string, string, string>> ToSettingUtility(IEnumerable<E3dsConfig> adpConfigs)
        {
            // Builds the list at once, keeping the input order.
            return adpConfigs.Select(x => x.ToSettingUtility()).ToList();
        }

        /// <summary>
        /// Lets LINQ operations such as Distinct treat two records as equal when their location,
        /// type and keyword match, whatever their values.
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
    }
}
