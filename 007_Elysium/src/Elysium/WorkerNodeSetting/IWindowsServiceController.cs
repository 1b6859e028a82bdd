/*
 * Contract for a Windows service: register it with credentials, delete it, query its existence and
 * run state, and start or stop it.
 */
namespace Elysium.WorkerNodeSetting
{
    public interface IWindowsServiceController
    {
        string InstallLogDir { set; }
        bool Register(string username, string password);
        bool Delete();
        bool Exists();
        bool IsRunning();
        bool HasStopped();
        bool Start();
        bool Stop();
    }
}
