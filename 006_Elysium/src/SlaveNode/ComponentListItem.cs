/*
 * Empty base type for items stored in ComponentDataTable's Component column.
 */
namespace Elysium.SlaveNode
{
    public class ComponentListItem
    {
    }
}
