/*
 * Adds nothing to AsfalisComponent; ComponentDataTable labels rows holding it Optimizer.
 */
namespace Elysium.SlaveNode
{
    public class OptimizerComponent : AsfalisComponent
    {
    }
}
