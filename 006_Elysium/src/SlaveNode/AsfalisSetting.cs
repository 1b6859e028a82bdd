/*
 * Holds a node's module and custom folders, an environment variable table and a ComponentDataTable
 * of components. Enabled and disabled component lists are read from the table's views. The lookup
 * methods search either those lists or every row. UpdateInstalledStatus sets each row's Shown flag
 * from the component's IsInstalled check against ModuleFolder, and UpdateCustomComponents makes
 * the custom rows match the *.cmp files in CustomFolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Elysium.Notification;
using System.IO;

namespace Elysium.SlaveNode
{
    public class AsfalisSetting
    {
        public string ModuleFolder { get; set; }
        public string CustomFolder{ get; set; }
        /// <summary>
        /// The constructor gives it two columns, Key and Value, which EnvironmentVariableDic reads.
        /// </summary>
        public DataTable EnvironmentVariables { get; set; }
        public ComponentDataTable ComponentTable { get;set; }

        public AsfalisSetting()
        {
            ComponentTable = new ComponentDataTable();
            EnvironmentVariables = new DataTable();
            EnvironmentVariables.Columns.Add("Key");
            EnvironmentVariables.Columns.Add("Value");
        }
        public List<AsfalisComponent> EnabledComponents => GetComponentsFromView(ComponentTable.EnabledView);
        internal List<AsfalisComponent> DisabledComponents => GetComponentsFromView(ComponentTable.DisabledView);

        /// <summary>
        /// ToTable copies the view's rows into a new table; a row whose component cell does not
        /// hold an AsfalisComponent is left out.
        /// </summary>
        private List<AsfalisComponent> GetComponentsFromView(DataView view)
        {
            var components = new List<AsfalisComponent>();
            foreach (DataRow row in view.ToTable().Rows)
            {
                var component = row[ComponentDataTable.ColumnNameComponent] as AsfalisComponent;
                if (component != null)
                {
                    components.Add(component);
                }
            }
            return components;
        }

        /// <summary>
        /// Rebuilt on each read. Rows with an empty key or value are skipped, the first row wins
        /// for a repeated key, and keys come out sorted by the default string comparer.
        /// </summary>
        public SortedDictionary<string, string> EnvironmentVariableDic
        {
            get
            {
                var environmentVariableDic = new SortedDictionary<string, string>();
                foreach (DataRow row in EnvironmentVariables.Rows)
                {
                    var key = row["Key"] as string;
                    var value = row["Value"] as string;
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        if (!environmentVariableDic.ContainsKey(key))
                        {
                            environmentVariableDic.Add(key, value);
                        }
                    }
                }
                return environmentVariableDic;
            }
        }

        /// <summary>
        /// Always returns true. With an empty ModuleFolder every component is hidden without
        /// calling IsInstalled; otherwise a row is shown exactly when its component reports
        /// installed.
        /// </summary>
        internal bool UpdateInstalledStatus()
        {
            ComponentTable.ForEachAsfalisComponent(row =>
            {
                if (IsModuleFolderSetEmpty)
                {
                    row.Shown = false;
                    return;
                }
                bool isInstalled = row.AsfalisComponent.IsInstalled(ModuleFolder);
                if (!isInstalled)
                {
                    row.Shown = false;
                    return;
                }
                row.Shown = true;
            });
            return true;
        }

        internal void HideNotInstalledComponents()
        {
            ComponentTable.HideNotInstalledComponents();
        }
        internal void ShowHiddenComponents()
        {
            ComponentTable.ShowHiddenComponents();
        }

        /// <summary>
        /// Returns the first enabled component, in view order, that has a service with the given
        /// Id. When a cadVersionId is given, the component's CadVersionId must also equal it; an
        /// empty string here is compared as is. Debug lines go out at levels 0, 1 and 2, and null
        /// means no match.
        /// </summary>
        public AsfalisComponent FindEnabledComponentByServiceId(string serviceId, Notifier notifier, string cadVersionId = null)
        {
            notifier.NotifyDebug("Traversing enabled components", 0);
            foreach (var component in EnabledComponents)
            {
                notifier.NotifyDebug(component.DisplayName, 1);
                if (component.ServiceList.Any(service =>
                 {
                     notifier.NotifyDebug(service.Id, 2);
                     if (cadVersionId == null)
                     {
                         return service.Id == serviceId;
                     }
                     else
                     {
                         return service.Id == serviceId && component.CadVersionId == cadVersionId;
                     }
                 }))
                {
                    return component;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches every row, not just enabled ones. The return inside the callback only ends that
        /// row's callback, so the scan goes on and the last matching row wins. A null or empty
        /// cadVersionId disables the version check.
        /// </summary>
        public AsfalisComponent FindAsfalisComponentByServiceId(string serviceId, string cadVersionId)
        {
            AsfalisComponent foundAsfalisComponent = null;
            ComponentTable.ForEachAsfalisComponent(row =>
            {
                var component = row.AsfalisComponent;
                if (string.IsNullOrEmpty(cadVersionId))
                {
                    if (component.ServiceList.Any(service => service.Id == serviceId))
                    {
                        foundAsfalisComponent = component;
                        return;
                    }
                }
                else
                {
                    if (component.ServiceList.Any(service => service.Id == serviceId && component.CadVersionId == cadVersionId))
                    {
                        foundAsfalisComponent = component;
                        return;
                    }
                }
            });
            return foundAsfalisComponent;
        }
        /// <summary>
        /// Matches on the service's CadInfoId. As in the method above, returning inside ForEach
        /// only leaves the current callback, so the last match across all rows and services is
        /// returned. A null or empty cadVersionId matches any version.
        /// </summary>
        public ServiceDefinition FindServiceByCadInfoId(string targetCadInfoId, string cadVersionId)
        {
            ServiceDefinition foundService = null;
            ComponentTable.ForEachAsfalisComponent(row =>
            {
                var component = row.AsfalisComponent;
                if (component != null)
                {
                    component.ServiceList.ForEach(service =>
                    {
                        if (service.CadInfoId == targetCadInfoId)
                        {
                            if (string.IsNullOrEmpty(cadVersionId))
                            {
                                foundService = service;
                                return;
                            }
                            else if (component.CadVersionId == cadVersionId)
                            {
                                foundService = service;
                                return;
                            }
                        }
                    });
                }
            });
            return foundService;
        }
        /// <summary>
        /// Same scan as FindServiceByCadInfoId, but it compares ServiceCadInfoId, and the last
        /// match wins.
        /// </summary>
        internal ServiceDefinition FindServiceByServiceCadInfoId(string targetServiceCadInfoId, string cadVersionId)
        {
            ServiceDefinition foundService = null;
            ComponentTable.ForEachAsfalisComponent(row =>
            {
                var component = row.AsfalisComponent;
                if (component != null)
                {
                    component.ServiceList.ForEach(service =>
                    {
                        if (service.ServiceCadInfoId == targetServiceCadInfoId)
                        {
                            if (string.IsNullOrEmpty(cadVersionId))
                            {
                                foundService = service;
                                return;
                            }
                            else if (component.CadVersionId == cadVersionId)
                            {
                                foundService = service;
                                return;
                            }
                        }
                    });
                }
            });
            return foundService;

        }
        /// <summary>
        /// Title-cases the id first and then turns underscores into spaces for the display name.
        /// The service goes into ServiceList directly rather than through AddService, so the
        /// component gets no configuration entries.
        /// </summary>
        internal void AddCustomComponent(string serviceId)
        {
            var displayName = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.ToTitleCase(serviceId).Replace('_', ' ');
            var component = new CustomComponent()
            {
                DisplayName = displayName
            };
            component.ServiceList.Add(new ServiceDefinition(serviceId, displayName));
            // The row is keyed by serviceId so FindCustomComponentRowsByServiceId can find it on
            // later updates.
            ComponentTable.AddComponentTableRow(component, serviceId);
        }
        internal void AddAsfalisComponent(ComponentListItem component)
        {
            // Non-custom components are stored with an empty service id.
            ComponentTable.AddComponentTableRow(component, "");
        }

        /// <summary>
        /// Hides every custom row first, then shows the rows whose service id equals the name of a
        /// *.cmp file. If the folder is missing, all custom rows stay hidden. For a file with no
        /// row, a new component is added; the list was found empty before the add, so the new row
        /// keeps whatever Shown state the table gives it.
        /// </summary>
        internal void UpdateCustomComponents()
        {
            ComponentTable.CustomComponentRows.ForEach(row => { row.Shown = false; });

            if (!Directory.Exists(CustomFolder))
            {
                return;
            }

            Directory.GetFiles(CustomFolder, "*.cmp").ToList().ForEach(file =>
            {
                var serviceId = Path.GetFileNameWithoutExtension(file);
                var foundCustomComponentRows = ComponentTable.FindCustomComponentRowsByServiceId(serviceId);
                if (foundCustomComponentRows.Count == 0)
                {
                    AddCustomComponent(serviceId);
                }
                foundCustomComponentRows.ForEach(row => { row.Shown = true; });
            });
        }
        private bool IsModuleFolderSetEmpty => string.IsNullOrEmpty(ModuleFolder);

        /// <summary>
        /// Names the component column for data binding; AsfalisComponent.ToString returns
        /// DisplayName.
        /// </summary>
        public string DisplayMember => ComponentDataTable.ColumnNameComponent;
    }
}
