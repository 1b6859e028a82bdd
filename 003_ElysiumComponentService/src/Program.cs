/*
 * Entry point that hands one ASFALISComponentService to the service control manager and blocks
 * until it stops.
 */
using System.ServiceProcess;

namespace Elysium.Component.Service
{
    internal static class Program
    {
        static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[]
            {
                new ASFALISComponentService()
            };
            ServiceBase.Run(servicesToRun);
        }
    }
}
