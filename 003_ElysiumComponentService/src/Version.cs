/*
 * Reads the service name once from the assembly's title attribute when the type is first used.
 */
using System.Reflection;

namespace Elysium.Component.Service
{
    public class Version
    {
        static Assembly assembly = Assembly.GetExecutingAssembly();
        public static readonly string ServiceName =
                        ((AssemblyTitleAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))).Title;
    }
}
