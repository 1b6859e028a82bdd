/*
 * Describes a component by id and display name, whether it has configurables or help messages, and
 * whether it is installed under a module folder.
 */
using System.Collections.Generic;

namespace Elysium.WorkerNodeSetting.Model
{
    public interface IComponentDefinition
    {
        string Id { get; }
        string DisplayName { get; }
        bool HasConfigurables { get; }
        bool HasHelpMessages { get; }
        IEnumerable<IReadOnlyDictionary<string, string>> HelpMessages { get; }
        bool IsInstalled(string moduleFolderPath);
    }
}
