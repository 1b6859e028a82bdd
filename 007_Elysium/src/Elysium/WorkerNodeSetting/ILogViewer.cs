/*
 * Contract for a log viewer that holds a path, opens a log file and saves.
 */
namespace Elysium.WorkerNodeSetting
{
    public interface ILogViewer
    {
        string Path { get; set; }
        void Open(string logFilePath);
        void Save();
    }
}
