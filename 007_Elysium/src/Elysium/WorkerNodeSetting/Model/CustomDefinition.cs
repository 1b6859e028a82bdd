/*
 * Describes a custom component known only by its service id, and serves as both its definition and
 * the configured component. It reports no configurations, no help messages and no writer or reader
 * support. It is always custom, enabled and installed, and its display name is derived from the
 * id.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elysium.WorkerNode;

namespace Elysium.WorkerNodeSetting.Model
{
    public class CustomDefinition : IComponentDefinition, IComponent
    {
        public CustomDefinition(string serviceId)
        {
            ServiceId = serviceId;
        }

        public string Id { get { return ServiceId; } }

        public string ServiceId { get; }
        public string DisplayName
        {
            get
            {
                // Casing is applied to the raw service id first, and only then are underscores
                // turned into spaces.
                return CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(ServiceId).Replace('_', ' ');
            }
        }
        public bool HasConfigurables { get { return false; } }
        public IEnumerable<IComponentConfiguration> ComponentConfigurations
        {
            get
            {
                return Enumerable.Empty<IComponentConfiguration>();
            }
        }
        public bool HasHelpMessages { get { return false; } }
        public bool WriterSupported { get { return false; } }
        public bool ReaderSupported { get { return false; } }
        public IEnumerable<IReadOnlyDictionary<string, string>> HelpMessages { get { return Enumerable.Empty<Dictionary<string, string>>(); } }
        /// <summary>
        /// A null CadVersionId sends this component down the optimizer branch of
        /// SettingUtilityConfigMapper.Override.
        /// </summary>
        public string CadVersionId { get { return null; } }
        public string CadInfoId { get { return null; } }
        public string Label { get { return null; } }
        public bool IsCustom { get { return true; } }
        public bool Enabled { get { return true; } }

        /// <summary>
        /// Returns true for any folder, because a custom component is never checked against the
        /// module folder.
        /// </summary>
        public bool IsInstalled(string _moduleFolderPath)
        {
            return true;
        }

    }
}
