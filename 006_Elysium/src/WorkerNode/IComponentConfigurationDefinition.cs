/*
 * Describes a component setting: key, directory/file/other kind, whether it is mandatory, and
 * per-language descriptions.
 */
using System.Collections.Generic;
namespace Elysium.WorkerNode
{
	public interface IComponentConfigurationDefinition
	{
		string Key { get; }
		ComponentConfigurationDefinitionType ConfigType { get; }
		bool Mandatory { get; }
		IReadOnlyDictionary<string, string> Description { get; }
	}

	public enum ComponentConfigurationDefinitionType
	{
		Directory,
		File,
		Other
	};
}
