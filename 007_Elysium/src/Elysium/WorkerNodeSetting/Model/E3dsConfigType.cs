/*
 * Enumerates the four E3ds configuration kinds: writer, reader, adapter and optimizer.
 */
namespace Elysium.WorkerNodeSetting.Model
{
    public enum E3dsConfigType
    {
        Writer,
        Reader,
        Adapter,
        Optimizer,
    }
}
