/*
 * Runs start and stop requests for worker nodes one at a time on a background task, and reports
 * progress and results through a status bar view model. StartAsync and StopAsync only enqueue a
 * job and return. A single loop started in the constructor checks the queue once per second while
 * it is empty and runs jobs in arrival order, so a stop queued after a start waits until the start
 * has finished. Each job asks the launcher to act on the node's listen port, then polls the node's
 * status for about ten seconds, moving progress from 5 towards 100 and then resetting it to 0.
 * Failures go to the showError callback instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading.Tasks;

using Elysium.WorkerNode;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;
using Elysium.WorkerNodeSetting.ViewModel;

namespace Elysium.WorkerNodeSetting {
    public class WorkerNodeController : IWorkerNodeController {
        private readonly WorkerLauncher launcher;
        private readonly StatusBarViewModel statusBar;
        private readonly Action<string> showError;

        /// <summary>
        /// The queue is concurrent because callers enqueue from other threads while the background
        /// loop dequeues.
        /// </summary>
        private readonly ConcurrentQueue<Job> jobQueue = new ConcurrentQueue<Job>();

        public WorkerNodeController(StatusBarViewModel statusBar, WorkerLauncher launcher, Action<string> showError) {
            this.statusBar = statusBar;
            this.launcher = launcher;
            this.showError = showError;

            // Launch task queue worker
            Task.Factory.StartNew(() => {
                while (true) {
                    if (jobQueue.Count <= 0) {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else {
                        jobQueue.TryDequeue(out var job);
                        try {
                            // Exceptions that escape a job are reported by message only, so the
                            // loop keeps running for later jobs.
                            job.Invoke();
                        }
                        catch (Exception ex) {
                            showError.Invoke(ex.Message);
                        }
                    }
                }
            });
        }

        public void StartAsync(IWorkerNodeStatus workerNode) {
            jobQueue.Enqueue(new StartJob(statusBar, launcher, workerNode, showError));
        }

        public void StopAsync(IWorkerNodeStatus workerNode) {
            jobQueue.Enqueue(new StopJob(statusBar, launcher, workerNode, showError));

        }

        private class StartJob : Job {
            public StartJob(StatusBarViewModel statusBar, WorkerLauncher launcher, IWorkerNodeStatus workerNodeStatus, Action<string> showError)
                : base(statusBar, launcher, workerNodeStatus, showError) {
            }

            public override void Invoke() {
                // A null status means there is no node to act on, so the job ends without touching
                // the status bar.
                if (workerNodeStatus == null) {
                    return;
                }

                // WorkerNodeStarted is shown only when the start and the wait succeed; a node that
                // does not come up in time is reported as a failed start.
                UsingProgress(() => {
                    NotifyToStatusBar(Resources.StartingWorkerNode);

                    try {
                        launcher.Start(workerNodeStatus.ListenPort);
                        if (!WaitUntil(() => workerNodeStatus.IsRunning)) {
                            throw new TimeoutException("WorkerNode did not start in time.");
                        }

                        NotifyToStatusBar(Resources.WorkerNodeStarted);
                    }
                    catch (Exception e) {
                        showError.Invoke(string.Format("Failed to start WorkerNode {0}.{1}{2}",
                            workerNodeStatus.ListenPort, Environment.NewLine, e));
                    }
                });
            }
        }

        private class StopJob : Job {
            public StopJob(StatusBarViewModel statusBar, WorkerLauncher launcher, IWorkerNodeStatus workerNodeStatus, Action<string> showError)
                : base(statusBar, launcher, workerNodeStatus, showError) {
            }

            public override void Invoke() {
                if (workerNodeStatus == null) {
                    return;
                }

                // A node that is already stopped is skipped with no progress or status text.
                // StartJob has no matching check for a node that is already running.
                if (workerNodeStatus.IsStopped) {
                    return;
                }

                UsingProgress(() => {
                    NotifyToStatusBar(Resources.StoppingWorkerNode);

                    try {
                        launcher.Stop(workerNodeStatus.ListenPort);
                        if (!WaitUntil(() => workerNodeStatus.IsStopped)) {
                            throw new TimeoutException("WorkerNode did not stop in time.");
                        }

                        // The success text appears only when Stop and the wait succeeded.
                        NotifyToStatusBar(Resources.WorkerNodeHasStopped);
                    }
                    catch (Exception e) {
                        showError.Invoke(string.Format("Failed to stop WorkerNode {0}.{1}{2}",
                            workerNodeStatus.ListenPort, Environment.NewLine, e));
                    }
                });
            }
        }

        private abstract class Job {

            private readonly StatusBarViewModel statusBar;
            protected readonly IWorkerNodeStatus workerNodeStatus;
            protected readonly WorkerLauncher launcher;

            protected readonly Action<string> showError;

            private static readonly int progressStart = 5;
            private static readonly int progressEnd = 100;
            private static readonly int timeOutSec = 10;

            public abstract void Invoke();

            protected Job(StatusBarViewModel statusBar, WorkerLauncher launcher, IWorkerNodeStatus workerNodeStatus, Action<string> showError) {
                this.statusBar = statusBar;
                this.launcher = launcher;
                this.workerNodeStatus = workerNodeStatus;
                this.showError = showError;
            }

            /// <summary>
            /// Calls func repeatedly, with no pause between calls, until it returns true or more
            /// than timeOutSec seconds have passed. Progress follows elapsed time. For example,
            /// after 5 seconds it is 5 + (int)(95 * 5 / 10) = 5 + 47 = 52, and it is capped at 99
            /// so that 100 appears only when the wait ends.
            /// </summary>
            protected bool WaitUntil(Func<bool> func) {
                var count = 0;
                var stopwatch = Stopwatch.StartNew();

                do {
                    if (func.Invoke()) {
                        UpdateProgress(progressEnd);
                        return true;
                    }

                    count = progressStart + (int)((progressEnd - progressStart) * stopwatch.Elapsed.TotalSeconds / timeOutSec);
                    if (count >= progressEnd) {
                        count = progressEnd - 1;
                    }
                    UpdateProgress(count);

                } while (stopwatch.Elapsed.TotalSeconds <= timeOutSec);

                // A timeout also sets progress to 100 before returning false, just as the success
                // path does.
                UpdateProgress(progressEnd);
                return false;
            }

            protected void NotifyToStatusBar(string localizedStringWithPortPlaceHolder) {
                // The localized text is expected to contain {0}, which receives the port number as
                // a string.
                statusBar.Text = string.Format(localizedStringWithPortPlaceHolder, workerNodeStatus.ListenPort.ToString());
            }

            /// <summary>
            /// Progress starts at 5 and is reset to 0 only if the action returns normally. Both
            /// jobs catch their own errors inside the action for this reason.
            /// </summary>
            protected void UsingProgress(Action action) {
                UpdateProgress(progressStart);
                action.Invoke();
                UpdateProgress(0);
            }

            private void UpdateProgress(int value) {
                statusBar.Progress = value;
            }
        }
    }
}
