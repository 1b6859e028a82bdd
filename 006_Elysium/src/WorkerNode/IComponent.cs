/*
 * Read-only view of a component: service, Cad version and info ids, label, flags and settings.
 */
using System.Collections.Generic;

namespace Elysium.WorkerNode
{
	public interface IComponent
	{
		string ServiceId { get; }
		string CadVersionId { get; }
		string CadInfoId { get; }
		string Label { get; }
		bool IsCustom { get; }
		bool Enabled { get; }
		IEnumerable<IComponentConfiguration> ComponentConfigurations { get; }
	}
}
