/*
 * Derives product strings from the executing assembly's name and version, with fixed fallbacks
 * when these cannot be read.
 */
using System;
using System.Reflection;

namespace Elysium.SlaveNode
{
    public static class ProductInfo
    {
        public static string ExVersion()
        {
            Version ver = Assembly.GetExecutingAssembly()?.GetName()?.Version;
            if (ver == null)
            {
                return "";
            }

            // NOTE: Build and Revision(os default revision == 0) are ignored
            return String.Format("EX{0}.{1}", ver.Major, ver.Minor);
        }

        public static string Name()
        {
            // Falls back to "WorkerNode" when the name cannot be read.
            return Assembly.GetExecutingAssembly()?.GetName()?.Name ?? "WorkerNode";
        }

        public static string ProductFamilyName()
        {
            return "3DxSUITE";
        }
    }
}
