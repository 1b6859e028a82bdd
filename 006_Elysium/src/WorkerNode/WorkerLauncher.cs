/*
 * Starts and stops workers through an IJalsatoRemoteServerCommand. Create wires in the install
 * directory and the settings, definition and log directories read from the setting utility.
 */
using System.Collections.Generic;
using System.IO;

namespace Elysium.WorkerNode
{
    public class WorkerLauncher
    {
        private readonly IJalsatoRemoteServerCommand jalsatoRemoteServer;

        public WorkerLauncher(IJalsatoRemoteServerCommand jalsatoRemoteServer)
        {
            this.jalsatoRemoteServer = jalsatoRemoteServer;
        }

        public static WorkerLauncher Create(string installDirectory, ISettingUtility settingUtil)
        {
            return new WorkerLauncher(new JalsatoRemoteServerCommand(
                installDirectory,
                settingUtil.SettingsDirectory,
                settingUtil.DefinitionDirectory,
                GetLogDirectory(installDirectory, settingUtil)
                ));
        }

        /// <summary>
        /// An empty log setting falls back to the log folder under the install directory, which is
        /// not created here; a configured directory is created if it is missing.
        /// </summary>
        private static string GetLogDirectory(string installDirectory, ISettingUtility settingUtil)
        {
            var logDir = settingUtil.LogDirectory;
            if (string.IsNullOrEmpty(logDir))
            {
                return Path.Combine(installDirectory, "log");
            }
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            return logDir;
        }

        public void StartAll()
        {
            jalsatoRemoteServer.StartAll();
        }

        /// <summary>
        /// Stops ports one by one in the order given, and each stop launches its own script
        /// process.
        /// </summary>
        public void StopAll(IEnumerable<int> ports)
        {
            foreach (int port in ports)
            {
                this.Stop(port);
            }
        }

        public void Start(int port)
        {
            jalsatoRemoteServer.Start(port);
        }

        public void Stop(int port)
        {
            jalsatoRemoteServer.Stop(port);
        }
    }
}
