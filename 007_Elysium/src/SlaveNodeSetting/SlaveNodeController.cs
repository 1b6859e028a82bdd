/*
 * Runs worker nodes by launching a launcher executable with start or stop arguments, and reports
 * progress through a progress bar and status-bar text on the dialog. Callers queue Start, Stop or
 * Restart jobs. One background loop, started in the constructor, takes them one after another,
 * pausing a second between checks. Launcher processes this controller started are kept per listen
 * port, so a second start on a port whose launcher is still alive is refused. Each wait polls for
 * up to ten seconds while moving the bar from an offset toward a maximum, and every UI update goes
 * through Invoke.
 */
using System.Diagnostics;
using System;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using System.Globalization;
using SlaveNodeSetting.Properties;

namespace SlaveNodeSetting
{
    public class SlaveNodeController
    {
        delegate void delegateNotifyToStatusBar(string message, params string[] strings);
        delegate void delegateProgressBar(int value);
        private ProgressBar progressBar;
        private MainDialog dialog;

        internal static bool IsRestartSupported => false;

        private string canvasInstallDir = "";
        /// <summary>
        /// Launcher processes started here, keyed by listen port. Entries for exited processes are
        /// dropped at the next Start.
        /// </summary>
        private Dictionary<int, Process> listenPortToProcess = new Dictionary<int, Process>();
        /// <summary>
        /// The Async methods fill this from the caller's thread and the background loop drains it;
        /// ConcurrentQueue lets both sides use it without a lock.
        /// </summary>
        ConcurrentQueue<Job> jobQueue = new ConcurrentQueue<Job>();
        private class Job
        {
            public enum JobType
            {
                Start,
                Stop,
                Restart,
            }
            public Elysium.SlaveNode.SlaveNode SlaveNode { get; set; }
            public JobType Type { get; set; }
        }

        public SlaveNodeController(string canvasInstallDir, ProgressBar progressBar, MainDialog dialog, CultureInfo cultureInfo)
        {
            this.canvasInstallDir = canvasInstallDir;
            this.progressBar = progressBar;
            this.dialog = dialog;
            // The loop never ends and runs for the life of the process. It takes the given culture
            // so that resource strings come out in the chosen language.
            Task.Factory.StartNew(() => {
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                while (true)
                {
                    try
                    {
                    if (jobQueue.Count > 0)
                    {
                        jobQueue.TryDequeue(out var job);
                        if (job != null)
                        {
                            // Every job starts the bar at 5. A restart spends the first half of
                            // the bar stopping and the second half starting; with Maximum 100,
                            // stop moves 5 to 50 and start moves 50 to 100.
                            int offset = 5;
                            int offset2 = (this.progressBar.Maximum / 2);
                            int max = this.progressBar.Maximum;
                            // Stays empty when the job has no node; Start and Stop then return at
                            // once.
                            string listenPortStr = "";
                            if (job.SlaveNode != null)
                            {
                                listenPortStr = job.SlaveNode.ListenPort.ToString();
                            }
                            switch (job.Type)
                            {
                                case Job.JobType.Start:
                                    NotifyToStatusBar(Resources.StartingSlaveNode, listenPortStr);
                                    UpdateProgress(offset);
                                    if (this.Start(job.SlaveNode, offset, max))
                                    {
                                        NotifyToStatusBar(Resources.SlaveNodeStarted, listenPortStr);
                                    }
                                    break;
                                case Job.JobType.Stop:
                                    Stop(job.SlaveNode, listenPortStr, offset, max);
                                    break;
                                case Job.JobType.Restart:
                                    NotifyToStatusBar(Resources.RestartingSlaveNode, listenPortStr);
                                    UpdateProgress(offset);
                                    Stop(job.SlaveNode, listenPortStr, offset, offset2);
                                    var restarted = Start(job.SlaveNode, offset2, max);
                                    UpdateProgress(100);
                                    if (restarted)
                                    {
                                        NotifyToStatusBar(Resources.SlaveNodeRestarted, listenPortStr);
                                    }
                                    break;
                            }
                            // Clears the bar after every job, whatever its outcome.
                            UpdateProgress(0);
                        }
                    }
                    }
                    catch (Exception e)
                    {
                        // An exception from one job is shown and the loop carries on, so later
                        // jobs still run.
                        MessageBox.Show(e.Message);

                    }

                    Thread.Sleep(1000);
                }
            });
        }
        /// <summary>
        /// Only queues the job and returns at once; the loop runs it later, in queue order.
        /// </summary>
        internal void StartAsync(Elysium.SlaveNode.SlaveNode slaveNode)
        {
            this.jobQueue.Enqueue(new Job() { Type = Job.JobType.Start, SlaveNode = slaveNode });
        }
        internal void StopAsync(Elysium.SlaveNode.SlaveNode slaveNode)
        {
            this.jobQueue.Enqueue(new Job() { Type = Job.JobType.Stop, SlaveNode = slaveNode });
        }
        internal void RestartAsync(Elysium.SlaveNode.SlaveNode slaveNode)
        {
            this.jobQueue.Enqueue(new Job() { Type = Job.JobType.Restart, SlaveNode = slaveNode });
        }
        private Process CreateSlaveNodeProcess(Elysium.SlaveNode.SlaveNode slaveNode, string command)
        {
            // For port 8080 the start command gets "/Mode=start /ListenPort=8080".
            var args = $"/Mode={command} /ListenPort={slaveNode.ListenPort}";
            var p = new Process();
            p.StartInfo.FileName = StartSlaveNodeBatchPath;
            p.StartInfo.Arguments = args;
            p.StartInfo.UseShellExecute = false;
            return p;
        }
        /// <summary>
        /// Returns true only when the node reports Running within 10 seconds of launch. It returns
        /// false for a null node, a port whose recorded launcher is still alive, a launch that
        /// fails or throws, or a timeout.
        /// </summary>
        internal bool Start(Elysium.SlaveNode.SlaveNode slaveNode, int progressOffset, int progressMax)
        {
            if (slaveNode == null) { return false; }
            // First every recorded launcher that has exited is removed, so a finished launcher no
            // longer blocks its port.
            var ports = new List<int>();
            foreach (var kv in listenPortToProcess)
            {
                if (kv.Value.HasExited)
                {
                    ports.Add(kv.Key);
                }
            }
            ports.ForEach(port => { listenPortToProcess.Remove(port); });

            // A live launcher on the same port means a start is under way or already running, so
            // nothing new is launched.
            if (listenPortToProcess.ContainsKey(slaveNode.ListenPort))
            {
                if (listenPortToProcess[slaveNode.ListenPort].HasExited)
                {
                    listenPortToProcess.Remove(slaveNode.ListenPort);
                }
                else
                {
                    return false;
                }
            }
            var procToRun = CreateSlaveNodeProcess(slaveNode, "start");
            // The process is recorded before Start; if Start throws or returns false, the
            // never-started entry is removed again.
            listenPortToProcess.Add(slaveNode.ListenPort, procToRun);
            try
            {
                if (procToRun.Start())
                {
                    // While polling, the bar moves from progressOffset toward progressMax.
                    return WatiUntil(() => slaveNode.GetStatus() == Elysium.SlaveNode.SlaveNode.RunStatus.Running, 10, progressOffset, progressMax);
                }
                listenPortToProcess.Remove(slaveNode.ListenPort);
            }
            catch (Exception e)
            {
                listenPortToProcess.Remove(slaveNode.ListenPort);
                // The message shows the full command line followed by the error text.
                MessageBox.Show(procToRun.StartInfo.FileName + " " + procToRun.StartInfo.Arguments + System.Environment.NewLine + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Does nothing for a null node or one already Stopped. Otherwise it launches a stop
        /// command and waits up to 10 s. The wait ends when the stop command has exited and any
        /// recorded launcher for the port has exited too.
        /// </summary>
        private void Stop(Elysium.SlaveNode.SlaveNode slaveNode, string listenPort, int progressOffset, int progressMax)
        {
            if (slaveNode == null) { return; }
            if (slaveNode.GetStatus() == Elysium.SlaveNode.SlaveNode.RunStatus.Stopped)
            {
                return;
            }
            NotifyToStatusBar(Resources.StoppingSlaveNode, listenPort);
            UpdateProgress(progressOffset);

            // The using declaration releases the stop process object when the method returns.
            using var p = CreateSlaveNodeProcess(slaveNode, "stop");

            try
            {
                p.Start();
                var stopped = WatiUntil(() => {
                    Process proc;
                    // A missing or exited launcher counts as finished, so completion then depends
                    // only on the stop command exiting.
                    if (listenPortToProcess.TryGetValue(slaveNode.ListenPort, out proc) == false || proc.HasExited)
                    {
                        return p.HasExited;
                    }
                    return false;
                }, 10, progressOffset, progressMax);

                if (stopped)
                {
                    NotifyToStatusBar(Resources.SlaveNodeHasStopped, listenPort);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(p.StartInfo.FileName + " " + p.StartInfo.Arguments + System.Environment.NewLine + e.Message);
            }
        }

        private void UpdateProgress(int value)
        {
            // Invoke runs the setter on the bar's UI thread and blocks the background loop until
            // it is done.
            progressBar.Invoke(new delegateProgressBar((int v) =>
            {
                progressBar.Value = v;
            }), value);
        }

        private void NotifyToStatusBar(string message, params string[] strings)
        {
            dialog.Invoke(new delegateNotifyToStatusBar((string msg, string[] strs) =>
            {
                dialog.NotifyToStatusBar(msg, strs);
            }), message, strings);
        }

        /// <summary>
        /// Prefers bin\WorkerLauncher.exe under the install folder. Failing that it tries a debug
        /// build path relative to that folder, and returns null if neither file exists.
        /// </summary>
        private string StartSlaveNodeBatchPath
        {
            get
            {
                var path = System.IO.Path.Combine(canvasInstallDir, "bin", "WorkerLauncher.exe");
                if (File.Exists(path))
                {
                    return path;
                }

                // for debug
                path = System.IO.Path.Combine(canvasInstallDir, @"..\..\WorkerLauncher\bin\Debug", "WorkerLauncher.exe");
                if (File.Exists(path) == false)
                {
                    return null;
                }
                return path;
            }
        }

        /// <summary>
        /// Polls func until it returns true or timeOutSec has passed, setting the bar in proportion
        /// to elapsed time. The bar only reaches progressMax when the method returns, whether it
        /// succeeds or times out.
        /// </summary>
        private bool WatiUntil(Func<bool> func, int timeOutSec, int progressOffset, int progressMax)
        {
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                if (func())
                {
                    UpdateProgress(progressMax);
                    return true;
                }
                // With offset 5, max 50 and a timeout of 10, after 4 s this gives 5 + 45*4/10 =
                // 23. Values at or past the maximum are held at max-1.
                int progress = progressOffset + (int)((progressMax - progressOffset) * stopWatch.Elapsed.TotalSeconds / timeOutSec);
                if (progress >= progressMax)
                {
                    progress = progressMax - 1;
                }
                UpdateProgress(progress);

            } while (stopWatch.Elapsed.TotalSeconds <= timeOutSec);

            UpdateProgress(progressMax);
            return false;
        }
    }
}
