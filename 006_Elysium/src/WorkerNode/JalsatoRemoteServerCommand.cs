/*
 * Runs the install directory's bin\start-worker-node.bat script to start every worker, or to start
 * or stop the one on a given port, passing the config, definition and log directories to it
 * through environment variables. Each call first checks that the script exists and throws
 * StartWorkerNodeBatNotFoundException if it does not, so nothing is launched.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Elysium.WorkerNode
{
    class StartWorkerNodeBatNotFoundException : Exception
    {
        public StartWorkerNodeBatNotFoundException()
        {
        }

        public StartWorkerNodeBatNotFoundException(string message) : base(message)
        {
        }

        public StartWorkerNodeBatNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    class JalsatoRemoteServerCommand : IJalsatoRemoteServerCommand
    {
        private readonly string installDirectory;
        private readonly string configDirectory;
        private readonly string definitionDirectory;
        private readonly string logDirectory;
        public JalsatoRemoteServerCommand(string installDirectory, string configDirectory, string definitionDirectory, string logDirectory)
        {
            this.installDirectory = installDirectory;
            this.configDirectory = configDirectory;
            this.definitionDirectory = definitionDirectory;
            this.logDirectory = logDirectory;
        }

        public void StartAll()
        {
            // The Process object is disposed right away; this releases the handle only, and the
            // script keeps running without being waited on.
            Process.Start(CreateProcessStartInfo("start"))?.Dispose();
        }
        public void Start(int port)
        {
            // The port becomes the script's second argument; port 8080 gives the arguments "start
            // 8080".
            Process.Start(CreateProcessStartInfo($"start {port}"))?.Dispose();
        }
        public void Stop(int port)
        {
            Process.Start(CreateProcessStartInfo($"stop {port}"))?.Dispose();
        }

        private ProcessStartInfo CreateProcessStartInfo(string arguments)
        {
            var path = GetStartWorkerNodeBatPath();
            if (path == null) throw new StartWorkerNodeBatNotFoundException();

            var si = new ProcessStartInfo(path)
            {
                UseShellExecute = false,
                Arguments = arguments,
                WindowStyle = ProcessWindowStyle.Minimized,
            };
            // These variables reach the script only because UseShellExecute is false; they are
            // added on top of the environment inherited from the current process.
            si.EnvironmentVariables.Add("ELY_CANVAS_CONFIG_DIR", configDirectory);
            si.EnvironmentVariables.Add("ELY_CANVAS_DEFINITION_DIR", definitionDirectory);
            // The log variable is optional: when logDirectory is null it is simply not set.
            if (logDirectory != null)
            {
                si.EnvironmentVariables.Add("ELY_CANVAS_LOG_DIR", logDirectory);
            }
            return si;
        }

        private string GetStartWorkerNodeBatPath()
        {
            var path = Path.Combine(installDirectory, "bin", "start-worker-node.bat");

            return File.Exists(path) ? path : null;
        }
    }
}
