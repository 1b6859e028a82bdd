/*
 * Adds a license file, a local work folder and a string-typed minimum lifetime to drive-mount and
 * communication settings.
 */
using Elysium.WorkerNode.AsfalisConfigSetting;

namespace Elysium.WorkerNode
{
    public interface IWorkerConfiguration : IDriveMountSettingSource, ICommunicationBaseSource
    {
        string LicenseFile { get; }
        string LocalWorkFolderPath { get; }
        string WorkFolderMinLifeTime { get; }
    }
}
