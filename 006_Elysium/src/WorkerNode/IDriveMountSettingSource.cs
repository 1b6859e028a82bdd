/*
 * Supplies read-only strings for a mapped drive: its letter, UNC path, user name, and a password
 * with its key and IV.
 */
namespace Elysium.WorkerNode
{
    public interface IDriveMountSettingSource
    {
        string MappedDriveLetter { get; }
        string MappedDriveUncPath { get; }
        string MappedUserName { get; }
        string MappedUserPassword { get; }
        string MappedUserPasswordKey { get; }
        string MappedUserPasswordIv { get; }
    }
}
