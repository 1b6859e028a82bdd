/*
 * Keeps one process-wide sequence of custom components, one for each "*.cmp" file in a folder,
 * each named after its file without the extension. Load replaces the shared sequence, and
 * CustomComponents returns it, or an empty sequence if Load has not been called.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Elysium.WorkerNodeSetting.Model
{
    public static class CustomDefinitionFactory
    {
        private static IEnumerable<CustomDefinition> customComponents;
        public static IEnumerable<CustomDefinition> CustomComponents
        {
            get
            {
                if (customComponents == null)
                {
                    customComponents = Enumerable.Empty<CustomDefinition>();
                }
                return customComponents;
            }
        }
        public static IEnumerable<CustomDefinition> Load(string customComponentFolder)
        {
            // The files are listed at once, but the Select is lazy, so new CustomDefinition
            // objects are created on each enumeration of the result.
            customComponents = Directory.Exists(customComponentFolder) ?
                Directory.GetFiles(customComponentFolder, "*.cmp").Select((absPath) => new CustomDefinition(Path.GetFileNameWithoutExtension(absPath))) :
                Enumerable.Empty<CustomDefinition>();

            return customComponents;
        }
    }
}
