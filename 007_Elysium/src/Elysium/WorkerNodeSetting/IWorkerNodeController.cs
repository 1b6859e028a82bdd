/*
 * Contract for starting or stopping a worker node, given the status object that tracks it.
 */
using Elysium.WorkerNodeSetting.Model;

namespace Elysium.WorkerNodeSetting
{
    public interface IWorkerNodeController
    {
        void StartAsync(IWorkerNodeStatus workerNodeStatus);
        void StopAsync(IWorkerNodeStatus workerNodeStatus);
    }
}
