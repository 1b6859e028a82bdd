/*
 * Runs slave node start and stop requests one at a time on a background loop, reporting progress
 * and messages to a status bar view model. StartAsync and StopAsync only enqueue a job. The loop
 * started in the constructor polls the queue once a second, dequeues one job, calls Start or Stop,
 * then hides the progress bar. Start launches a process through the launcher and records it by
 * listen port. Stop runs a separate stop process and waits until the recorded process and the stop
 * process have both exited, and both methods wait through WaitUntil against a ten-second limit.
 */
using Elysium.SlaveNode;
using Elysium.WorkerNodeSetting.ViewModel;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Elysium.WorkerNodeSetting.Properties;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Elysium.WorkerNodeSetting
{
    public class SlaveNodeController
    {
        private readonly WorkerLauncher launcher;
        private readonly StatusBarViewModel statusBar;
        private readonly Action<string> showError;
        /// <summary>
        /// Processes launched by Start, keyed by listen port; entries whose process has exited are
        /// disposed and dropped at the next Start.
        /// </summary>
        private readonly Dictionary<int, Process> listenPortToProcess = new Dictionary<int, Process>();
        private readonly ConcurrentQueue<Job> jobQueue = new ConcurrentQueue<Job>();

        /// <summary>
        /// Full scale of the progress bar; the starting offset is 100 / 20 = 5.
        /// </summary>
        private static readonly int maximum = 100;
        private class Job
        {
            public enum JobType
            {
                Start,
                Stop,
            }
            public SlaveNode.SlaveNode SlaveNode { get; set; }
            public JobType Type { get; set; }
        }
        public SlaveNodeController(StatusBarViewModel statusBar, string canvasInstallDir, Action<string> showError)
        {
            this.statusBar = statusBar;
            this.launcher = new WorkerLauncher(Path.Combine(canvasInstallDir, "bin"));
            this.showError = showError;

            // The loop never ends: an exception from a job is shown through showError and the loop
            // carries on after its one-second sleep, so at most one job is handled per second.
            Task.Factory.StartNew(() => 
            {
                while(true)
                {
                    try
                    {
                        // The queue is filled from StartAsync and StopAsync on the caller's thread
                        // and drained here; a ConcurrentQueue keeps both sides safe.
                        if(this.jobQueue.Count > 0)
                        {
                            this.jobQueue.TryDequeue(out Job job);
                            if(job != null)
                            {
                                int offset = maximum / 20;
                                int progressMax = maximum;
                                
                                // With no node the port text is empty, and Start and Stop both
                                // return without doing any work.
                                var port = (job.SlaveNode !=null)? job.SlaveNode.ListenPort.ToString() : ""; //港番号
                                switch (job.Type)
                                {
                                // The started message is set only when Start returns true, that is
                                // when IsRunning became true within ten seconds.
                                case Job.JobType.Start:
                                    //Slave Node起動開始通知
                                        this.NotifyToStatusBar(Resources.StartingSlaveNode, port);
                                    //処理中プログレスバー初期化（5%）
                                        this.UpdateProgress(offset);
                                    //起動
                                    if (this.Start(job.SlaveNode, offset, progressMax))//起動
                                    {
                                    //Slave Node起動完了通知
                                        this.NotifyToStatusBar(Resources.SlaveNodeStarted, port);
                                    }
                                    break;
                                case Job.JobType.Stop:
                                    // Stop sets its own status text and starting progress, because
                                    // it returns early for a node that is already stopped.
                                    this.Stop(job.SlaveNode, port, offset, progressMax); 
                                    break;
                                }
                                //処理中プログレスバー非表示
                                this.UpdateProgress(0);
                            }
                        }
                    }
                    catch(Exception exception)
                    {
                        showError.Invoke(exception.Message);
                    }
                    Thread.Sleep(1000);
                }
            });
        }
        /// <summary>
        /// Returns at once; a failure is seen later only through showError or by the started
        /// message not appearing.
        /// </summary>
        internal void StartAsync(SlaveNode.SlaveNode slaveNode)
        {
            jobQueue.Enqueue(new Job() { Type = Job.JobType.Start, SlaveNode = slaveNode });
        }
        internal void StopAsync(SlaveNode.SlaveNode slaveNode)
        {
            jobQueue.Enqueue(new Job() { Type = Job.JobType.Stop, SlaveNode = slaveNode });
        }

        /// <summary>
        /// Returns false for a null node, a port whose recorded process is still running, a process
        /// that does not start or throws, or a node not running within ten seconds; after a timeout
        /// the process stays recorded.
        /// </summary>
        internal bool Start(SlaveNode.SlaveNode slaveNode ,int progressOffset, int progressMax)
        {
            if(slaveNode == null)
            {
                return false;
            }
            //終了しているプロセスを削除
            var removeTargetPorts = new List<int>();
            // Exited processes are gathered first and removed after the loop, because a Dictionary
            // cannot be changed while it is enumerated.
            foreach(var p in listenPortToProcess)
            {
                if (p.Value.HasExited)
                {
                    removeTargetPorts.Add(p.Key);
                }
            }
            removeTargetPorts.ForEach((port) =>
            {
                this.listenPortToProcess[port].Dispose();
                this.listenPortToProcess.Remove(port);
            });
            
            //同ポートのプロセスが起動中の場合は起動しない
            if (listenPortToProcess.ContainsKey(slaveNode.ListenPort))
            {
                if (listenPortToProcess[slaveNode.ListenPort].HasExited)
                {
                    listenPortToProcess[slaveNode.ListenPort].Dispose();
                    listenPortToProcess.Remove(slaveNode.ListenPort);
                }
                else
                {
                    //既にポート割当のあるプロセスが起動中
                    return false;
                }
            }

            //Slave Nodeの起動プロセスを生成
            var process = launcher.CreateStartProcess(slaveNode.ListenPort);
            // The process is recorded before Start is called, so Stop can see it while it starts or
            // after a timeout; a process that never started is dropped again.
            listenPortToProcess.Add(slaveNode.ListenPort, process);
            //Slave Nodeを起動する
            try
            { 
                if(process.Start())
                {
                    //一定時間内に起動したら成功
                    return WaitUntil(() => slaveNode.IsRunning, 10, progressOffset, progressMax);
                }
                // Process.Start returned false, so no new process is running under this entry and
                // the port is freed again.
                listenPortToProcess.Remove(slaveNode.ListenPort);
                return false;
            }
            catch(Exception exception)
            {
                listenPortToProcess.Remove(slaveNode.ListenPort);
                // The message shows the command line that failed, followed by the exception text.
                showError.Invoke( string.Format("{0} {1}{2}{3}", process.StartInfo.FileName, process.StartInfo.Arguments, Environment.NewLine, exception));
            }
            return false;
        }
        /// <summary>
        /// Does nothing for a null node or one whose IsStopped is true, so no status text or
        /// progress is set in that case.
        /// </summary>
        private void Stop(SlaveNode.SlaveNode slaveNode, string listenPort, int progressOffset, int progressMax)
        {

            if(slaveNode == null)
            {
                return;
            }
            if(slaveNode.IsStopped)
            {
                return;
            }
            //Slave Node停止開始通知
            this.NotifyToStatusBar(Resources.StoppingSlaveNode, listenPort);
            //処理中プログレスバー初期化（5%）
            this.UpdateProgress(progressOffset);
            //Slave Nodeの停止プロセスを生成
            using Process process = this.launcher.CreateStopProcess(slaveNode.ListenPort);
            try
            {
                process.Start();
                // Succeeds when the port has no recorded process or that process has exited, and
                // the stop process has exited too; the using declaration disposes the stop process
                // when Stop returns.
                var stopped = this.WaitUntil(() =>
                {
                    return (!this.listenPortToProcess.TryGetValue(slaveNode.ListenPort, out Process slaveNodeProcess) || slaveNodeProcess.HasExited) && process.HasExited;
                }, 10, progressOffset, progressMax);
                // If ten seconds pass first, no message is set, and the caller still clears the
                // progress bar.
                if (stopped)
                {
                    //Slave Node停止完了通知
                    this.NotifyToStatusBar(Resources.SlaveNodeHasStopped, listenPort);
                }
            }
            catch (Exception exception)
            {
                showError.Invoke( string.Format("{0} {1}{2}{3}", process.StartInfo.FileName, process.StartInfo.Arguments, Environment.NewLine, exception));
            }
        }
        private void UpdateProgress(int value)
        {
            this.statusBar.Progress = value;
        }
        /// <summary>
        /// The message is used as a composite format string, with strings as its arguments.
        /// </summary>
        private void NotifyToStatusBar(string message, params string[] strings)
        {
            this.statusBar.Text = string.Format(message, strings);
        }

        /// <summary>
        /// Polls func without sleeping until it returns true or timeOutSec has passed, moving
        /// progress linearly from progressOffset towards progressMax; it returns true on success
        /// and sets progress to progressMax in both cases.
        /// </summary>
        private bool WaitUntil(Func<bool> func, int timeOutSec, int progressOffset, int progressMax)
        {
            Stopwatch timer = Stopwatch.StartNew();
            do
            {
                if (func.Invoke())
                {
                    UpdateProgress(progressMax);
                    return true;
                }

                //プレスバーを徐々に進める
                int progress = (int)(((progressMax - progressOffset) * timer.Elapsed.TotalSeconds / timeOutSec) + progressOffset);
                // Example with offset 5 and max 100: after 5 of 10 seconds progress is 95 * 5 / 10
                // + 5 = 52; it is capped at 99, so only success or timeout shows 100.
                if (progress >= progressMax)
                {
                    progress = progressMax - 1;
                }
                this.UpdateProgress(progress);

            } while (timer.Elapsed.TotalSeconds <= timeOutSec);

            //プログレスバーを最大値にする
            this.UpdateProgress(progressMax);
            // Reached once the deadline has passed; func is not checked again after its last call
            // inside the loop.
            return false;
        }
    }
}
