/*
 * Describes one CAD adapter as CAD info paired with one CAD version and an optional writer and
 * reader service. Support for each side depends on that side's service yielding a component path
 * for this version. Installation is checked by looking for either path under a module folder.
 * AdapterConfigurable reads the services from here to build its components, and Match ties a
 * configured component back to this definition by service id and version id.
 */
using Elysium.WorkerNode;
using Elysium.WorkerNode.AsfalisConfigSetting;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Elysium.WorkerNodeSetting.Model
{
    public class AdapterDefinition : E3dsComponentDefinition
    {
        private readonly CadInfo cadInfo;
        private readonly CadVersion cadVersion;
        private readonly ServiceDefinition writerService;
        private readonly ServiceDefinition readerService;

        public AdapterDefinition(
            CadInfo cadInfo,
            CadVersion cadVersion,
            ServiceDefinition writer,
            ServiceDefinition reader)
        {
            this.cadInfo = cadInfo;
            this.cadVersion = cadVersion;
            this.writerService = writer;
            this.readerService = reader;
        }

        /// <summary>
        /// A side is supported only when its service exists and gives a path for this CAD version,
        /// so a service that returns no path still counts as unsupported.
        /// </summary>
        public bool WriterSupported => WriterComponentPath != null;

        public bool ReaderSupported => ReaderComponentPath != null;

        /// <summary>
        /// True when either side's path exists beneath moduleFolderPath as a file or a directory; a
        /// side without a path is skipped.
        /// </summary>
        public override bool IsInstalled(string moduleFolderPath) =>
            (WriterComponentPath != null && DoesExistFileOrDirectory(Path.Combine(moduleFolderPath, WriterComponentPath))) ||
            (ReaderComponentPath != null && DoesExistFileOrDirectory(Path.Combine(moduleFolderPath, ReaderComponentPath)));

        public override string Id => cadInfo.Id + "_" + cadVersion.Id;

        /// <summary>
        /// Empty when the CAD info is null, and the CAD label alone when the version label is
        /// empty; otherwise the CAD label and version label are joined by a hyphen. When the CAD
        /// label contains one particular product name and the version label contains a particular
        /// marker, that name is swapped for another in the text.
        /// </summary>
        public override string DisplayName =>
            cadInfo == null ? "" :
            string.IsNullOrEmpty(cadVersion.Label) ? cadInfo.Label :
            (cadInfo.Label.Contains("Creo Parametric") && cadVersion.Label.Contains("Wildfire")) ?
                $"{cadInfo.Label.Replace("Creo Parametric", "Pro/ENGINEER")} - {cadVersion.Label}" :
                $"{cadInfo.Label} - {cadVersion.Label}";

        public override IEnumerable<IReadOnlyDictionary<string, string>> HelpMessages =>
            cadInfo == null ? new List<Dictionary<string, string>>() :
            cadInfo.HelpMessageList.Select(hm => hm.Description);

        public override IEnumerable<IComponentConfigurationDefinition> ConfigurationList => cadInfo.CadConfigList;

        public string WriterServiceId => writerService?.Id;

        public string ReaderServiceId => readerService?.Id;

        public string CadInfoId => cadInfo.Id;

        public string CadVersionId => cadVersion.Id;

        public string DekCadId => cadInfo.CadId;

        public ServiceDefinition WriterService => writerService;

        public ServiceDefinition ReaderService => readerService;

        /// <summary>
        /// A component matches when its service is either this adapter's writer or reader service
        /// and its CAD version id equals this one's.
        /// </summary>
        public bool Match(IComponent component) =>
            (component.ServiceId == WriterServiceId || component.ServiceId == ReaderServiceId) &&
            component.CadVersionId == CadVersionId;

        private string WriterComponentPath => writerService?.ComponentPath(cadVersion.Id);

        private string ReaderComponentPath => readerService?.ComponentPath(cadVersion.Id);
    }
}
