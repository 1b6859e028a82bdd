/*
 * Runs WorkerLauncher.exe from a given folder in start or stop mode. Without a port it waits for
 * the process to exit and returns its exit code. With a port it returns an unstarted Process that
 * the caller starts and disposes.
 */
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

        public int StartAll()
        {
            // The using declaration disposes the process after the exit code has been read.
            using var p = CreateProcess("start", null);

            p.Start();
            p.WaitForExit();
            return p.ExitCode;
        }

        public int StopAll()
        {
            using var p = CreateProcess("stop", null);

            p.Start();
            p.WaitForExit();
            return p.ExitCode;
        }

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
            if (listenPort.HasValue)
            {
                // For example, mode start with port 8080 gives "/Mode=start /ListenPort=8080".
                arguments = $"/Mode={mode} /ListenPort={listenPort}";
            }
            else
            {
                arguments = $"/Mode={mode}";
            }

            // With UseShellExecute false, FilePath must name the executable itself, which is
            // started directly.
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
