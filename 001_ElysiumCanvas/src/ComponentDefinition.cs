/*
 * Pairs a service id with a flag marking it as a writer.
 */
namespace Elysium.Canvas
{
    /// <summary>
    /// サービスコンポーネントの定義情報
    /// </summary>
    public class ComponentDefinition
    {
        public string ServiceId { get; set; }
        public bool IsWriter { get; set; }
    }
}
