/*
 * Read-only view of a worker node's listen port and its running or stopped state.
 */
namespace Elysium.WorkerNodeSetting.Model
{
    public interface IWorkerNodeStatus
    {
        int ListenPort { get; }
        bool IsRunning { get; }
        bool IsStopped { get; }
    }
}
