/*
 * Exposes one child LocalData item as a component setting, mapping its key to Keyword and its
 * value to Value.
 */
namespace Elysium.WorkerNode.ServiceConfig
{
    public class ComponentConfiguration : IComponentConfiguration
    {
        private readonly LocalData.Item childItem;

        public ComponentConfiguration(LocalData.Item childItem)
        {
            this.childItem = childItem;
        }

        public string Keyword => childItem.Key;
        public string Value => childItem.Value;
    }
}
