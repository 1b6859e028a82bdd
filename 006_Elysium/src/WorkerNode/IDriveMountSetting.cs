/*
 * Drive mount contract; Mount and Unmount report success and return a message.
 */
namespace Elysium.WorkerNode
{
	public interface IDriveMountSetting
	{
		bool Mountable { get; }
		bool Empty { get; }
		bool Mount(out string message);
		bool Unmount(out string message);
	}
}
