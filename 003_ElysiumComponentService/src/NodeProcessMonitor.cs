/*
 * Checks and stops worker node processes by listen port. Status comes from running
 * check-worker-node-status.bat, found next to the executable, once per port. Killing finds the
 * ruby process whose command line, read through WMI, starts the slave node on that port and hands
 * its ID to PidProcessMonitor.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Elysium.Component.Service
{
    internal class NodeProcessMonitor
    {
        private static readonly string StatusCheckCommandName = "check-worker-node-status.bat";
        private readonly List<int> listenPorts;

        public NodeProcessMonitor(List<int> listenPorts)
        {
            this.listenPorts = listenPorts;
        }

        /// <summary>
        /// True only when every port matches expected; stops at the first mismatch. With ports 5559
        /// and 5560 and expected false, a running 5559 returns false without checking 5560.
        /// </summary>
        public bool EqualAllProcessesStatus(bool expected)
        {
            foreach (var port in listenPorts)
            {
                if (!EqualProcessStatus(port.ToString(), expected))
                {
                    return false;
                }
            }
            return true;
        }

        // The status check command exits with 0 when the worker node process for the given port is running.
        private bool EqualProcessStatus(string listenPort, bool expectedStatus)
        {
            using var p = new Process();
            p.StartInfo = new ProcessStartInfo
            {
                FileName = StatusCheckCommand(),
                Arguments = listenPort
            };
            p.Start();
            p.WaitForExit();

            // Exit 0 means running, so exit 1 with expected false gives true.
            return (p.ExitCode == 0) == expectedStatus;
        }

        /// <summary>
        /// Ports with no matching process give -1 and are skipped.
        /// </summary>
        public void KillAll()
        {
            foreach (var port in listenPorts)
            {
                var pid = GetProcessId(port.ToString());
                if (pid >= 0)
                {
                    PidProcessMonitor.KillSafelyWithEventLogging(pid);
                }
            }
        }

        // process command line
        // Example: "...\\ruby.exe" ".../env/factory/core/pool/start-slave-node" 5559 start ...
        private static int GetProcessId(string port)
        {
            // One searcher is reused, with its query replaced for each ruby process; only the
            // first matching process ID is returned, and -1 when none match.
            using var searcher = new ManagementObjectSearcher();
            foreach (var p in Process.GetProcessesByName("ruby"))
            {
                searcher.Query.QueryString = "SELECT * FROM Win32_Process WHERE ProcessId = " + p.Id;
                using var items = searcher.Get();
                foreach (var item in items)
                {
                    // The space after the port keeps "5559" from matching a command line for port
                    // 55590. A command line the service cannot read is null and matches nothing.
                    if (Regex.IsMatch(((ManagementObject)item)["CommandLine"]?.ToString() ?? "", "start-slave-node\" " + port + " start"))
                    {
                        return p.Id;
                    }
                }
            }

            return -1;
        }

        private static string StatusCheckCommand()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), StatusCheckCommandName);
        }
    }
}
