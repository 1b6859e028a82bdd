/*
 * Reports product identity from the executing assembly's metadata, with fixed strings for the
 * product family names.
 */
using System.Reflection;

namespace Elysium.WorkerNode
{
    public static class ProductInfo
    {
        public static string ExVersion()
        {
            var ver = Assembly.GetExecutingAssembly()?.GetName()?.Version;
            return (ver == null) ? "" : $"EX{ver.Major}.{ver.Minor}";
        }

        public static string Name()
        {
            // Falls back to "WorkerNode" when the assembly has no name.
            return Assembly.GetExecutingAssembly()?.GetName()?.Name ?? "WorkerNode";
        }

        public static string ProductFamilyInternalName()
        {
            return "3DxSUITE";
        }

        public static string ProductFamilyName()
        {
            return "3D-SUITE";
        }

        public static string CopyrightText()
        {
            var attr = Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
            return (attr == null) ? "" : attr.Copyright;
        }
    }
}
