/*
 * Runs the worker node as a Windows service. OnStart reads ServiceConfig.xml from the settings
 * directory, mounts the configured network drive, runs WorkerLauncher.exe, and then polls a
 * NodeProcessMonitor built from the configured listen ports until every worker node reports
 * running. OnStop runs the launcher in stop mode, unmounts the drive and polls until every port
 * reports stopped. That poll reuses the monitor OnStart stored, so OnStart must have reached that
 * point first. When either poll times out, a second poll repeatedly kills the matching processes,
 * and the service process then exits with code 1.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Elysium.SlaveNode;
using Elysium.JalsatoRemoteWindowsService;

namespace Elysium.Component.Service
{
    public class ASFALISComponentService : ServiceBase
    {
        private static readonly string workerLauncherExeName = "WorkerLauncher.exe";
        private static readonly string serviceConfigXmlName = Elysium.SlaveNode.ServiceConfig.XmlFileName;
        /// <summary>
        /// Created in OnStart once the launcher has run, and read again by OnStop; it holds the
        /// listen ports read from ServiceConfig.xml.
        /// </summary>
        private NodeProcessMonitor nodeProcessMonitor;
        private System.ComponentModel.IContainer components;
        private EventLog eventLog;
        // Timeout for overall killing process status check.
        private TimeSpan timeoutToKillProcesses = TimeSpan.FromSeconds(600.0);
        // wait duration for WorkerNode to finish terminate signal process in case that worker node script/binary does not close immediately. 
        private int durationToKillProcesses = 30000;
        /// <summary>
        /// Milliseconds between status checks while waiting for the worker nodes to start or stop;
        /// with the default 600-second start timeout that is at most about 120 checks.
        /// </summary>
        private int durationToCheckExistingProcesses = 5000;

        public ASFALISComponentService()
        {
            this.InitializeComponent();

            // Replaces the fixed source and service name set in InitializeComponent with the
            // assembly title, so the service name, the event source and the logger's source agree.
            this.eventLog.Source = Version.ServiceName;
            this.ServiceName = Version.ServiceName;
        }

        protected override void OnStart(string[] args)
        {
            var settingUtility = new Elysium.SlaveNode.SettingUtilityWrapper(Elysium.SlaveNode.ProductInfo.Name(), Elysium.SlaveNode.ProductInfo.ExVersion());
            // Each failed precondition here calls Environment.Exit(1), which ends the whole
            // service process rather than returning from OnStart.
            if (!settingUtility.IsLoaded()) {
                ComponentEventLogger.Error("Could not load Setting Utility. Application cannot run.");
                Environment.Exit(1);
            }
            string settingsDirectory = settingUtility.SettingsDirectory;
            if (string.IsNullOrEmpty(settingsDirectory)) {
                ComponentEventLogger.Error("Failed to run \"WorkerNode Service\". ServiceConfig.xml is not found.");
                Environment.Exit(1);
            }
            var serviceConfigPath = Path.Combine(settingsDirectory, serviceConfigXmlName);
            var driveMountSetting = Elysium.SlaveNode.ServiceConfig.LoadDriveMountSetting(serviceConfigPath);
            // When Mountable is false the service logs and exits before mounting or launching
            // anything.
            if (!driveMountSetting.Mountable())
            {
                ComponentEventLogger.Error("Failed to run \"WorkerNode Service\". Please specify the work folder from [File] > [Common Configuration] >[Working Directory Settings], and then try again.");
                Environment.Exit(1);
            }

            // Start timeout in seconds, 600 unless the environment variable overrides it; a
            // non-numeric value makes int.Parse throw.
            var serviceStartProcessTimeoutSeconds = Environment.GetEnvironmentVariable("ELY_SN_SERVICE_START_PROCESS_TIMEOUT") ?? "600";
            var timeoutSpan = TimeSpan.FromSeconds(int.Parse(serviceStartProcessTimeoutSeconds));

            // Environment variable to indicate this worker node is launched by the service
            Environment.SetEnvironmentVariable("ELY_SN_LAUNCHED_BY_SERVICE", "1", EnvironmentVariableTarget.Process);

            // The drive is mounted before the launcher runs, and after the variable above is set
            // in this process, since child processes started with Process.Start inherit its
            // environment.
            if(!MountSharedDrive(driveMountSetting))
            {
                ComponentEventLogger.Error("Failed to mount the specified network drive. Please ensure that the settings are appropriate.");
                Environment.Exit(1);
            }

            // start the worker node
            InvokeWorkerLauncher();

            // find ports to check from ServiceConfig.xml
            var listenPorts = Elysium.SlaveNode.ServiceConfig.LoadAllListenPorts(serviceConfigPath);
            // An empty port list makes every status check pass at once.
            nodeProcessMonitor = new NodeProcessMonitor(listenPorts);
            // Polls every 5 seconds until each listen port's status script reports running, or
            // gives up after the start timeout.
            if (!WaitUntil(() =>
            {
                return nodeProcessMonitor.EqualAllProcessesStatus(true);
            },
            timeoutSpan, durationToCheckExistingProcesses))
            {
                ComponentEventLogger.Error("timeout to launch WorkerNode Service");
                ComponentEventLogger.Warn("start killing process for WorkerNode Service");

                // Each attempt kills every ruby worker found for the ports and then checks that
                // all report stopped, retrying every 30 seconds for up to 600 seconds, about 21
                // attempts.
                if (WaitUntil(() =>
                {
                    nodeProcessMonitor.KillAll();
                    return nodeProcessMonitor.EqualAllProcessesStatus(false);
                },
                timeoutToKillProcesses, durationToKillProcesses))
                {
                    ComponentEventLogger.Error("finish killing process for WorkerNode Service");
                }
                else
                {
                    ComponentEventLogger.Error("remain existing process. confirm eventlog");
                }
                // The service exits after a start timeout whether or not the kill succeeded.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// The stop timeout defaults to 300 seconds. The launcher's stop mode runs first, then the
        /// drive is unmounted, and only after that does the wait for the worker nodes begin.
        /// </summary>
        protected override void OnStop()
        {
            var serviceStopWaitingTimeoutSeconds = Environment.GetEnvironmentVariable("ELY_SN_SERVICE_STOP_WAITING_TIMEOUT") ?? "300";
            var timeoutSpan = TimeSpan.FromSeconds(int.Parse(serviceStopWaitingTimeoutSeconds));

            // stop the worker-node
            InvokeWorkerLauncher("/MODE=stop");

            var settingUtility = new Elysium.SlaveNode.SettingUtilityWrapper(Elysium.SlaveNode.ProductInfo.Name(), Elysium.SlaveNode.ProductInfo.ExVersion());
            if (!settingUtility.IsLoaded()) {
                ComponentEventLogger.Error("Could not load Setting Utility. Application cannot stop gracefully.");
                Environment.Exit(1);
            }
            string settingsDirectory = settingUtility.SettingsDirectory;
            if (string.IsNullOrEmpty(settingsDirectory)) {
                ComponentEventLogger.Error("Failed to run \"WorkerNode Service\". ServiceConfig.xml is not found.");
                Environment.Exit(1);
            }
            var serviceConfigPath = Path.Combine(settingsDirectory, serviceConfigXmlName);
            var driveMountSetting = Elysium.SlaveNode.ServiceConfig.LoadDriveMountSetting(serviceConfigPath);
            if (!driveMountSetting.Mountable())
            {
                ComponentEventLogger.Error("Failed to run \"WorkerNode Service\". Please specify the work folder from [File] > [Common Configuration] >[Working Directory Settings], and then try again.");
                Environment.Exit(1);
            }
            UnmountSharedDrive(driveMountSetting);
            // Uses the monitor created in OnStart and the same kill-and-recheck fallback as the
            // start path.
            if (!WaitUntil(() =>
            {
                return nodeProcessMonitor.EqualAllProcessesStatus(false);
            },
            timeoutSpan, durationToCheckExistingProcesses))
            {
                ComponentEventLogger.Error("timeout to finish WorkerNode Service");
                ComponentEventLogger.Warn("start killing process for WorkerNode Service");

                if (WaitUntil(() =>
                {
                    nodeProcessMonitor.KillAll();
                    return nodeProcessMonitor.EqualAllProcessesStatus(false);
                },
                timeoutToKillProcesses, durationToKillProcesses))
                {
                    ComponentEventLogger.Warn("finish killing process for WorkerNode Service");
                }
                else
                {
                    ComponentEventLogger.Error("remain existing process. confirm eventlog");
                }
                // Only on this timeout path does the flag go back to 0; a stop that finishes in
                // time leaves it at 1.
                Environment.SetEnvironmentVariable("ELY_SN_LAUNCHED_BY_SERVICE", "0", EnvironmentVariableTarget.Process);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Runs the mount command through the command interpreter named by ComSpec with /c, piping
        /// an echoed empty quoted string into its standard input, and waits for it to finish. Only
        /// an exit code above zero counts as failure, so 0 or a negative code returns true.
        /// </summary>
        private static bool MountSharedDrive(DriveMountSetting dms)
        {
            using var p = new Process();
            p.StartInfo = new ProcessStartInfo
            {
                FileName = Environment.GetEnvironmentVariable("ComSpec"),
                Arguments = "/c echo \"\" | " + dms.MountCommand()
            };
            p.Start();
            p.WaitForExit();

            if (p.ExitCode > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the unmount command the same way as MountSharedDrive, without the piped input, and
        /// waits for it.
        /// </summary>
        private static void UnmountSharedDrive(DriveMountSetting dms)
        {
            using var p = new Process();
            p.StartInfo = new ProcessStartInfo
            {
                FileName = Environment.GetEnvironmentVariable("ComSpec"),
                Arguments = "/c " + dms.UnmountCommand()
            };
            p.Start();
            p.WaitForExit();
        }

        /// <summary>
        /// Runs WorkerLauncher.exe synchronously with the given arguments (none to start,
        /// /MODE=stop to stop). A positive exit code ends the service process with that same code;
        /// for example, launcher exit 3 gives service exit 3.
        /// </summary>
        private static void InvokeWorkerLauncher(string arguments = "")
        {
            using var p = new Process();
            p.StartInfo.FileName = WorkerLauncherExe();
            p.StartInfo.Arguments = arguments;
            p.Start();
            p.WaitForExit();
            if (p.ExitCode > 0)
            {
                Environment.Exit(p.ExitCode);
            }
        }

        /// <summary>
        /// Resolves the launcher in the folder of the entry assembly rather than the current
        /// directory, which for a Windows service is typically System32.
        /// </summary>
        private static string WorkerLauncherExe()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), workerLauncherExeName);
        }

        /// <summary>
        /// Checks the condition before the clock, so it runs at least once even with a zero
        /// timeout, and sleeps duration milliseconds between tries. The condition's own run time
        /// counts toward the timeout, so the last check can land up to one duration plus one check
        /// past the limit.
        /// </summary>
        private bool WaitUntil(Func<bool> isFinished, TimeSpan timeOut, int duration)
        {
            var beginTimeStamp = DateTime.Now;
            while (true)
            {
                if (isFinished())
                {
                    return true;
                }
                if (DateTime.Now - beginTimeStamp > timeOut)
                {
                    return false;
                }
                Thread.Sleep(duration);
            }
        }

        private void eventLog_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the event log for the Application log with a fixed source and service name; the
        /// constructor overwrites both afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
            //
            // eventLog
            //
            this.eventLog.Log = "Application";
            this.eventLog.Source = "ASFALIS Component Service EX8.2.0";
            this.eventLog.EntryWritten += new System.Diagnostics.EntryWrittenEventHandler(this.eventLog_EntryWritten);
            //
            // ASFALISComponentService
            //
            this.ServiceName = "ASFALIS Component Service EX8.2.0";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();
        }
    }
}
