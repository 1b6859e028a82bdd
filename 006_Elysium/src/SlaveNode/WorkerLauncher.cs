using System.Diagnostics;
using System.IO;

namespace Elysium.SlaveNode
{
    public class WorkerLauncher
    {
        private readonly string location;
        private const string fileName = "WorkerLauncher.exe";

        public WorkerLauncher(string location)
        {
            this.location = location;
        }

        /// <summary>
        /// This blocks until the launcher exits and returns its exit code.
        /// </summary>
        public int StartAll()
        {
#pragma warning disable CA2000
            var p = CreateProcess("start", null);
#pragma warning restore CA2000

            p.Start();
            p.WaitForExit();
            return p.ExitCode;
        }

        public int StopAll()
        {
#pragma warning disable CA2000
            var p = CreateProcess("stop", null);
#pragma warning restore CA2000

            p.Start();
            p.WaitForExit();
            return p.ExitCode;
        }

        /// <summary>
        /// The caller owns the returned process, which has not been started yet, and must start and
        /// dispose it.
        /// </summary>
        public Process CreateStartProcess(int port)
        {
            return CreateProcess("start", port);
        }

        public Process CreateStopProcess(int port)
        {
            return CreateProcess("stop", port);
        }

        private Process CreateProcess(string mode, int? listenPort)
        {
            string arguments;
            // Without a port, the launcher gets only the mode and acts on all workers.
            if (listenPort.HasValue)
            {
                arguments = $"/Mode={mode} /ListenPort={listenPort}";
            }
            else
            {
                arguments = $"/Mode={mode}";
            }

            return new Process
            {
                StartInfo =
                {
                    FileName = FilePath,
                    Arguments = arguments,
                    UseShellExecute = false,
                }
            };
        }

        private string FilePath => Path.Combine(location, fileName);
    }
}
