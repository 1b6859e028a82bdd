/*
 * One component setting, exposed as a keyword and its string value.
 */
namespace Elysium.WorkerNode
{
	public interface IComponentConfiguration
	{
		string Keyword { get; }
		string Value { get; }
	}
}
