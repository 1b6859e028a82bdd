/*
 * Abstract base for component definitions backed by the Asfalis service configuration. Subclasses
 * supply the id, display name, install check, help messages and configuration list. The base
 * reports HasConfigurables and HasHelpMessages from whether those sequences contain anything.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elysium.WorkerNode;

namespace Elysium.WorkerNodeSetting.Model
{
    public abstract class E3dsComponentDefinition : IComponentDefinition
    {
        public abstract string Id { get; }
        public abstract bool IsInstalled(string moduleFolderPath);
        public abstract string DisplayName { get; }
        public bool HasConfigurables
        {
            get
            {
                return ConfigurationList.Count() > 0;
            }
        }
        public bool HasHelpMessages
        {
            get
            {
                return HelpMessages.Count() > 0;
            }
        }
        public abstract IEnumerable<IReadOnlyDictionary<string, string>> HelpMessages { get; }
        public abstract IEnumerable<IComponentConfigurationDefinition> ConfigurationList { get; }

        /// <summary>
        /// True when the path names an existing file or an existing directory;
        /// OptimizerDefinition.IsInstalled uses this for its condition paths.
        /// </summary>
        public static bool DoesExistFileOrDirectory(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }
}
