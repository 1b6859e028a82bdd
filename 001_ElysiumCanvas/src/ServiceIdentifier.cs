/*
 * Identifies a service by id plus optional version and label. For example, id "a", version null
 * and label "x" give "a/x".
 */
using System.Text;

namespace Elysium.Canvas
{
    public class ServiceIdentifier
    {
        public string ServiceId { get; set; }
        public string CadVersion { get; set; }
        public string Label { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(ServiceId);
            if (CadVersion != null) sb.Append("/" + CadVersion);
            if (Label != null) sb.Append("/" + Label);
            return sb.ToString();
        }
    }
}
