/*
 * Declares three kinds of value: Writer, Reader or Both.
 */
namespace Elysium.SlaveNode
{
    public enum CadConfigType
    {
        Writer,
        Reader,
        Both,
    }
}
