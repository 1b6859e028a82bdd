/*
 * Tracks whether a worker node answers, using a background thread that polls a StatusChecker about
 * once a second and stores the result under a lock. StartStatusCheck spawns the poller, and
 * StopStatusCheck clears the loop flag and joins the thread. Reset swaps the checker's
 * communication between a stop and a restart. Readers see Stopped until the first successful poll,
 * whenever the port lies outside 0 to 65535, and after any failed or throwing check.
 */
using System.Threading;
using Elysium.WorkerNode;

namespace Elysium.WorkerNodeSetting.Model
{
    internal enum RunStatus
    {
        Running,
        Stopped,
    }

    public class WorkerNodeStatus : IWorkerNodeStatus
    {
        private RunStatus _status;
        private Thread statusMonitorThread;
        /// <summary>
        /// StopStatusMonitor clears this flag to end the loop, and the monitor thread sets it back
        /// to true on exit so a later StartStatusCheck can loop again.
        /// </summary>
        private bool _monitoring = true;
        private readonly StatusChecker statusChecker;
        private readonly object statusLock = new object();

        public WorkerNodeStatus(StatusChecker statusChecker)
        {
            this.statusChecker = statusChecker;
            _status = RunStatus.Stopped;
        }

        public static WorkerNodeStatus Create(ICommunication communication)
        {
            return new WorkerNodeStatus(new StatusChecker(communication));
        }

        public static WorkerNodeStatus Create(ICommunicationBase communicationBase, int listenPort)
        {
            return new WorkerNodeStatus(new StatusChecker(new Communication(communicationBase, listenPort)));
        }

        public bool IsRunning => Status == RunStatus.Running;

        public bool IsStopped => Status == RunStatus.Stopped;
        
        public int ListenPort => statusChecker.Port;
        
        /// <summary>
        /// Returns early when the checker already equals the given communication. Otherwise the
        /// poller is joined before Update, so the swap never happens during a poll, and then it is
        /// restarted.
        /// </summary>
        public void Reset(ICommunication communication)
        {
            if (statusChecker.Equals(communication))
            {
                return;
            }
            StopStatusCheck();
            statusChecker.Update(communication);
            StartStatusCheck();
        }

        public void StartStatusCheck()
        {
            // Any thread whose state is not exactly Stopped counts as live, so this call does
            // nothing for it.
            if (statusMonitorThread != null && statusMonitorThread.ThreadState != ThreadState.Stopped)
            {
                return;
            }

            // As a background thread, the poller does not keep the process alive at exit.
            statusMonitorThread = new Thread(StatusMonitor)
            {
                IsBackground = true,
            };
            statusMonitorThread.Start();
        }

        /// <summary>
        /// Blocks until the current poll and sleep finish, up to about a second plus one check;
        /// does nothing while no monitor runs.
        /// </summary>
        public void StopStatusCheck()
        {
            if (statusMonitorThread == null)
            {
                return;
            }
            StopStatusMonitor();
            statusMonitorThread.Join();
            // Cleared so that a later StopStatusCheck with no new start returns at once.
            statusMonitorThread = null;
        }

        private void StopStatusMonitor()
        {
            _monitoring = false;
        }

        private RunStatus Status
        {
            get
            {
                // A port such as -1 or 70000 reads as Stopped without taking the lock, whatever
                // the last poll stored.
                if (ListenPort < 0 || ListenPort > 65535)
                {
                    return RunStatus.Stopped;
                }

                lock (statusLock)
                {
                    return _status;
                }
            }
        }

        private void StatusMonitor()
        {
            while (_monitoring)
            {
                UpdateStatus(last: false);
                Thread.Sleep(millisecondsTimeout: 1000);
            }

            // After the stop signal, one more check with last set to true runs only if the node
            // was last seen running, and its result becomes the final state.
            if (Status == RunStatus.Running)
            {
                UpdateStatus(last: true);
            }
            
            _monitoring = true;
        }

        private void UpdateStatus(bool last)
        {
            bool isRunning;
            try
            {
                // Blocks the monitor thread on the task; any exception, including an
                // AggregateException from Result, counts as not running.
                isRunning = statusChecker.RunAsync(last).Result;
            }
            catch
            {
                isRunning = false;
            }

            lock (statusLock)
            {
                _status = isRunning ? RunStatus.Running : RunStatus.Stopped;
            }
        }
    }
}
