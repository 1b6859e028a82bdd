/*
 * Starts all servers, or starts or stops one chosen by port.
 */
namespace Elysium.WorkerNode
{
    public interface IJalsatoRemoteServerCommand
    {

        void StartAll();
        void Start(int port);
        void Stop(int port);
    }
}
