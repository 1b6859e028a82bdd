/*
 * Base component item that holds a display name, CAD info and version ids, its services and a
 * per-service set of CAD configuration values. AddService keeps ServiceList and
 * ServiceToCadConfigurationList in step, and the mandatory check and the flags read that map. A
 * service added to ServiceList directly gets no configuration entry. By default the component
 * counts as installed when any service condition's component path exists under the module folder
 * or its sibling module_ex60 folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Elysium.SlaveNode
{
    public class AsfalisComponent : ComponentListItem
    {
        public string DisplayName { get; set; }
        public string CadInfoId { get; set; }
        public string CadVersionId { get; set; }
        public List<ServiceDefinition> ServiceList { get; set; }
        public bool UseWriter { get; set; }
        public bool UseReader { get; set; }
        /// <summary>
        /// Each value wraps the service's config definitions in new CadConfiguration objects, so a
        /// Value entered here belongs to this component alone.
        /// </summary>
        public Dictionary<ServiceDefinition, List<CadConfiguration>> ServiceToCadConfigurationList { get; set; }
        /// <summary>
        /// Only code in this assembly can set these; AdapterComponent replaces them with values
        /// derived from its services.
        /// </summary>
        public virtual bool WriterSupported { get; internal set; }
        public virtual bool ReaderSupported { get; internal set; }
        /// <summary>
        /// True when at least one service defines a configuration entry.
        /// </summary>
        public virtual bool NeedCadConfiguration
        {
            get
            {
                return ServiceList.Any(service => service.CadConfigurationList.Count > 0);
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Gathers reader-service configurations only when UseReader is set and writer-service ones
        /// only when UseWriter is set. The result is true when each gathered mandatory entry has a
        /// non-empty Value. With both flags off nothing is gathered, and All on an empty list gives
        /// true.
        /// </summary>
        public bool AreAllMandatoryConfigurationsConfigured
        {
            get
            {
                var cadConfigurations = new List<CadConfiguration>();
                foreach (var serviceToConfig in ServiceToCadConfigurationList)
                {
                    if (serviceToConfig.Key.IsReader && UseReader)
                    {
                        cadConfigurations.AddRange(serviceToConfig.Value);
                    }
                }
                foreach (var serviceToConfig in ServiceToCadConfigurationList)
                {
                    if (serviceToConfig.Key.IsWriter && UseWriter)
                    {
                        cadConfigurations.AddRange(serviceToConfig.Value);
                    }
                }
                return cadConfigurations.All(config => !config.CadConfig.Mandatory || !string.IsNullOrEmpty(config.Value));
            }
        }
        public List<Dictionary<string, string>> HelpMessages { get; internal set; }
        public List<Dictionary<string, string>> LegacyAdapterHelpMessages { get; internal set; }
        public bool HasHelpMessages => HelpMessages.Count > 0;

        public AsfalisComponent()
        {
            ServiceList = new List<ServiceDefinition>();
            HelpMessages = new List<Dictionary<string, string>>();
            LegacyAdapterHelpMessages = new List<Dictionary<string, string>>();
            ServiceToCadConfigurationList = new Dictionary<ServiceDefinition, List<CadConfiguration>>();
        }
        /// <summary>
        /// The indexer replaces any earlier entry for the same service, but ServiceList.Add appends
        /// it again, so adding a service twice lists it twice.
        /// </summary>
        internal void AddService(ServiceDefinition service)
        {
            ServiceList.Add(service);
            ServiceToCadConfigurationList[service] = new List<CadConfiguration>();
            service.CadConfigurationList.ForEach(cadConfig =>
                ServiceToCadConfigurationList[service].Add(new CadConfiguration(cadConfig))
            );
        }
        /// <summary>
        /// A service with no conditions, or whose conditions all lack a ComponentPath, never makes
        /// the component count as installed.
        /// </summary>
        internal virtual bool IsInstalled(string modulePath)
        {
            return ServiceList.Any(service =>
            {
                return service.ConditionList.Any(condition =>
                {
                    if (condition.ComponentPath != null)
                    {
                        string moduleEx60Path = Path.Combine(modulePath, @"..\module_ex60");
                        string adapterPath = Path.Combine(modulePath, condition.ComponentPath);
                        string moduleEx60AdapterPath =  Path.Combine(moduleEx60Path, condition.ComponentPath);
                        if (DoesExistFileOrDirectory(adapterPath) || DoesExistFileOrDirectory(moduleEx60AdapterPath))
                        {
                            return true;
                        }
                    }

                    return false;
                });
            });
        }
        /// <summary>
        /// True for either a file or a directory at the path.
        /// </summary>
        protected bool DoesExistFileOrDirectory(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }
}
