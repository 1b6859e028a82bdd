/*
 * Runs a Windows service that loads settings through a setting utility and parses the service
 * configuration XML. On start it mounts the configured file server, launches the worker nodes and
 * waits for them through a monitor built from one Communication per configured listen port. On
 * stop it reloads the settings, stops the nodes on those ports, unmounts the file server and waits
 * for the nodes to end. In both paths, if the wait times out, the monitor kills the nodes and the
 * process exits with code 1. Config and EventLogger are created lazily, and the monitor built in
 * OnStart is reused by OnStop.
 */
using Elysium.JalsatoRemoteWindowsService;
using Elysium.WorkerNode;
using Elysium.WorkerNode.ServiceConfig;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace Elysium.Component.Service
{
    public class WorkerNodeService : ServiceBase
    {
        /// <summary>
        /// Assigned only in OnStart. OnStop uses the same instance to wait for the nodes and, if
        /// needed, to kill them.
        /// </summary>
        private NodeProcessMonitor nodeProcessMonitor;
        private EventLogger _logger;
        private Config _config;

        /// <summary>
        /// Created on first use with the service name; the three numbers are passed to EventLogger
        /// as given.
        /// </summary>
        private EventLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new EventLogger(
                        Version.ServiceName,
                        820,
                        828,
                        829
                    );
                }
                return _logger;
            }
        }

        private Config Config
        {
            get
            {
                if (_config == null)
                {
                    _config = new Config();
                }
                return _config;
            }
        }

        /// <summary>
        /// The parent of the entry assembly's directory, passed to WorkerLauncher.Create. For
        /// example, an executable in C:\App\bin gives C:\App\bin\.., which Path.Combine leaves
        /// unresolved.
        /// </summary>
        private string InstallDirectory
        {
            get
            {
                return Path.Combine(
                    Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                    ".."
                );
            }
        }

        /// <summary>
        /// Called when the service is started.
        /// </summary>
        /// <param name="args">Arguments specified at service start.</param>
        protected override void OnStart(string[] args)
        {
            // Each failed check below logs and calls Environment.Exit(1), which ends the whole
            // process, so each later step runs only if the earlier ones passed.
            var su = SettingUtilityWrapper.Load();
            if (!su.IsLoaded())
            {
                Logger.Error("Could not load Setting Utility. Application cannot run.");
                Environment.Exit(1);
            }

            var settingsDir = su.SettingsDirectory;
            if (string.IsNullOrEmpty(settingsDir))
            {
                Logger.Error("Failed to run \"WorkerNode Service\". ServiceConfig.xml is not found.");
                Environment.Exit(1);
            }
            var parser = Parser.Parse(Path.Combine(settingsDir, Parser.XmlFileName));

            // Mountable is checked before Mount, so a missing file server setting gets its own
            // error message.
            if (!parser.DriveMountSetting.Mountable)
            {
                Logger.Error("Failed to run \"WorkerNode Service\". Please specify the file server from [File] > [Common Configuration] >[File Server Settings], and then try again.");
                Environment.Exit(1);
            }
            // Set before the launcher runs, so code in this process, and any child process started
            // after this point, sees the flag as 1. OnStop sets it back to 0 only on its kill
            // path.
            Environment.SetEnvironmentVariable("ELY_SN_LAUNCHED_BY_SERVICE", "1", EnvironmentVariableTarget.Process);
            string errorMsg = null;
            // Mount can succeed and still return a message in errorMsg; that message is then
            // logged as information rather than as an error.
            if (!parser.DriveMountSetting.Mount(out errorMsg))
            {
                Logger.Error("Failed to mount the specified file server. Please ensure that the settings are appropriate.");
                Logger.Error(errorMsg);
                Environment.Exit(1);
            }
            if (!string.IsNullOrEmpty(errorMsg))
            {
                Logger.Info(errorMsg);
            }

            try
            {
                // Any exception from creating the launcher or starting the nodes is logged with
                // its full text and ends the process.
                WorkerLauncher.Create(InstallDirectory, su).StartAll();
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Failed to start WorkerNodes. {0}", e));
                Environment.Exit(1);
            }

            // Select is lazy, so the Communication objects are created as NodeProcessMonitor
            // enumerates the sequence.
            var communications = parser.PerPortConfigurations.Select(
                c => new Communication(parser.CommunicationBase, c.ListenPort)
            );
            this.nodeProcessMonitor = new NodeProcessMonitor(communications, new PidProcessMonitor(Logger));
            // Waits up to TimeoutForStarting and checks every DurationForChecking. Unless the
            // start variable overrides the first value, these are 60 and 5.
            if (!this.nodeProcessMonitor.WaitUntilAllNodeRunning(
                this.Config.TimeoutForStarting,
                this.Config.DurationForChecking
            ))
            {
                Logger.Error("timeout to launch WorkerNode Service");
                Logger.Warn("start killing process for WorkerNode Service");
                this.nodeProcessMonitor.KillAll();
                // After KillAll, a true result means no node remains, which is why that branch
                // logs the finish.
                if (this.nodeProcessMonitor.WaitUntilNoNodeRunning(
                    this.Config.TimeoutForKilling,
                    this.Config.DurationForKilling
                ))
                {
                    Logger.Error("finish killing process for WorkerNode Service");
                }
                else
                {
                    Logger.Error("remain existing process. confirm eventlog");
                }
                Environment.Exit(1);
            }
            // Reached only when the start wait returned true. Stop is called on the monitor here,
            // and the same instance is used again in OnStop.
            this.nodeProcessMonitor.Stop();
            return;
        }

        /// <summary>
        /// Called when the service is stopped.
        /// </summary>
        protected override void OnStop()
        {
            // The settings are loaded and parsed again rather than kept from OnStart, so the ports
            // stopped here come from the configuration as it is at stop time.
            var su = SettingUtilityWrapper.Load();
            if (!su.IsLoaded())
            {
                Logger.Error("Could not load Setting Utility. Application cannot stop gracefully.");
                Environment.Exit(1);
            }

            var settingsDir = su.SettingsDirectory;
            if (string.IsNullOrEmpty(settingsDir))
            {
                Logger.Error("Failed to run \"WorkerNode Service\". ServiceConfig.xml is not found.");
                Environment.Exit(1);
            }
            var parser = Parser.Parse(Path.Combine(settingsDir, Parser.XmlFileName));

            try
            {
                // Only the listen ports are passed. The nodes are stopped before the file server
                // is unmounted.
                WorkerLauncher.Create(InstallDirectory, su).StopAll(
                    parser.PerPortConfigurations.Select(pp => pp.ListenPort)
                );
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Failed to stop WorkerNodes. {0}", e));
                Environment.Exit(1);
            }

            if (!parser.DriveMountSetting.Mountable)
            {
                Logger.Error("Failed to run \"WorkerNode Service\". Please specify the file server from [File] > [Common Configuration] >[File Server Settings], and then try again.");
                Environment.Exit(1);
            }
            string errorMsg = null;
            // Unlike Mount in OnStart, a failed Unmount only logs warnings, and the stop goes on
            // to the wait below.
            if (!parser.DriveMountSetting.Unmount(out errorMsg))
            {
                Logger.Warn("Failed to unmount the specified file server.");
                Logger.Warn(errorMsg);
            }
            else
            {
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    Logger.Info(errorMsg);
                }
            }

            // Waits up to TimeoutForStopping, which defaults to 60, and checks every
            // DurationForChecking. If the wait returns true, OnStop simply returns.
            if (!this.nodeProcessMonitor.WaitUntilNoNodeRunning(
                this.Config.TimeoutForStopping,
                this.Config.DurationForChecking
            ))
            {
                Logger.Error("timeout to finish WorkerNode Service");
                Logger.Warn("start killing process for WorkerNode Service");
                this.nodeProcessMonitor.KillAll();
                if (this.nodeProcessMonitor.WaitUntilNoNodeRunning(
                    this.Config.TimeoutForKilling,
                    this.Config.DurationForKilling
                ))
                {
                    Logger.Warn("finish killing process for WorkerNode Service");
                }
                else
                {
                    Logger.Error("remain existing process. confirm eventlog");
                }
                // Reset only on this kill path, just before exiting; a normal stop leaves the flag
                // at 1.
                Environment.SetEnvironmentVariable("ELY_SN_LAUNCHED_BY_SERVICE", "0", EnvironmentVariableTarget.Process);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Initializes a new instance of the service.
        /// </summary>
        public WorkerNodeService()
        {
            // Uses the same Version.ServiceName that is passed to the EventLogger created in
            // Logger.
            this.ServiceName = Version.ServiceName;
        }
    }
}
